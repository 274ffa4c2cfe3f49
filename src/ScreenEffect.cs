/*
 * Describes one screen effect by its type, timing, alpha range and animation clips, with the next*
 * fields describing a follow-up effect; Reset restores the defaults and GetNextEffect turns the
 * next* fields into a fresh effect.
 */
using UnityEngine;

[System.Serializable]
public class ScreenEffect {
	public enum EffectType{
		NONE,
		ANIMATION,
		ALPHA_INCREASE,
		ALPHA_DECREASE,
		ALPHA_DISTANCE,
		ALPHA_DISTANCE_FLASHING,
		BINARY,
		EXPLOSION,
		EXPLOSION_SMOKE,
		EMP,
	}
	
	public EffectType effectType;
	
	public string effectName = "";

	public float duration = 0f;
	public int binaryFrames;
	public Vector2 alphaMaskSpeed = Vector2.zero;
	public float startAlpha = 1f;
	public float endAlpha = 1f;
	
	public AnimationClip startAnim;
	public AnimationClip endAnim;
	[HideInInspector] public float timer = 0;
	[HideInInspector] public bool stopping = false;	
	[HideInInspector] public GameObject targetPlane;
	

	public string nextEffectName = "";	
	public float nextStartTime = 0;
	public float nextDuration = 0;
	public float nextStartAlpha = 1;
	public float nextEndAlpha = 1;
	public AnimationClip nextStartAnim;
	public AnimationClip nextEndAnim;

	/// <summary>
	/// Puts values back to their defaults, with both alphas at 1, but leaves every animation clip
	/// and targetPlane unchanged.
	/// </summary>
	public void Reset(){
		effectType = EffectType.NONE;
		effectName = "";
		duration = 0;
		binaryFrames = 0;
		alphaMaskSpeed = Vector2.zero;
		startAlpha = 1;
		endAlpha = 1;
			nextEffectName = "";
			nextStartTime = 0;
			nextDuration = 0;
			nextStartAlpha = 1;
			nextEndAlpha = 1;
		timer = 0;
		stopping = false;
	}
	
	public ScreenEffect GetNextEffect(){
		// An empty name means there is no follow-up, so callers get null.
		if(nextEffectName == ""){
			return null;
		}
		// The new effect keeps the default type NONE and zero binaryFrames, since only the name,
		// duration, alphas and clips are copied.
		ScreenEffect next = new ScreenEffect();
		next.effectName = nextEffectName;
		next.duration = nextDuration;
		next.startAlpha = nextStartAlpha;
		next.endAlpha = nextEndAlpha;
		next.startAnim = nextStartAnim;
		next.endAnim = nextEndAnim;
		next.timer = 0;
		
		return next;
	}
}
