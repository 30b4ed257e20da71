// The game's scene, built as a Unity scene would hold it. No art or sound ships: sprites are blank and
// clips are named placeholders. The start and the tests both load it from here.
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameScene
{
    public static void Load()
    {
        EngineHost.Load(Build);
    }

    static void Build()
    {
        // A 16:9 screen seen by an orthographic camera at the origin.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

        var border = new GameObject("Border").AddComponent<SetBorder>();
        border.BorderWidth = 0.2f;
        foreach (var bar in new[] { "Top", "Bottom", "Left", "Right" })
        {
            Child(bar, border.transform).AddComponent<SpriteRenderer>();
        }

        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<CircleCollider2D>();
        var game = new GameObject("GameManager");
        game.AddComponent<AudioSource>();
        var manager = game.AddComponent<GameManager>();
        manager.Position1 = Marker("Position1", -2);
        manager.Position2 = Marker("Position2", 2);
        manager.Flipper = Child("Flipper", player.transform).AddComponent<SpriteRenderer>();
        manager.BGMusic = new GameObject("BGMusic");
        manager.Dead = new AudioClip { name = "Dead" };
        manager.Collected = new AudioClip { name = "Collected" };

        var ui = new GameObject("Canvas").AddComponent<UIController>();
        ui.ScoreText = Child("Score", ui.transform).AddComponent<Text>();

        var pooler = new GameObject("Pooler").AddComponent<Pooler>();
        typeof(Pooler).GetField("ObjectsToPool", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pooler, new[]
        {
            Shape("Square", Mover.Col.red), Shape("Rectangle", Mover.Col.blue), Shape("Triangle", Mover.Col.yellow),
            Prefab("RedDeath"), Prefab("BlueDeath"), Prefab("GreenDeath"), Prefab("YellowDeath")
        });

        new GameObject("Demo").AddComponent<Demo>();
        new GameObject("AdsManager").AddComponent<AdsManager>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    static Transform Marker(string name, float y)
    {
        var marker = new GameObject(name).AddComponent<SpriteRenderer>().transform;
        marker.position = new Vector3(0, y);
        return marker;
    }

    // A prefab is an asset, not a part of play: it is kept inactive, and its instances start so too.
    static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    static GameObject Shape(string name, Mover.Col color)
    {
        var shape = Prefab(name);
        shape.AddComponent<Mover>().ColorType = color;
        shape.AddComponent<SpriteRenderer>();
        shape.AddComponent<CircleCollider2D>();
        Child("Shadow", shape.transform).AddComponent<SpriteRenderer>();
        return shape;
    }

    static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent);
        return child;
    }
}
