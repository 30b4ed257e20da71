/*
 * Runs one round of play. BeginGame, raised through UIController's static StartGame event, resets
 * speeds, places the player and starts MovePlayer. MovePlayer shuttles the player between
 * Position1 and Position2 and scores each completed leg, while SpawnObject reschedules itself with
 * Invoke to send pooled obstacles in from the right. Update only changes MoveSpeed and the
 * player's scale from mouse or touch input, and the coroutine picks up MoveSpeed on its next step.
 * GameOver, raised through EndGame, cancels the spawn chain, reports the score and shows an
 * interstitial a second later; ContinueGame restarts play without resetting the spawn gap.
 */
using System.Collections;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    UIController controler;

    /// <summary>
    /// True while the current leg runs from Position1 to Position2; MovePlayer flips it at the end
    /// of each leg.
    /// </summary>
    bool IsUp;
    /// <summary>
    /// Read by Mover.OnEnable, so a new value reaches only obstacles enabled after it is set.
    /// </summary>
    public static float ObjectSpeed;
    public Transform Position1, Position2;
    GameObject Player;
    /// <summary>
    /// MoveSpeed is the fraction of a leg covered per second: 0.8 while released (a leg takes 1.25
    /// s) and 0.3 while held (about 3.3 s). SpawnAfter is the gap in seconds before the next spawn.
    /// </summary>
    float MoveSpeed = 0.8f,SpawnAfter;
    public GameObject BGMusic;
    
    AudioSource Audio;
    public AudioClip Dead,Collected;

    public SpriteRenderer Flipper;

    private void Awake()
    {
        Audio = GetComponent<AudioSource>();
        Player = GameObject.FindGameObjectWithTag("Player");
        controler = FindObjectOfType<UIController>();
        BGMusic.SetActive(false);
        // Removed again in OnDestroy, so a reloaded scene keeps no handlers on the destroyed instance.
        UIController.StartGame += BeginGame;
        UIController.EndGame += GameOver;
        ObjectSpeed = 3f;
    }
    private void OnDestroy()
    {
        UIController.StartGame -= BeginGame;
        UIController.EndGame -= GameOver;
    }
    private void Start()
    {
        // Logs a score of 0 as soon as the scene starts.
        AdsManager.instance.AnalyticsScore(0);
    }
    void BeginGame ()
    {
        IsUp = false;
        BGMusic.SetActive(true);
        Player.transform.position = Position1.position;
        Player.SetActive(true);
        ObjectSpeed = 3f;
        SpawnAfter = 4f;
        MoveSpeed = 0.8f;
        Player.transform.localScale = Vector3.one;
        StartCoroutine(MovePlayer());
        Invoke("SpawnObject", 2f);
    }
    public void ContinueGame()
    {
        // Cancels the pending spawn before scheduling a new one, so continuing never runs two
        // spawn chains. SpawnAfter is not reset here, so obstacles keep their shortened gap.
        CancelInvoke("SpawnObject");
        controler.CurrentState = GameState.Playing;
        IsUp = false;
        Debug.Log("Continuing");
        BGMusic.SetActive(true);
        MoveSpeed = 0.8f;
        Player.SetActive(true);
        // Deactivating every pooled object clears the obstacles that were on screen.
        Pooler.instance.VanishObjects();
        Player.transform.position = Position1.position;
        Player.transform.localScale = Vector3.one;
        StartCoroutine(MovePlayer());
        Invoke("SpawnObject", 2f);
    }

    void SpawnObject ()
    {
        // The gap shrinks by 0.1 per spawn while above 1: from the 4 s set in BeginGame it reaches
        // about 1 s after some thirty spawns and then stays there.
        if (SpawnAfter > 1f)
        {
            SpawnAfter -= 0.1f;
        }
        string objname = string.Empty;
        // Shape mix by score: below 10 only squares; 10 to 19 half squares, half rectangles; 20 to
        // 39 squares 40%, then a second independent roll gives rectangles 24% (0.6 × 0.4) and
        // triangles 36%; 40 and up half triangles, half rectangles.
        if (controler.Score < 10)
        {
            objname = "Square";
        }
        else
        {
            if (controler.Score < 20)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    objname = "Square";
                }
                else
                {
                    objname = "Rectangle";
                }
            }
            else if (controler.Score < 40)
            {
                if (UnityEngine.Random.Range(0,100) < 40)
                {
                    objname = "Square";
                }
                else if (UnityEngine.Random.Range(0,100)< 40)
                {
                    objname = "Rectangle";
                }
                else
                {
                    objname = "Triangle";
                }
            }
            else
            {
                if (UnityEngine.Random.Range(0,100) < 50)
                {
                    objname = "Triangle";
                }
                else
                {
                    objname = "Rectangle";
                }
            }
        }
        // Placed 0.9 units past the right screen edge, inside Mover's 1-unit removal margin, at a
        // random height between -2 and 2. The next line relies on Pooler setting LastPooledObj
        // during this call.
        Pooler.instance.SpawnObject(objname, new Vector3(SetBorder.MaxPos.x + .9f, UnityEngine.Random.Range(-2f, 2f),0));
        Pooler.instance.LastPooledObj.GetComponent<Mover>().SetDir(-1);
        // Each call schedules the next, so the chain runs until CancelInvoke in GameOver or
        // ContinueGame.
        Invoke("SpawnObject", SpawnAfter);
    }
    private void Update()
    {
        if (controler.CurrentState == GameState.Playing)
        {
            // The editor reads the mouse; builds read only the first touch.
            if (Application.isEditor)
            {
                // Presses that start over UI are ignored so buttons do not also slow the player;
                // the release of a press that slowed it is read wherever the pointer is.
                if(!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() || MoveSpeed < 0.8f)
                { 
                    // Holding slows the player and grows it to 1.2 over 1 s; releasing restores
                    // speed and shrinks it to 0.8 over 0.5 s. LeanTween.cancel stops the running
                    // scale tween first so the two tweens never fight.
                    if (Input.GetMouseButtonDown(0))
                    {
                        MoveSpeed = 0.3f;
                        LeanTween.cancel(Player);
                        LeanTween.scale(Player, Vector3.one * 1.2f, 1f);
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        MoveSpeed = 0.8f;
                        LeanTween.cancel(Player);
                        LeanTween.scale(Player, Vector3.one * 0.8f, 0.5f);
                    }
                }
            }
            else if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId) || MoveSpeed < 0.8f)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        MoveSpeed = 0.3f;
                        LeanTween.cancel(Player);
                        LeanTween.scale(Player, Vector3.one * 1.2f, 1f);
                    }
                    else if (touch.phase == TouchPhase.Ended)
                    {
                        MoveSpeed = 0.8f;
                        LeanTween.cancel(Player);
                        LeanTween.scale(Player, Vector3.one * 0.8f, 0.5f);
                    }
                }
            }
        }
    }
    void FinishedMoving ()
    {
        controler.Score++;
        IsUp = !IsUp;
        Player.transform.localScale = Vector3.one;
        // Grows the player to 1.5 over 5 s and ends the game through EndGameNow when that tween
        // completes.
        LeanTween.scale(Player, Vector3.one * 1.5f, 5f).setOnComplete(controler.EndGameNow);
    }

    IEnumerator MovePlayer ()
    {
        IsUp = true;
        // CurLerpTime is the fraction of the current leg done, from 0 to 1.
        float CurLerpTime = 0f, LastStepTime = Time.time;
        Player.SetActive(true);

        Vector3 Origin = Position1.position;
        Vector3 Destination = Position2.position;
        // The marker being left shrinks away and the target grows to 0.6; Flipper.flipY tracks the
        // direction, false while heading to Position2.
        LeanTween.scale(Position1.gameObject, Vector3.zero, 0.5f);
        LeanTween.scale(Position2.gameObject, Vector3.one * 0.6f, 0.25f);
        Flipper.flipY = false;
        // Ends once UIController reports Inactive; every other state keeps the loop going.
        while (controler.CurrentState != GameState.Inactive)
        {
            // Steps every 0.01 s at most, scaled by the time since the last step, so speed follows
            // elapsed time rather than frame rate.
            yield return new WaitForSeconds(0.01f);
            // Position uses the fraction from before this step's increase, and Lerp clamps it, so
            // the player never passes an endpoint.
            Player.transform.position = Vector3.Lerp(Origin, Destination, CurLerpTime);
            CurLerpTime += MoveSpeed * (Time.time - LastStepTime);
            LastStepTime = Time.time;
            if(CurLerpTime >= 1f)
            {
                // Any overshoot past 1 is dropped, so the next leg starts exactly at its origin.
                // Each finished leg adds one point and plays the Collected clip.
                CurLerpTime = 0f;
                controler.Score++;
                Audio.clip = Collected;
                Audio.Play();
                // Swaps origin, destination and the markers' roles, so the player bounces between
                // the two positions.
                if (IsUp)
                {
                    IsUp = false;
                    LeanTween.scale(Position2.gameObject, Vector3.zero, 0.5f);
                    LeanTween.scale(Position1.gameObject, Vector3.one * 0.6f, 0.25f);
                    Flipper.flipY = true;
                    Destination = Position1.position;
                    Origin = Position2.position;
                }
                else
                {
                    IsUp = true;
                    Flipper.flipY = false;
                    Origin = Position1.position;
                    Destination = Position2.position;
                    LeanTween.scale(Position1.gameObject, Vector3.zero, 0.5f);
                    LeanTween.scale(Position2.gameObject, Vector3.one * 0.6f, 0.25f);
                }
            }
        }
    }
    
    void GameOver ()
    {
        // Stopping the spawn chain first keeps obstacles from arriving after death.
        CancelInvoke("SpawnObject");
        Player.SetActive(false);
        BGMusic.SetActive(false);
        // The death effect goes at the player's last position, which stays readable after the
        // object is deactivated.
        Pooler.instance.SpawnObject("GreenDeath", Player.transform.position);
        LeanTween.scale(Position1.gameObject, Vector3.zero, 0.5f);
        LeanTween.scale(Position2.gameObject, Vector3.zero, 0.5f);
        AdsManager.instance.ReportScore(controler.Score);
        AdsManager.instance.AnalyticsScore(controler.Score);
        // ShowAfterDelay runs one second later and shows the interstitial.
        Invoke("ShowAfterDelay", 1f);
    }
    void ShowAfterDelay()
    {
        AdsManager.instance.ShowInterstitial();
    }
}
