// Stand-in for the LeanTween tweening library: the tweens the scripts start, eased and advanced
// every frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeOutSine,
    easeInOutSine,
    easeOutExpo,
    easeInExpo,
    easeOutElastic
}

/// <summary>
/// LTBezierPath has no members here, unlike LeanTween's class of that name, which takes the control
/// points of a bezier path and can give the point at any ratio along it.
/// </summary>
public class LTBezierPath
{
}

public class LTDescr
{
    internal readonly GameObject Target;
    internal readonly bool HasTarget;
    internal bool IgnoreTimeScale;
    private readonly float _duration;
    private readonly float _from;
    private readonly float _to;
    private readonly Action<float> _apply;
    private LeanTweenType _ease;
    private AnimationCurve _curve;
    private Action<float> _onUpdate;
    private Action _onComplete;
    private bool _pingPong;
    private int _loopCount;
    private int _legs;
    private bool _back;
    private float _passed;

    internal LTDescr(GameObject target, bool hasTarget, float duration, float from, float to, Action<float> apply)
    {
        Target = target;
        HasTarget = hasTarget;
        _duration = duration;
        _from = from;
        _to = to;
        _apply = apply;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        _ease = ease;
        _curve = null;
        return this;
    }

    public LTDescr setEase(AnimationCurve curve)
    {
        _curve = curve;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        _onUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        _pingPong = true;
        return this;
    }

    public LTDescr setLoopCount(int loopCount)
    {
        _loopCount = loopCount;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool ignoreTimeScale)
    {
        IgnoreTimeScale = ignoreTimeScale;
        return this;
    }

    // Moves the tween on by dt; true when it has finished. A ping-pong leg runs the ratio back.
    internal bool Advance(float dt)
    {
        _passed += dt;
        bool legDone = _passed >= _duration;
        float ratio = legDone ? 1f : _passed / _duration;
        float eased = Ease(_back ? 1f - ratio : ratio);
        _apply?.Invoke(eased);
        _onUpdate?.Invoke(_from + (_to - _from) * eased);
        if (!legDone)
        {
            return false;
        }
        _legs++;
        if ((_pingPong && _loopCount <= 0) || _legs < _loopCount)
        {
            _passed -= _duration;
            _back = _pingPong && !_back;
            return false;
        }
        _onComplete?.Invoke();
        return true;
    }

    private float Ease(float t)
    {
        if (_curve != null)
        {
            return _curve.Evaluate(t);
        }
        switch (_ease)
        {
            case LeanTweenType.easeOutSine:
                return MathF.Sin(t * MathF.PI / 2f);
            case LeanTweenType.easeInOutSine:
                return (1f - MathF.Cos(t * MathF.PI)) / 2f;
            case LeanTweenType.easeOutExpo:
                return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
            case LeanTweenType.easeInExpo:
                return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                return MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * 2f * MathF.PI / 3f) + 1f;
            default:
                return t;
        }
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();
    private static Runner _runner;

    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            foreach (LTDescr tween in Tweens.ToArray())
            {
                if (!Tweens.Contains(tween))
                {
                    continue;
                }
                if ((tween.HasTarget && tween.Target == null)
                    || tween.Advance(tween.IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    Tweens.Remove(tween);
                }
            }
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(_runner, this))
            {
                Tweens.Clear();
            }
        }
    }

    public static LTDescr value(float from, float to, float time)
    {
        return Add(new LTDescr(null, false, time, from, to, null));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(new LTDescr(gameObject, true, time, from, to, null));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.position;
        return Add(new LTDescr(gameObject, true, time, 0f, 1f, e => transform.position = from + (to - from) * e));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.localPosition;
        return Add(new LTDescr(gameObject, true, time, 0f, 1f, e => transform.localPosition = from + (to - from) * e));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform transform = gameObject.transform;
        float from = transform.localPosition.y;
        return Add(new LTDescr(gameObject, true, time, 0f, 1f, e =>
        {
            Vector3 position = transform.localPosition;
            position.y = from + (to - from) * e;
            transform.localPosition = position;
        }));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.localScale;
        return Add(new LTDescr(gameObject, true, time, 0f, 1f, e => transform.localScale = from + (to - from) * e));
    }

    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        SpriteRenderer renderer = gameObject.GetComponent<SpriteRenderer>();
        Color from = renderer.color;
        return Add(new LTDescr(gameObject, true, time, 0f, 1f, e => renderer.color = new Color(
            from.r + (to.r - from.r) * e, from.g + (to.g - from.g) * e,
            from.b + (to.b - from.b) * e, from.a + (to.a - from.a) * e)));
    }

    public static void cancel(GameObject gameObject)
    {
        Tweens.RemoveAll(tween => tween.HasTarget && ReferenceEquals(tween.Target, gameObject));
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (_runner == null)
        {
            GameObject runnerObject = new GameObject("~LeanTween");
            _runner = runnerObject.AddComponent<Runner>();
            UnityEngine.Object.DontDestroyOnLoad(runnerObject);
        }
        Tweens.Add(tween);
        return tween;
    }
}
