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

	enum CursorState
	{
		NONE,
		MOVING,
		WAITING,
		STOPPED,
	}

	private CursorState m_state = CursorState.NONE;

	public void Move()
	{
		SetState(CursorState.MOVING, m_moveClip);
	}

	public void Wait()
	{
		SetState(CursorState.WAITING, m_waitClip);
	}

	public void Stop()
	{
		SetState(CursorState.STOPPED, m_stopClip);
	}

	/// <summary>
	/// Wait and Stop are called every frame while the hand rests, so a state already set is left
	/// alone and its clip is not restarted.
	/// </summary>
	void SetState(CursorState state, AnimationClip clip)
	{
		if (m_state == state)
		{
			return;
		}
		m_state = state;

		Animation anim = GetComponentInChildren<Animation>();
		if (anim != null && clip != null)
		{
			anim.clip = clip;
			anim.Play(clip.name);
		}
	}
}
