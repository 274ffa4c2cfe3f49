using UnityEngine;

/// <summary>
/// Shrinks a TextMesh's characterSize until its rendered bounds fit a box of BoundingBoxSize,
/// centred on the transform and shifted by the anchor offset.
/// </summary>
public class FontBoundingBox : MonoBehaviour
{
	public bool UpdateFontOnEnable    = false;
	public bool CenterAlignText		  = false;

	public bool ShiftObjects		  = false;
	public GameObject[] ObjectsToShift;
	public int MaxCharactersPerLine   = 0;

	//Stores currently used bounds of the mesh component
	public Vector2 BoundingBoxSize  = Vector2.one;
	//Agnostic vector storing the current offset from the anchor point
	private Vector2 Offset		    = Vector2.zero;

	private TextMesh mTextMeshReference =  null;
	private Camera   mGUICameraReference =  null;

	private float DefaultCharacterSize  = 0;

	private bool bAlreadyShiftedItems = false;

	private float PADDING = 0.0f;

	void Start()
	{
		Initialize();
	}

	void Initialize()
	{
		this.mTextMeshReference = this.GetComponent<TextMesh>();

		// Text under a "TipContent" parent or a parent whose name contains "Button" always resizes
		// on enable, and takes its box from a sibling "Backdrop" renderer.
		if ( this.transform.parent != null &&
		   ( this.transform.parent.name == "TipContent" || this.transform.parent.name.Contains( "Button" ) ) )
		{
			this.UpdateFontOnEnable = true;

			Transform backdrop = this.transform.parent.FindChild( "Backdrop" );
			if ( backdrop != null && backdrop.renderer != null )
			{
				this.PADDING = 0.8f;
				// The 0.8 padding is taken off both sides, so a backdrop 10 wide gives a box 8.4
				// wide.
				this.BoundingBoxSize.x = backdrop.renderer.bounds.max.x - this.PADDING - (backdrop.renderer.bounds.min.x + this.PADDING);
				this.BoundingBoxSize.y = backdrop.renderer.bounds.max.y - backdrop.renderer.bounds.min.y;
			}
		}

		this.mGUICameraReference = GameObject.Find("GUICamera") ? GameObject.Find("GUICamera").GetComponent<Camera>() : null;
	}

	void ShiftOverlappingObjects()
	{
		if ( !this.bAlreadyShiftedItems )
		{
			foreach (GameObject go in this.ObjectsToShift)
			{
				// Each object moves right by as much as the text spills past the box's right edge,
				// and never moves left. This happens only once per component.
				float current_x = this.gameObject.transform.position.x + this.BoundingBoxSize.x/2.0f + this.Offset.x;
				float shiftAmount = Mathf.Max(this.mTextMeshReference.renderer.bounds.max.x - current_x, 0);
				Vector3 newPos = go.transform.position;
				newPos.x += shiftAmount;
				go.transform.position = newPos;
			}

			this.bAlreadyShiftedItems = true;
		}
	}

	void OnEnable()
	{
		if ( this.mTextMeshReference == null )
			Initialize();

		if ( this.UpdateFontOnEnable )
			this.UpdateFont();
	}

	public void UpdateFont()
	{
		if ( this.mTextMeshReference == null )
			Initialize();

		if ( ShiftObjects )
			ShiftOverlappingObjects();
		else
			ResizeFontForTextMesh( this.mTextMeshReference, this );
	}

