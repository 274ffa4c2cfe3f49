using UnityEngine;

/*! \class AlarmRingInside
	\brief Alarm Ring Inside atlas spritesheet
	
	Generated using a tested of a custom Unity Editor tool for helping to create
	smaller PNGs that combine multiple seperate PNGs, also renerating some minimal
	code for usage on parsing out the compiled png
*/
public class AlarmRingInside : AtlasSheet {
	/// <summary>
	/// Frames in play order as UV rects of an 8×4 grid of 0.125 × 0.25 cells. 0–15 climb columns
	/// 0–3, 16–19 run along the bottom of columns 4–7, and the rest climb column 4.
	/// </summary>
	public Rect[] m_rects = new Rect[24] {
		new Rect(0.0f, 0.0f, 0.125f, 0.25f), new Rect(0.0f, 0.25f, 0.125f, 0.25f), new Rect(0.0f, 0.5f, 0.125f, 0.25f), new Rect(0.0f, 0.75f, 0.125f, 0.25f), 
		new Rect(0.125f, 0.0f, 0.125f, 0.25f), new Rect(0.125f, 0.25f, 0.125f, 0.25f), new Rect(0.125f, 0.5f, 0.125f, 0.25f), new Rect(0.125f, 0.75f, 0.125f, 0.25f), 
		new Rect(0.25f, 0.0f, 0.125f, 0.25f), new Rect(0.25f, 0.25f, 0.125f, 0.25f), new Rect(0.25f, 0.5f, 0.125f, 0.25f), new Rect(0.25f, 0.75f, 0.125f, 0.25f), 
		new Rect(0.375f, 0.0f, 0.125f, 0.25f), new Rect(0.375f, 0.25f, 0.125f, 0.25f), new Rect(0.375f, 0.5f, 0.125f, 0.25f), new Rect(0.375f, 0.75f, 0.125f, 0.25f), 
		new Rect(0.5f, 0.0f, 0.125f, 0.25f), new Rect(0.625f, 0.0f, 0.125f, 0.25f), new Rect(0.75f, 0.0f, 0.125f, 0.25f), new Rect(0.875f, 0.0f, 0.125f, 0.25f), 
		new Rect(0.5f, 0.25f, 0.125f, 0.25f), new Rect(0.5f, 0.5f, 0.125f, 0.25f), new Rect(0.5f, 0.75f, 0.125f, 0.25f), new Rect(0.625f, 0.25f, 0.125f, 0.25f)
	};
	public override int GetAnimLength() {
		return m_rects.Length;
	}
	/// <summary>
	/// Valid indices are 0–23; others throw.
	/// </summary>
	public override Rect GetRect(int index) {
		return m_rects[index];
	}
}
