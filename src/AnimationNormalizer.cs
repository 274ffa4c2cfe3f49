using UnityEngine;

/// <summary>
/// Holds replacement clips for an object's animations, matched by clip name, so one object can run
/// versions of shared clips made for its own size. PlayNextAnim swaps in the clip given here.
/// </summary>
public class AnimationNormalizer : MonoBehaviour
{
	public AnimationClip[] m_clips = new AnimationClip[0];

	/// <summary>
	/// Null when no clip of that name is held, so the caller keeps its own clip.
	/// </summary>
	public AnimationClip GetClip(string clipName)
	{
		foreach (AnimationClip clip in m_clips)
		{
			if (clip != null && clip.name == clipName)
			{
				return clip;
			}
		}
		return null;
	}
}
