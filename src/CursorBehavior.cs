using UnityEngine;

/// <summary>
/// The tutorial hand. TutorialManager calls Move while the hand travels to a tip, Wait when it
/// rests on a single target that the player must tap (the tapping gesture), and Stop when it rests
/// between targets. Each state sets the clip of the hand's animation; TutorialManager plays and
/// stops that animation with the game's pause state.
/// </summary>
public class CursorBehavior : MonoBehaviour
{
	public AnimationClip m_moveClip;
	public AnimationClip m_waitClip;
	public AnimationClip m_stopClip;

	public void Move()
	{
		SetClip(m_moveClip);
	}

	public void Wait()
	{
		SetClip(m_waitClip);
	}

	public void Stop()
	{
		SetClip(m_stopClip);
	}

	/// <summary>
	/// Wait and Stop are called every frame while the hand rests, so a clip already set is left
	/// alone and not restarted.
	/// </summary>
	void SetClip(AnimationClip clip)
	{
		Animation anim = GetComponentInChildren<Animation>();
		if (anim != null && clip != null && anim.clip != clip)
		{
			anim.clip = clip;
			anim.Play(clip.name);
		}
	}
}