	static public void ResizeFontForTextMesh( TextMesh textMesh, FontBoundingBox bounds )
	{
		// Empty text and a zero-size renderer are skipped, since there is nothing to measure.
		if ( textMesh == null || textMesh == null || textMesh.text == string.Empty || 
			 bounds == null || textMesh.renderer.bounds.min == textMesh.renderer.bounds.max )
			return;

		if ( bounds.MaxCharactersPerLine > 0 )
			ReformatTextMesh( textMesh, bounds.MaxCharactersPerLine );

		// The offset moves the box centre so that the text anchor sits on the box edge. For
		// example, UpperLeft puts the box half a width right and half a height down.
		switch (textMesh.anchor)
		{
			case TextAnchor.UpperCenter:
				bounds.Offset.y = -bounds.BoundingBoxSize.y/2.0f;
				bounds.Offset.x = 0;
				break;
			case TextAnchor.UpperLeft:
				bounds.Offset.y = -bounds.BoundingBoxSize.y/2.0f;
				bounds.Offset.x = bounds.BoundingBoxSize.x/2.0f;
				break;
			case TextAnchor.UpperRight:
				bounds.Offset.y = -bounds.BoundingBoxSize.y/2.0f;
				bounds.Offset.x = -(bounds.BoundingBoxSize.x/2.0f);
				break;
			case TextAnchor.MiddleCenter:
				bounds.Offset.y = 0;
				bounds.Offset.x = 0;
				break;
			case TextAnchor.MiddleLeft:
				bounds.Offset.y = 0;
				bounds.Offset.x = bounds.BoundingBoxSize.x/2.0f;
				break;
			case TextAnchor.MiddleRight:
				bounds.Offset.y = 0;
				bounds.Offset.x = -(bounds.BoundingBoxSize.x/2.0f);
				break;
			case TextAnchor.LowerCenter:
				bounds.Offset.y = bounds.BoundingBoxSize.y/2.0f;
				bounds.Offset.x = 0;
				break;
			case TextAnchor.LowerLeft:
				bounds.Offset.y = bounds.BoundingBoxSize.y/2.0f;
				bounds.Offset.x = bounds.BoundingBoxSize.x/2.0f;
				break;
			case TextAnchor.LowerRight:
				bounds.Offset.y = bounds.BoundingBoxSize.y/2.0f;
				bounds.Offset.x = -(bounds.BoundingBoxSize.x/2.0f);
				break;
		}

		// The first size seen is kept as the default, and each call starts again from it. Repeated
		// calls therefore do not keep shrinking the text.
		if ( bounds.DefaultCharacterSize == 0 )
			bounds.DefaultCharacterSize = textMesh.characterSize;

		textMesh.characterSize = bounds.DefaultCharacterSize;

		float minX = textMesh.gameObject.transform.position.x - bounds.BoundingBoxSize.x/2.0f + bounds.Offset.x;
		float minY = textMesh.gameObject.transform.position.y - bounds.BoundingBoxSize.y/2.0f + bounds.Offset.y;

		float maxX = textMesh.gameObject.transform.position.x + bounds.BoundingBoxSize.x/2.0f + bounds.Offset.x;
		float maxY = textMesh.gameObject.transform.position.y + bounds.BoundingBoxSize.y/2.0f + bounds.Offset.y;
		
		// Overflow past all four edges is summed, then divided by the text width. The size shrinks
		// by that fraction: text 10 wide overflowing by 2 shrinks by 20%. The fit is not exact
		// when height overflows, and overflow of at least the width is divided by the width plus
		// that overflow, so the size stays above zero.
		float cumulativeExtents = 0;

		cumulativeExtents += ( textMesh.renderer.bounds.max.x > maxX ) ? 
							 ( textMesh.renderer.bounds.max.x - maxX ) : 0.0f;

		cumulativeExtents += ( textMesh.renderer.bounds.min.x < minX ) ? 
							 ( minX - textMesh.renderer.bounds.min.x ) : 0.0f;

		cumulativeExtents += ( textMesh.renderer.bounds.max.y > maxY ) ? 
							 ( textMesh.renderer.bounds.max.y - maxY ) :  0.0f;

		cumulativeExtents += ( textMesh.renderer.bounds.min.y < minY ) ? 
							 ( minY  - textMesh.renderer.bounds.min.y ) :  0.0f;

		// The 0.01 floor keeps the divisor from being zero.
		float width = textMesh.renderer.bounds.max.x - textMesh.renderer.bounds.min.x;
		cumulativeExtents /= Mathf.Max(0.01f, cumulativeExtents < width ? width : width + cumulativeExtents);

		textMesh.characterSize -= textMesh.characterSize * cumulativeExtents;
	}
	
	/*
	 * Static private method operating on a textmesh argument. Reorganizes its text
	 * property so that it has a maximum number of characters per line defined
	 * by argument. Effectively eliminates a lot of whitespace without resizing the 
	 * font further if it didn't have to but still enhances readability
	*/
	static private void ReformatTextMesh( TextMesh textMesh, int maxCharsPerLine )
	{
		string currentString = textMesh.text;
		string output = string.Empty;

		// Each pass copies up to maxCharsPerLine characters, breaking back at the last space or
		// newline. A single longer word runs on to its end. Old newlines turn into spaces, and a
		// newline is added after each chunk.
		for ( int i = 0; i < currentString.Length; ++i )
		{
			int lastChar = i + maxCharsPerLine;

			// don't reformat the words which are pushed to a new 
			// line in order to accomodate MaxCharsPerLine
			if (lastChar < currentString.Length)
			{
				while ( currentString[lastChar] != ' ' && 
						currentString[lastChar] != '\n' &&
						lastChar != i ) lastChar--; //retain words

				if (lastChar == i) // If one could not be detected in the backward search that means the string
								   // Is probably just one long and unparseable word
				{
					while ( lastChar < currentString.Length &&
						    currentString[lastChar] != ' ' && 
						    currentString[lastChar] != '\n' )lastChar++; //retain words
				}
			}

			while ( i < lastChar && i < currentString.Length ) //new line
			{
				if ( currentString[i] != '\n' )
				{
					output += currentString[i++];
				}
				else
				{
					output += ' ';
					i++;
				}
			}

			output += '\n';
		}

		textMesh.text = output;
	}
}
