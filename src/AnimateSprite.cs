using UnityEngine;

/*! \class AnimateSprite
	\brief Helper class to animate for a texture atlas sheet
	
	Used to help parse out the texture atlas sheet in order to animated using
	the UV data stored in the Rect dictionary
	
	\see AlarmRingOutside
	\see AlarmRingInside
	\see DiskSheet
	\see ExampleSheet
*/
public class AnimateSprite : MonoBehaviour {
	public AtlasSheet m_atlasSheet;
	/// <summary>
	/// Milliseconds per pass, scaled by m_animTimeMod. The timer is in seconds, and Update
	/// multiplies it by 1000.
	/// </summary>
	public float m_animDuration = 3000.0f;
	public int m_animIndex = 0;
	public bool m_resetAnimOnDisable = true;
	
	public bool m_startAnimation = false;
	public bool m_loopAnimation = false;
	public bool m_reverse;
	public bool m_backAndForth = false;
	
	// Use this for initialization
	void Start () {
		if ( !m_atlasSheet ) {
			return;
		}
		
		SetIndex(m_animIndex);
		m_startTime = CNR_GameManager.PausedTime;
	}
	
	public void PlayAnimtion() {
		m_animIndex = 0;
		m_startAnimation = true;
		m_timer = 0.0f;
		
		m_startTime = CNR_GameManager.PausedTime;
	}
	public void StopAnimtion() {
		// Holds the last frame. When called from Update, the SetIndex that follows shows it.
		m_animIndex = m_atlasSheet.GetAnimLength() - 1;
		m_startAnimation = false;
	}
	public void Pause() {
		m_startAnimation = false;
	}
	/// <summary>
	/// The timer did not advance while paused, so playback continues from the same point.
	/// </summary>
	public void Resume() {
		m_startAnimation = true;
	}
	
	// Update is called once per frame
	void Update () {
		if ( !m_startAnimation ) {
			return;
		}
		
		int lastIndex = m_animIndex;
		m_timer += CNR_GameManager.PausedDeltaTime;
		
		// Example: 1.5 s elapsed, 3000 ms and modifier 1 give alpha 0.5, which is index 12 of 24.
		// Lerp clamps alpha at 1, so the index reaches the length only at the end of a pass.
		float alpha = (m_timer * 1000.0f) / (m_animDuration * m_animTimeMod);
		m_animIndex = (int)Mathf.Lerp( 0, m_atlasSheet.GetAnimLength(), alpha );
		if ( m_animIndex == m_atlasSheet.GetAnimLength() ) {
			if ( m_loopAnimation ) {
				if ( m_backAndForth ) {
					m_reverse = !m_reverse;
				}
				PlayAnimtion();
			} else {
				StopAnimtion();
			}
		}
		
		if ( m_animIndex != lastIndex ) {
			SetIndex(m_animIndex);
		}
	}
	
	public void SetTimer(float time) {
		m_timer = time;
	}
	public void AddTimer(float time) {
		m_timer += time;
	}
	
	public void SetNextFrame() {
		m_animIndex = (m_animIndex + 1) % m_atlasSheet.GetAnimLength();
		SetIndex(m_animIndex);
	}
	private void SetIndex(int index) {
		if ( m_reverse ) {
			// Reverse maps index i to length − 1 − i, e.g. 0 → 24 for 25 frames.
			index = m_atlasSheet.GetAnimLength() - index - 1;
		}
		
		if ( !renderer || !renderer.material ) {
			Debug.Log("YEAAAH");
		}
		
		renderer.material.mainTextureOffset = new Vector2( m_atlasSheet.GetRect(index).x, m_atlasSheet.GetRect(index).y );
		renderer.material.mainTextureScale = new Vector2( m_atlasSheet.GetRect(index).width, m_atlasSheet.GetRect(index).height );
	}
	
	public void SetAnimationTimeModifier(float mod) {
		m_animTimeMod = mod;
	}
	
	void OnDisable() {
		if (m_resetAnimOnDisable) {
			m_animIndex = 0;
		}
	}
	
	private float m_animTimeMod = 1.0f;		// used to increase the speed/duration of the animation
	
	private float m_startTime		 = 0.0f;
	private float m_timer			 = 0.0f;
}
