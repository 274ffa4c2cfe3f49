using UnityEngine;

/*! \class AlarmRingOutside
	\brief Alarm Ring Outside atlas spritesheet
	
	Generated using a tested of a custom Unity Editor tool for helping to create
	smaller PNGs that combine multiple seperate PNGs, also renerating some minimal
	code for usage on parsing out the compiled png
	
	\see CreateAtlas
*/
public class AlarmRingOutside : AtlasSheet {
	/// <summary>
	/// Same 8×4 grid and order as AlarmRingInside's 24 frames, plus a 25th cell at (0.75, 0.25). A
	/// frame's index is its position in this array.
	/// </summary>
	public Rect[] m_rects = new Rect[25] {
		new Rect(0.0f, 0.0f, 0.125f, 0.25f), new Rect(0.0f, 0.25f, 0.125f, 0.25f), new Rect(0.0f, 0.5f, 0.125f, 0.25f), new Rect(0.0f, 0.75f, 0.125f, 0.25f), 
		new Rect(0.125f, 0.0f, 0.125f, 0.25f), new Rect(0.125f, 0.25f, 0.125f, 0.25f), new Rect(0.125f, 0.5f, 0.125f, 0.25f), new Rect(0.125f, 0.75f, 0.125f, 0.25f), 
		new Rect(0.25f, 0.0f, 0.125f, 0.25f), new Rect(0.25f, 0.25f, 0.125f, 0.25f), new Rect(0.25f, 0.5f, 0.125f, 0.25f), new Rect(0.25f, 0.75f, 0.125f, 0.25f), 
		new Rect(0.375f, 0.0f, 0.125f, 0.25f), new Rect(0.375f, 0.25f, 0.125f, 0.25f), new Rect(0.375f, 0.5f, 0.125f, 0.25f), new Rect(0.375f, 0.75f, 0.125f, 0.25f), 
		new Rect(0.5f, 0.0f, 0.125f, 0.25f), new Rect(0.625f, 0.0f, 0.125f, 0.25f), new Rect(0.75f, 0.0f, 0.125f, 0.25f), new Rect(0.875f, 0.0f, 0.125f, 0.25f), 
		new Rect(0.5f, 0.25f, 0.125f, 0.25f), new Rect(0.5f, 0.5f, 0.125f, 0.25f), new Rect(0.5f, 0.75f, 0.125f, 0.25f), new Rect(0.625f, 0.25f, 0.125f, 0.25f), 
		new Rect(0.75f, 0.25f, 0.125f, 0.25f)
	};
	public override int GetAnimLength() {
		return m_rects.Length;
	}
	/// <summary>
	/// Valid indices are 0–24; anything else throws IndexOutOfRangeException.
	/// </summary>
	public override Rect GetRect(int index) {
		return m_rects[index];
	}
}
