using UnityEngine;

/*! \class GoAnimated
	\brief AtlasSheet for handling the Go animation spritesheet
*/
public class GoAnimated : AtlasSheet {
	/// <summary>
	/// Four frames stacked upward at y = k × 0.2441406, leaving the top 0.0234 unused.
	/// </summary>
	public Rect[] m_rects = new Rect[4] {
		new Rect(0.0f, 0.0f, 0.5908203f, 0.2441406f), new Rect(0.0f, 0.2441406f, 0.5908203f, 0.2441406f), new Rect(0.0f, 0.4882813f, 0.5908203f, 0.2441406f), 
		new Rect(0.0f, 0.7324219f, 0.5908203f, 0.2441406f)
	};
	public override int GetAnimLength() {
		return m_rects.Length;
	}
	public override Rect GetRect(int index) {
		return m_rects[index];
	}
}
