using UnityEngine;

/*! \class ExampleSheet
	\brief Example AtlasSheet
	
	Generated using a tested of a custom Unity Editor tool for helping to create
	smaller PNGs that combine multiple seperate PNGs, also renerating some minimal
	code for usage on parsing out the compiled png
*/
public class ExampleSheet : AtlasSheet {
	/// <summary>
	/// Same cells and order as AlarmRingOutside: 0.125 × 0.25 UV cells. Columns 0–3 run bottom to
	/// top, then the bottom row of columns 4–7, then column 4 upward.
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
	/// Valid indices are 0–24.
	/// </summary>
	public override Rect GetRect(int index) {
		return m_rects[index];
	}
}
