// Stand-in for the LeanTween tweening library: tweens run on game time, each frame, from their start
// value (taken when the tween begins) to the target with the easing, then call onComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only two ease types exist in this stub, and Eased treats any other value as linear, whereas
/// LeanTween defines many more curves.
/// </summary>
public enum LeanTweenType
{
    easeInOutSine,
    easeOutQuad
}

public class LTDescr
{
    private static int nextId;

    public int id { get; } = ++nextId;
    internal GameObject target;
    internal float delay, time;
    internal double elapsed;
    internal LeanTweenType ease;
    internal Action onComplete;
    internal Func<Action<float>> begin;
    internal Action<float> apply;

    public LTDescr setEase(LeanTweenType type)
    {
        ease = type;
        return this;
    }

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }

    public LTDescr setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    internal float Eased(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInOutSine:
                return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            default:
                return t;
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, 0f, null).setDelay(delayTime).setOnComplete(callback);
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        return Add(go, time, () => Lerp(go.transform.position, to, v => go.transform.position = v));
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        return Add(go, time, () => Lerp(go.transform.localPosition, to, v => go.transform.localPosition = v));
    }

    public static LTDescr moveLocalX(GameObject go, float to, float time)
    {
        return Add(go, time, () => Lerp(go.transform.localPosition.x, to, x => go.transform.localPosition = new Vector3(x, go.transform.localPosition.y, go.transform.localPosition.z)));
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        return Add(go, time, () => Lerp(go.transform.localPosition.y, to, y => go.transform.localPosition = new Vector3(go.transform.localPosition.x, y, go.transform.localPosition.z)));
    }

    public static LTDescr moveY(GameObject go, float to, float time)
    {
        return Add(go, time, () => Lerp(go.transform.position.y, to, y => go.transform.position = new Vector3(go.transform.position.x, y, go.transform.position.z)));
    }

    public static LTDescr rotate(GameObject go, Vector3 to, float time)
    {
        return Add(go, time, () =>
        {
            Quaternion from = go.transform.rotation, target = Quaternion.Euler(to);
            return t => go.transform.rotation = Quaternion.Slerp(from, target, t);
        });
    }

    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time)
    {
        return Add(go, time, () =>
        {
            Quaternion from = go.transform.localRotation, target = Quaternion.Euler(to);
            return t => go.transform.localRotation = Quaternion.Slerp(from, target, t);
        });
    }

    public static LTDescr rotateY(GameObject go, float to, float time)
    {
        return Add(go, time, () => Lerp(go.transform.eulerAngles.y, to, y =>
        {
            Vector3 e = go.transform.eulerAngles;
            go.transform.eulerAngles = new Vector3(e.x, y, e.z);
        }));
    }

    public static LTDescr rotateZ(GameObject go, float to, float time)
    {
        return Add(go, time, () => Lerp(go.transform.eulerAngles.z, to, z =>
        {
            Vector3 e = go.transform.eulerAngles;
            go.transform.eulerAngles = new Vector3(e.x, e.y, z);
        }));
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        return Add(go, time, () => Lerp(go.transform.localScale, to, v => go.transform.localScale = v));
    }

    public static void cancel(GameObject go)
    {
        tweens.RemoveAll(t => t.target != null && ReferenceEquals(t.target, go));
    }

    public static void cancel(int id)
    {
        tweens.RemoveAll(t => t.id == id);
    }

    static LTDescr Add(GameObject go, float time, Func<Action<float>> begin)
    {
        var d = new LTDescr { target = go, time = time, begin = begin };
        tweens.Add(d);
        return d;
    }

    static Action<float> Lerp(Vector3 from, Vector3 to, Action<Vector3> set)
    {
        return t => set(from + (to - from) * t);
    }

    static Action<float> Lerp(float from, float to, Action<float> set)
    {
        return t => set(from + (to - from) * t);
    }

    /// <summary>One frame of every tween; a tween whose object is gone is dropped.</summary>
    internal static void Step()
    {
        foreach (LTDescr d in tweens.ToList())
        {
            if (!tweens.Contains(d))
                continue;
            if (!(d.target is null) && d.target == null)
            {
                tweens.Remove(d);
                continue;
            }
            // Each step advances every tween by a fixed sixtieth of a second, however long the
            // frame took, whereas LeanTween advances by the frame's delta time.
            d.elapsed += 1.0 / 60.0;
            if (d.elapsed < d.delay - 1e-6)
                continue;
            if (d.apply == null && d.begin != null)
                d.apply = d.begin();
            float t = d.time <= 0 ? 1f : Mathf.Clamp01((float)((d.elapsed - d.delay) / d.time));
            UnityEngine.Engine.Guard(() => d.apply?.Invoke(d.Eased(t)));
            if (t >= 1f - 1e-6f)
            {
                tweens.Remove(d);
                if (d.onComplete != null)
                    UnityEngine.Engine.Guard(d.onComplete);
            }
        }
    }

    internal static void Reset() { tweens.Clear(); }
}
