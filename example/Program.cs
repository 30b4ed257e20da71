// The start: plays Unity's part for the game. It loads the game's scene and reads a line at a time until
// its input ends: "wait S" runs S seconds of frames, "press" and "release" are the mouse button (the run
// is in the editor), any other line clicks a button: Play, Continue, or one of Demo's by its method's
// name, with the rest of the line as its argument. After each line it prints what the screen shows.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

GameScene.Load();
var ui = Object.FindObjectOfType<UIController>();
var game = Object.FindObjectOfType<GameManager>();
var demo = Object.FindObjectOfType<Demo>();
var player = GameObject.FindGameObjectWithTag("Player");
var music = game.BGMusic;
EngineHost.Frame();
Show();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 2);
    var argument = words.Length > 1 ? words[1] : "";
    try
    {
        if (words[0] == "wait")
        {
            EngineHost.Run(float.Parse(argument));
        }
        else if (words[0] == "press" || words[0] == "release")
        {
            Input.mouseHeld = words[0] == "press";
            EngineHost.Frame();
        }
        else if (words[0] == "Play")
        {
            ui.Play();
        }
        else if (words[0] == "Continue")
        {
            game.ContinueGame();
        }
        else
        {
            var button = typeof(Demo).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                ?? throw new ArgumentException("there is no button " + words[0]);
            var parameter = button.GetParameters().FirstOrDefault()?.ParameterType;
            object value = parameter == typeof(Text) ? ui.ScoreText : parameter == typeof(int) ? (object)int.Parse(argument) : argument;
            button.Invoke(demo, BindingFlags.DoNotWrapExceptions, null, parameter == null ? null : new[] { value }, null);
        }
    }
    catch (Exception e)
    {
        Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }
    Show();
}

void Show()
{
    var pool = Pooler.instance.transform;
    var shown = Enumerable.Range(0, pool.childCount).Select(pool.GetChild).Where(t => t.gameObject.activeSelf)
        .Select(t => " | " + t.gameObject.name + " " + t.position);
    Console.WriteLine($"{ui.CurrentState} | score '{ui.ScoreText.text}' | music {(music.activeSelf ? "on" : "off")} | player "
        + (player.activeSelf ? $"{player.transform.position} x{player.transform.localScale.x:F2}" : "hidden") + string.Concat(shown));
}
