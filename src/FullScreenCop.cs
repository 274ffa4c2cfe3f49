using UnityEngine;

/*! \class FullScreenCop
	\brief AtlasSheet for handling the cops spritesheet
*/
public class FullScreenCop : AtlasSheet {
	/// <summary>
	/// A 2×2 grid of half-size cells: bottom-left, top-left, bottom-right, top-right.
	/// </summary>
	public Rect[] m_rects = new Rect[4] {
		new Rect(0.0f, 0.0f, 0.5f, 0.5f), new Rect(0.0f, 0.5f, 0.5f, 0.5f), new Rect(0.5f, 0.0f, 0.5f, 0.5f), 
		new Rect(0.5f, 0.5f, 0.5f, 0.5f)
	};
	public override int GetAnimLength() {
		return m_rects.Length;
	}
	public override Rect GetRect(int index) {
		return m_rects[index];
	}
}
