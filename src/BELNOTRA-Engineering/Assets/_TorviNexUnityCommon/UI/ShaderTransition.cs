/*
 * Drives a shader swipe transition by moving SwipeValue between 0 and Duration and passing it to
 * the Image material's _Cutoff as a 0-to-1 fraction. Fade in counts up from 0 and fade out counts
 * down from Duration, each by frame time. Reaching the end calls OnFadedIn or OnFadedOut, and
 * FastForward jumps straight to that end.
 */
using com.torvinex.unityui;
using UnityEngine;
using UnityEngine.UI;

public class ShaderTransition : SAUITransition
{
    [SerializeField] private Texture EffectTexture;

    public float Duration = 1f;

    private float SwipeValue;
    private Material EffectMaterial;

    protected override void Start()
    {
        base.Start();

        // Duration is the divisor in Update, so a zero or negative value is replaced by 1.
        if (Duration <= 0)
            Duration = 1f;

        EffectMaterial = GetComponent<Image>().material;
        EffectMaterial.SetTexture("_TransitionTex", EffectTexture);
    }

    protected override void DoFadeIn(bool instantly)
    {
        SwipeValue = 0;
    }

    protected override void DoFadeOut(bool instantly)
    {
        SwipeValue = Duration;
    }

    public override void FastForward()
    {
        base.FastForward();

        if (State == SAUITranstionState.FADING_IN)
        {
            SwipeValue = Duration;
            OnFadedIn();
        }
        else if (State == SAUITranstionState.FADING_OUT)
        {
            SwipeValue = 0f;
            OnFadedOut();
        }
    }

    private void Update()
    {
        if (State == SAUITranstionState.FADING_IN)
        {
            if (SwipeValue < Duration)
            {
                SwipeValue += Time.deltaTime;

                if (SwipeValue >= Duration)
                {
                    SwipeValue = Duration;
                    OnFadedIn();
                }
            }
        }
        else if (State == SAUITranstionState.FADING_OUT)
        {
            if (SwipeValue > 0f)
            {
                SwipeValue -= Time.deltaTime;

                if (SwipeValue <= 0f)
                {
                    SwipeValue = 0f;
                    OnFadedOut();
                }
            }
        }

        // For example, Duration 2 and SwipeValue 0.5 sends 0.25. The value is written every frame,
        // including when no fade is running.
        EffectMaterial.SetFloat("_Cutoff", SwipeValue / Duration);
    }
}
