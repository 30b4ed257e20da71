/*
 * Moves a pooled obstacle horizontally and removes it when it leaves the screen or hits the
 * player. OnEnable, which runs when Pooler activates the object, takes a snapshot of
 * GameManager.ObjectSpeed and tints the sprite by ColorType. SetDir, called right after spawning,
 * sets the direction, tints and mirrors the first child and starts movement. Disable spawns the
 * matching colored death effect and deactivates the object, which returns it to its pool.
 */
using UnityEngine;

public class Mover : MonoBehaviour {

    int Dir;
    public Col ColorType;
    float Speed;
    UIController controller;
    bool Move;

    private void Awake()
    {
        controller = FindObjectOfType<UIController>();
    }
    private void OnEnable()
    {
        Speed = GameManager.ObjectSpeed;
        switch (ColorType)
        {
            case Col.red:
                GetComponent<SpriteRenderer>().color = new Color(1,0.5f,0);
                break;
            case Col.blue:
                GetComponent<SpriteRenderer>().color = new Color(0,1,1);
                break;
            case Col.green:
                GetComponent<SpriteRenderer>().color = Color.green;
                break;
            case Col.yellow:
                GetComponent<SpriteRenderer>().color = Color.yellow;
                break;
        }
    }
    public void SetDir(int DirToMove)
    {
        Dir = DirToMove;

        Color alphacol = Color.white;
        switch (ColorType)
        {
            case Col.red:
                alphacol = new Color(1, 0.5f, 0);
                break;
            case Col.blue:
                alphacol = new Color(0, 1, 1);
                break;
            case Col.green:
                alphacol = Color.green;
                break;
            case Col.yellow:
                alphacol = Color.yellow;
                break;
        }
        // Alpha 1 becomes 0.2, so the child is a faint copy of the body's color.
        alphacol.a /= 5;
        transform.GetChild(0).GetComponent<SpriteRenderer>().color = alphacol;
        Vector3 c = transform.GetChild(0).localScale;
        // The child's x-scale sign is opposite to Dir: moving left (Dir -1) gives +|x|, so a scale
        // of -2 becomes 2.
        c.x = -Dir * Mathf.Abs(c.x);
        transform.GetChild(0).localScale = c;
        Move = true;
        Invoke("StartMoving", 1f);
    }
    void StartMoving ()
    {
        Move = true;
    }

    private void Update()
    {
        if (Move)
        {
            transform.position += Vector3.right * Dir * Speed * Time.deltaTime;
            // With MaxPos.x at 5, the object is removed once x passes 6 or -6; spawning at
            // MaxPos.x + 0.9 stays inside this bound.
            if (transform.position.x > SetBorder.MaxPos.x + 1f
                || transform.position.x < -SetBorder.MaxPos.x - 1f)
            {
                Disable();
            }
        }
    }
    void Disable()
    {
        string name = string.Empty;
        switch (ColorType)
        {
            case Col.red:
                name = "RedDeath";
                break;
            case Col.blue:
                name = "BlueDeath";
                break;
            case Col.green:
                name = "GreenDeath";
                break;
            case Col.yellow:
                name = "YellowDeath";
                break;
        }
        // The effect is placed 2 units behind the object along its direction of travel;
        // deactivating then frees the object for reuse.
        Pooler.instance.SpawnObject(name, transform.position + Vector3.left * Dir * 2 , Quaternion.identity);
        gameObject.SetActive(false);
    }

    private void OnCollisionEnter2D(Collision2D Other)
    {
        if (Other.gameObject.CompareTag("Player"))
        {
            Disable();
            FindObjectOfType<UIController>().EndGameNow();
        }
    }
    public enum Col
    {
        red,
        blue,
        green,
        yellow
    }
}
