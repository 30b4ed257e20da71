/*
 * Measures the visible area and frames it with four border bars. Awake stores the world position
 * of the screen's top-right corner in the static MaxPos, which GameManager and Mover read for
 * spawn and removal bounds. It then positions and stretches the first four children as top,
 * bottom, left and right bars mirrored about the world origin, and gathers every child's
 * SpriteRenderer so SetBorderColor can tint them together.
 */
using UnityEngine;

public class SetBorder : MonoBehaviour {

    SpriteRenderer[] MyRenders;
    public static Vector3 MaxPos;
    public float BorderWidth;
    public static SetBorder inst;
	void Awake ()
    {
        inst = this;
        // Only the x and y extents are used, so z is cleared; a corner at (5, 9) puts the top bar
        // at y 9 with width 10 and the right bar at x 5 with height 18.
        MaxPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height));
        MaxPos.z = 0;
        transform.GetChild(0).position = new Vector3(0,MaxPos.y);
        transform.GetChild(0).localScale = new Vector3(MaxPos.x*2,BorderWidth,1);
        transform.GetChild(1).position = new Vector3(0,-MaxPos.y);
        transform.GetChild(1).localScale = new Vector3(MaxPos.x*2,BorderWidth,1);
        transform.GetChild(2).position = new Vector3(-MaxPos.x,0);
        transform.GetChild(2).localScale = new Vector3(BorderWidth,MaxPos.y*2,1);
        transform.GetChild(3).position = new Vector3(MaxPos.x,0);
        transform.GetChild(3).localScale = new Vector3(BorderWidth,MaxPos.y*2,1);

        MyRenders = new SpriteRenderer[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            MyRenders[i] = transform.GetChild(i).GetComponent<SpriteRenderer>();
        }

        // Paired with the removals in OnDestroy, so a destroyed border leaves no handlers on the
        // static events.
        UIController.StartGame += Begin;
        UIController.EndGame += Over;
    }
    void OnDestroy ()
    {
        UIController.StartGame -= Begin;
        UIController.EndGame -= Over;
    }
    public void Begin ()
    {

    }
    void Over ()
    {

    }
    public void SetBorderColor (Color color)
    {
        foreach (var item in MyRenders)
        {
            item.color = color;
        }
    }
    void ChangeRandomColors ()
    {
        foreach (var item in MyRenders)
        {
            item.color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
        }
    }
}
