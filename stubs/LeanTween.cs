// Stand-in for the LeanTween asset: the two calls the game makes. A tween scales linearly, frame by
// frame, driven by a hidden object that is made again when a scene is unloaded, as LeanTween does.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal Vector3 from, to;
    internal float time, elapsed;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween runner;
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        if (runner == null)
        {
            tweens.Clear();
            runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        var tween = new LTDescr { target = gameObject, from = gameObject.transform.localScale, to = to, time = time };
        tweens.Add(tween);
        return tween;
    }

    public static void cancel(GameObject gameObject) => tweens.RemoveAll(tween => tween.target == gameObject);

    void Update()
    {
        foreach (var tween in tweens.ToArray())
        {
            tween.elapsed += Time.deltaTime;
            tween.target.transform.localScale = Vector3.Lerp(tween.from, tween.to, tween.elapsed / tween.time);
            if (tween.elapsed >= tween.time && tweens.Remove(tween))
            {
                tween.onComplete?.Invoke();
            }
        }
    }
}
