/*
 * Supplies 25 UV rectangles for a disk animation on one texture; AnimateSprite reads the frame
 * count and copies each rectangle's position and size into the material's texture offset and
 * scale.
 */
using UnityEngine;

/*! \class DiskSheet
	\brief AtlasSheet for the disk spritesheet
*/
public class DiskSheet : AtlasSheet {
	/// <summary>
	/// Each cell is 0.125 by 0.25 of the texture, on an eight-by-four grid; the list is
	/// ExampleSheet's order reversed, so frame 0 is the cell at (0.75, 0.25).
	/// </summary>
	public Rect[] m_rects = new Rect[25] {
		new Rect(0.75f, 0.25f, 0.125f, 0.25f), new Rect(0.625f, 0.25f, 0.125f, 0.25f), new Rect(0.5f, 0.75f, 0.125f, 0.25f), new Rect(0.5f, 0.5f, 0.125f, 0.25f), 
		new Rect(0.5f, 0.25f, 0.125f, 0.25f), new Rect(0.875f, 0.0f, 0.125f, 0.25f), new Rect(0.75f, 0.0f, 0.125f, 0.25f), new Rect(0.625f, 0.0f, 0.125f, 0.25f), 
		new Rect(0.5f, 0.0f, 0.125f, 0.25f), new Rect(0.375f, 0.75f, 0.125f, 0.25f), new Rect(0.375f, 0.5f, 0.125f, 0.25f), new Rect(0.375f, 0.25f, 0.125f, 0.25f), 
		new Rect(0.375f, 0.0f, 0.125f, 0.25f), new Rect(0.25f, 0.75f, 0.125f, 0.25f), new Rect(0.25f, 0.5f, 0.125f, 0.25f), new Rect(0.25f, 0.25f, 0.125f, 0.25f), 
		new Rect(0.25f, 0.0f, 0.125f, 0.25f), new Rect(0.125f, 0.75f, 0.125f, 0.25f), new Rect(0.125f, 0.5f, 0.125f, 0.25f), new Rect(0.125f, 0.25f, 0.125f, 0.25f), 
		new Rect(0.125f, 0.0f, 0.125f, 0.25f), new Rect(0.0f, 0.75f, 0.125f, 0.25f), new Rect(0.0f, 0.5f, 0.125f, 0.25f), new Rect(0.0f, 0.25f, 0.125f, 0.25f), 
		new Rect(0.0f, 0.0f, 0.125f, 0.25f)
	};
	public override int GetAnimLength() {
		return m_rects.Length;
	}
	public override Rect GetRect(int index) {
		return m_rects[index];
	}
}
