// Replacement for NGUI: tweens (UITweener, TweenAlpha, TweenScale) that animate a value over
// frames of unscaled time, then switch themselves off and run onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float elapsed;

    // Back to the start: the start value is applied at once.
    public void ResetToBeginning()
    {
        elapsed = 0f;
        Apply(0f);
    }

    public void Play()
    {
        PlayForward();
    }

    // Runs from the start.
    public void PlayForward()
    {
        elapsed = 0f;
        enabled = true;
    }

    protected void Update()
    {
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        float factor = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
        Apply(factor);
        if (factor >= 1f)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    // Sets the animated value for factor 0 (start) .. 1 (end).
    protected abstract void Apply(float factor);

    protected static T Restart<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
        {
            tween = go.AddComponent<T>();
        }
        tween.duration = duration;
        tween.PlayForward();
        return tween;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    // The widget on this object, or else every widget below it.
    UIWidget[] Widgets()
    {
        UIWidget own = GetComponent<UIWidget>();
        return own != null ? new[] { own } : GetComponentsInChildren<UIWidget>();
    }

    protected override void Apply(float factor)
    {
        float a = Mathf.Lerp(from, to, factor);
        foreach (UIWidget widget in Widgets())
        {
            widget.alpha = a;
        }
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Restart<TweenAlpha>(go, duration);
        UIWidget[] widgets = tween.Widgets();
        tween.from = widgets.Length > 0 ? widgets[0].alpha : 1f;
        tween.to = alpha;
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Apply(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Restart<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween;
    }
}
