// Stand-in for NGUI 2's IgnoreTimeScale, UITweener and its tweens (TweenAlpha, TweenColor,
// TweenPosition, TweenRotation, TweenScale): a tween moves its target's value from `from` to `to`
// over its duration as the frames pass, after its delay.
using UnityEngine;
using AnimationOrTween;

/// <summary>A behaviour that measures real time, so that it goes on while the time scale is 0.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
    public float realTime { get; private set; }
    public float realTimeDelta { get; private set; }

    protected virtual void OnEnable()
    {
        realTime = Time.realtimeSinceStartup;
        realTimeDelta = 0f;
    }

    /// <summary>Real seconds since the last call (at most one), kept in realTimeDelta.</summary>
    protected float UpdateRealTimeDelta()
    {
        float now = Time.realtimeSinceStartup;
        realTimeDelta = Mathf.Clamp(now - realTime, 0f, 1f);
        realTime = now;
        return realTimeDelta;
    }
}

public class UITweener : IgnoreTimeScale
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }
    public delegate void OnFinished(UITweener tween);

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = LinearCurve();
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    /// <summary>Told at the end by a message: callWhenFinished(this tween).</summary>
    public GameObject eventReceiver;
    public string callWhenFinished;
    public OnFinished onFinished;

    float _factor;
    float _sign = 1f;
    float _delayLeft;
    bool _delayTaken;

    static AnimationCurve LinearCurve() { return new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f)); }

    public float tweenFactor { get { return _factor; } set { _factor = Mathf.Clamp01(value); } }
    public Direction direction { get { return _sign < 0f ? Direction.Reverse : Direction.Forward; } }
    float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * _sign; } }

    void Update()
    {
        float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
        if (!_delayTaken)
        {
            _delayTaken = true;
            _delayLeft = delay;
        }
        if (_delayLeft > 0f)
        {
            _delayLeft -= delta;
            if (_delayLeft > 0f) return;
            delta = -_delayLeft;
        }
        _factor += amountPerDelta * delta;
        if (style == Style.Loop && _factor > 1f) _factor -= Mathf.Floor(_factor);
        else if (style == Style.PingPong && (_factor > 1f || _factor < 0f))
        {
            _factor = _factor > 1f ? 2f - _factor : -_factor;
            _factor = Mathf.Clamp01(_factor);
            _sign = -_sign;
        }
        if (style == Style.Once && (duration == 0f || _factor > 1f || _factor < 0f))
        {
            _factor = Mathf.Clamp01(_factor);
            Sample(_factor, true);
            enabled = false;
            if (onFinished != null) onFinished(this);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
        else Sample(_factor, false);
    }

    /// <summary>Sets the target to its value at the given factor, through the method and the curve.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
        else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
        else if (method == Method.EaseInOut) val = val - Mathf.Sin(2f * Mathf.PI * val) / (2f * Mathf.PI);
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
    }

    protected virtual void OnUpdate(float factor, bool isFinished) { }

    /// <summary>Plays on from where the tween is, forward or back.</summary>
    public void Play(bool forward)
    {
        _sign = forward ? 1f : -1f;
        enabled = true;
        if (isActiveAndEnabled) Update();
    }

    /// <summary>Back to the start of the present direction: its value is set, the delay waits again.</summary>
    public void Reset()
    {
        _delayTaken = false;
        _factor = _sign < 0f ? 1f : 0f;
        Sample(_factor, false);
    }

    public void Toggle()
    {
        _sign = _factor > 0f ? -_sign : 1f;
        enabled = true;
    }

    /// <summary>Gets or adds the tween on the object and starts it afresh, Once, with no listeners.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>() ?? go.AddComponent<T>();
        comp._delayTaken = false;
        comp._factor = 0f;
        comp._sign = 1f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.animationCurve = LinearCurve();
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.onFinished = null;
        comp.enabled = true;
        return comp;
    }

    /// <summary>The tween's target: the first T on its object or below, inactive ones too.</summary>
    protected T Target<T>() where T : Component
    {
        var all = GetComponentsInChildren<T>(true);
        return all.Length > 0 ? all[0] : null;
    }
}

/// <summary>Tweens the alpha of the object's panel, or else of its widget.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float alpha
    {
        get
        {
            var panel = GetComponent<UIPanel>();
            if (panel != null) return panel.alpha;
            var widget = Target<UIWidget>();
            return widget != null ? widget.alpha : 0f;
        }
        set
        {
            var panel = GetComponent<UIPanel>();
            var widget = panel == null ? Target<UIWidget>() : null;
            if (panel != null) panel.alpha = value;
            else if (widget != null) widget.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Tweens the colour of the object's widget (a colour of its own when it has none).</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;
    Color _color = Color.white;

    public Color color
    {
        get { var widget = Target<UIWidget>(); return widget != null ? widget.color : _color; }
        set { var widget = Target<UIWidget>(); if (widget != null) widget.color = value; _color = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.color;
        comp.to = color;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
        comp.to = pos;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Tweens the local rotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion rotation { get { return transform.localRotation; } set { transform.localRotation = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        rotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.scale;
        comp.to = scale;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
