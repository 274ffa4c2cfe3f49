using UnityEngine;

/*!	\class IDScrambler
	\brief ID Scrambler atlas spritesheet
	
	Generated using a tested of a custom Unity Editor tool for helping to create
	smaller PNGs that combine multiple seperate PNGs, also renerating some minimal
	code for usage on parsing out the compiled png
*/
public class IDScrambler : AtlasSheet {
	/// <summary>
	/// A 3×3 grid of 0.28125 cells covering 0.84375 of each axis. The bottom row runs left to
	/// right, then the left column upward, then the other four cells row by row.
	/// </summary>
	public Rect[] m_rects = new Rect[9] {
		new Rect(0.0f, 0.0f, 0.28125f, 0.28125f), new Rect(0.28125f, 0.0f, 0.28125f, 0.28125f), new Rect(0.5625f, 0.0f, 0.28125f, 0.28125f), new Rect(0.0f, 0.28125f, 0.28125f, 0.28125f), 
		new Rect(0.0f, 0.5625f, 0.28125f, 0.28125f), new Rect(0.28125f, 0.28125f, 0.28125f, 0.28125f), new Rect(0.5625f, 0.28125f, 0.28125f, 0.28125f), new Rect(0.28125f, 0.5625f, 0.28125f, 0.28125f), 
		new Rect(0.5625f, 0.5625f, 0.28125f, 0.28125f)
	};
	public override int GetAnimLength() {
		return m_rects.Length;
	}
	public override Rect GetRect(int index) {
		return m_rects[index];
	}
}
