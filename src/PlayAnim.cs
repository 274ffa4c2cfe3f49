/*
 * Plays animClip on animObject's legacy Animation, forward from the start or backward from the
 * end, and then plays the optional sound.
 */
using UnityEngine;

public class PlayAnim : Action {
    public GameObject animObject;
    public AnimationClip animClip;
    public bool reverse;

    public bool m_interuptPlaying = false;
    public bool m_playClipOnce = true;

    public SetAudioClip sound;

    protected override void BeginAction() {
        if (!enabled)
            return;

        if (animObject == null)
            animObject = gameObject;

        if (!animObject.animation)
            return;

        // Unless m_interuptPlaying is set, any clip already playing blocks the new one.
        if (!m_interuptPlaying && animObject.animation.isPlaying)
            return;

        if (animObject.animation.clip != animClip) {
            animObject.animation.clip = animClip;
        } else if (m_playClipOnce) {
            return;
        }

        if (reverse)  {
            // A speed of -1 starting at the clip's length plays it from end to start.
            animObject.animation[animClip.name].speed = -1;
            animObject.animation[animClip.name].time = animObject.animation[animClip.name].length;
        }
        else {
            animObject.animation[animClip.name].speed = 1;
            animObject.animation[animClip.name].time = 0;
        }
        animObject.animation.Play(animClip.name);

        if (sound)
            GameManager.PlaySound(sound.name);
    }

    /// <summary>
    /// Falls back to this object as BeginAction does, and clears the assigned clip so a play-once
    /// clip can play again.
    /// </summary>
    public override void StopAction() {
        if (!animObject)
            animObject = gameObject;
        if (animObject.animation) {
            animObject.animation.Stop();
            animObject.animation.clip = null;
        }
        base.StopAction();
    }
}
