// Stand-in for NGUI's UITweener: a factor from 0 to 1 over duration (after delay) while enabled; on a GameObject with a
// UISlider the factor drives the slider's value.
using UnityEngine;

public class UITweener : MonoBehaviour
{

    public float duration = 1f;
    public float delay;
    public int tweenGroup;

    [SerializeField] float mFactor;
    float mAmountPerDelta = 1f;
    bool mStarted;
    float mStartTime;

    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); Sample(mFactor); } }

    // Plays forward (factor to 1) or backward (to 0) from the current factor, after delay.
    public void Play(bool forward)
    {
        mAmountPerDelta = forward ? 1f : -1f;
        mStarted = false;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mAmountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor);
    }

    void Update()
    {
        if (!mStarted)
        {
            // The frame after Play only starts the clock, as in NGUI.
            mStarted = true;
            mStartTime = Time.time + delay;
            return;
        }
        if (Time.time < mStartTime) return;
        float perDelta = duration > 0f ? Mathf.Abs(mAmountPerDelta) / duration * Mathf.Sign(mAmountPerDelta) : 1000f * Mathf.Sign(mAmountPerDelta);
        mFactor += perDelta * Time.deltaTime;
        bool finished = false;
        if (mFactor >= 1f || mFactor <= 0f)
        {
            mFactor = Mathf.Clamp01(mFactor);
            finished = true;
        }
        Sample(mFactor);
        if (finished) enabled = false;
    }

    void Sample(float factor) { OnUpdate(factor); }

    protected virtual void OnUpdate(float factor)
    {
        UISlider slider = GetComponent<UISlider>();
        if (slider != null) slider.value = factor;
    }
}
