// Stand-in for NGUI tweens (UITweener, TweenPosition, TweenScale): move/scale their object linearly in their own Update.
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public bool ignoreTimeScale = true;

    float mFactor = 0f;
    float mDirection = 1f;
    float mDelayLeft = -1f;

    void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (mDelayLeft < 0f) mDelayLeft = delay;
        if (mDelayLeft > 0f) { mDelayLeft -= dt; return; }
        // Progress runs linearly: this stub reads no easing method or animation curve, which
        // NGUI's UITweener applies to the factor, and on finishing it only disables itself,
        // calling no onFinished delegates.
        mFactor += (duration > 0f ? dt / duration : 1f) * mDirection;
        bool finished = false;
        if (style == Style.Loop) mFactor -= Mathf.Floor(mFactor);
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
            else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
        }
        else if (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f) { mFactor = Mathf.Clamp01(mFactor); finished = true; }
        OnUpdate(mFactor);
        if (finished) enabled = false;
    }

    protected virtual void OnUpdate(float factor) { }

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward() { Play(true); }

    public void ResetToBeginning()
    {
        mDelayLeft = -1f;
        mFactor = mDirection < 0f ? 1f : 0f;
        OnUpdate(mFactor);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f) { transform.localPosition = from * (1f - f) + to * f; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float f) { transform.localScale = from * (1f - f) + to * f; }
}
