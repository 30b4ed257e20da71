using System;
using UnityEngine;
using UnityEngine.UI;

public enum GameState
{
    Inactive,
    Playing
}

public class UIController : MonoBehaviour
{
    public static event Action StartGame, EndGame;
    public GameState CurrentState;
    public Text ScoreText;
    int score;

    //The Score Is Shown On The Score Label
    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            ScoreText.text = score.ToString();
        }
    }

    //The Play Button
    public void Play ()
    {
        Score = 0;
        CurrentState = GameState.Playing;
        if (StartGame != null)
        {
            StartGame();
        }
    }

    //Ends The Game Only While One Is Playing
    public void EndGameNow ()
    {
        if (CurrentState != GameState.Playing)
        {
            return;
        }
        CurrentState = GameState.Inactive;
        if (EndGame != null)
        {
            EndGame();
        }
    }
}
