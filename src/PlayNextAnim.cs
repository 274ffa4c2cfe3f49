/*
 * Plays animClips in round-robin order on this object's Animation, one clip per begin, with the
 * matching animSounds entry when there is one.
 */
using UnityEngine;

public class PlayNextAnim : NextAction {
    public AnimationClip[] animClips = new AnimationClip[0];
    public SetAudioClip[] animSounds = new SetAudioClip[0];
    public bool m_playClipOnce = true;

    /// <summary>
    /// Swaps each clip for the same-named clip from an AnimationNormalizer, when this object has
    /// one.
    /// </summary>
    public void Start() {
        if (GetComponent<AnimationNormalizer>()) {
            for (int a = 0; a < animClips.Length; a++) {
                AnimationClip tmp = GetComponent<AnimationNormalizer>().GetClip(animClips[a].name);
                if (tmp != null) {
                    Debug.Log(tmp.name);
                    animClips[a] = tmp;
                }
            }
        }
    }

    protected override void BeginAction() {
        if (animation && animation.isPlaying) {
            return;
        }

        // Skips a begin when the clip due next is the one already assigned, so a one-clip list
        // plays once.
        if (m_playClipOnce && animation.clip == animClips[m_nextIndex]) {
            return;
        }

        // animSounds may be shorter than animClips; indexes past its end play no sound.
        if (m_nextIndex < animSounds.Length && animSounds[m_nextIndex] != null) {
            GameManager.PlaySound(animSounds[m_nextIndex].name);
        }

        animation.clip = animClips[m_nextIndex];
        // The index advances before playing, so GetNextAnimClip returns the clip the next begin
        // will use.
        m_nextIndex = (m_nextIndex + 1) % animClips.Length;
        animation.Play();
    }


    public AnimationClip GetNextAnimClip() {
        return animClips[m_nextIndex];
    }
}
