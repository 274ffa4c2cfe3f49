/*
 * Wraps Time.timeScale and keeps its reciprocal, so code can turn scaled frame time back into real
 * time. Registered AnimationStates get the reciprocal as their speed and so keep playing at normal
 * speed. Slow-motion sounds play on each change of scale, and fixedDeltaTime is scaled from the
 * first value seen. A timed slow motion set by SetTimeScale(scale, waitTime) counts down in
 * Update, which must be called each frame, and then restores normal speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeExtensions
{
    /// <summary>
    /// Example: a time scale of 0.25 gives 4, so a scaled delta of 0.004 s reads as 0.016 s real.
    /// Pause sets it to 0, so the real delta is then 0.
    /// </summary>
    static private float s_timeScaleRecip = 1.0f;

    /// <summary>
    /// -1 marks that the unscaled fixed step has not been captured yet; it is captured on the first
    /// SetTimeScale call that gets past the early returns.
    /// </summary>
    static private float s_originalFixedDeltaTime = -1;

    static string startSlowMoSound;
    static string loopSlowMoSound;
    static string endSlowMoSound;

    static public void SetSounds(string sndStartSlow, string sndLoopSlow, string sndEndSlow)
    {
        startSlowMoSound = sndStartSlow;
        loopSlowMoSound = sndLoopSlow;
        endSlowMoSound = sndEndSlow;
    }

    static private List<AnimationState> nonTimeEffected = new List<AnimationState>();
    static public void AddTimeScaleIndependentState(AnimationState state)
    {
        nonTimeEffected.Add(state);

        // A state added while the scale is 0.5 gets speed 2, so it plays at normal speed.
        state.speed = GetReciprocal();
    }

    static public void RemoveTimeScaleIndependentState(AnimationState state)
    {
        state.speed = 1.0f;
        nonTimeEffected.Remove(state);
    }

    static private float s_waitTime = 0.0f;
    static public void ClearTimeScaleIndependentStates()
    {
        nonTimeEffected.Clear();
    }

    static public void Pause()
    {
        s_timeScaleRecip = 0;
        Time.timeScale = 0.0f;
        Time.fixedDeltaTime = 0;
    }

    static public void SetTimeScale(float timeScale)
    {
        // An unchanged scale returns early, with no sounds and no updates to the states.
        if (timeScale == Time.timeScale)
            return;

        if(timeScale == 0.0f)
        {
            Pause();
            return;
        }
        

        //end slowmo
        if (timeScale == 1.0f)
        {
            if (endSlowMoSound != null)
                GameManager.PlaySound(endSlowMoSound);

            if (loopSlowMoSound != null)
                GameManager.StopSound(loopSlowMoSound);
        }
        else
        {
            if (startSlowMoSound != null)
                GameManager.PlaySound(startSlowMoSound);

            if (loopSlowMoSound != null)
                GameManager.PlaySound(loopSlowMoSound);
        }

        s_timeScaleRecip = 1.0f / timeScale;
        Time.timeScale = timeScale;

        if (s_originalFixedDeltaTime == -1)
            s_originalFixedDeltaTime = Time.fixedDeltaTime;

        Time.fixedDeltaTime = s_originalFixedDeltaTime * timeScale;

        foreach(AnimationState state in nonTimeEffected)
        {
            state.speed = GetReciprocal();
        }
    }

    static public void SetTimeScale( float timeScale, float waitTime )
    {
        SetTimeScale(timeScale);

        // Set after the scale change, so the countdown covers the slow motion just started.
        s_waitTime = waitTime;
    }

    static public float GetTimescale()
    {
        return Time.timeScale;
    }

    static public float GetReciprocal()
    {
        return s_timeScaleRecip;
    }

    static public float GetRealDeltaTime()
    {
        return Time.deltaTime * s_timeScaleRecip;
    }

    static public void Update()
    {
        if (s_waitTime > 0)
        {
            // Counts down in real seconds, so a 1 s wait at scale 0.25 lasts one real second.
            s_waitTime -= TimeExtensions.GetRealDeltaTime();
            if (s_waitTime <= 0)
            {
                // Expiry also stops the current effect and adds achievement progress, which needs
                // the GameManager and AchievementsManager instances.
                SetTimeScale(1.0f);
                GameManager.Instance.m_effectMng.StopEffect(false);

                AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Matrix, 4);
                AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Matrix2, 2);
            }
        }
    }
}
