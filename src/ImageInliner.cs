/*
 * Replaces image tokens in a TextMesh's text with textured quads placed among the characters. The
 * text is split at braces and at newlines. A piece that is a key of the image dictionary becomes a
 * quad parented to the current line, and each newline starts a new TextMesh line below the last
 * one; other pieces are appended as text. Room for images is reserved with spaces ending in a
 * placeholder symbol that is stripped afterwards. Popups then give all Message lines one shared
 * character size and rescale image positions; other text gets its anchor restored, its images
 * shifted to match, and its Backdrop widened.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ImageInliner
{
	/// <summary>
	/// Snapshot of a line taken before any resizing, so RepositionInlinedImagesForTextMesh can map
	/// image positions from the old width to the new one.
	/// </summary>
	private struct TextMeshPreviousState
	{
		public Bounds bounds;
		public float characterSize;
		public TextMesh stateOwner;
		
		public TextMeshPreviousState(TextMesh textMesh)
		{
			this.bounds = textMesh.renderer.bounds;
			this.characterSize = textMesh.characterSize;
			this.stateOwner = textMesh;
		}
	}

	private const string DEFAULT_SHADER = "Fat City/Transparent"; 
	
	// Image name => path of the image in the Resources folder
	private Dictionary<string, string>	mInlineImageDictionary = new Dictionary<string, string>();
	
	private static ImageInliner mInstance = null;
	/// <summary>
	/// Only incremented, and it gives every created image a different name suffix.
	/// </summary>
	private static int			mInlinedImageCount = 0;
	
	private float DEFAULT_BACKDROP_PADDING = 1.0f;
	private float DEFAULT_IMAGE_PADDING    = 0.3f;
	
	private float DEFAULT_IMAGE_WIDTH    = 1.0f;
	
	private static Vector3 DEFAULT_ROTATION = new Vector3(90,180,0);
	/// <summary>
	/// Ends every padding run. StripIgnorableSymbols removes every occurrence of it, so this
	/// character never survives in processed text.
	/// </summary>
	private string IGNORABLE_SYMBOL			= "*";

	private ImageInliner()
	{
	}
	
	public static ImageInliner Instance
	{
		get
		{
			// Created on first access; the constructor is private, so this is the only way to get
			// an instance.
			if (mInstance == null)
			{
				mInstance = new ImageInliner();
				
				if (mInstance == null)
					Debug.LogError("Error in (ImageInliner.cs): Unable to instantiate a new ImageInliner instance! Text will not contain inlined images!");
			}
			
			return mInstance;
		}
	}
	
	/*
	 * This method attempts to create additional UnityEngine.GameObjects holding inline images
	 * in the positions they should be in relative to the other characters of textMesh's string attribute.
	 */
	public bool InlineImagesForTextMesh(TextMesh textMesh, bool isPopup = false)
	{
		bool contained = false;
		
		if (textMesh != null && textMesh.renderer != null)
		{
			// Example: "Press {coin} now" gives ["Press ", "coin", " now"]. Opening and closing
			// braces are treated alike, and empty pieces are dropped.
			string[] splitString = textMesh.text.Split( new string[] { "{", "}" }, StringSplitOptions.RemoveEmptyEntries);
			InlineNewLineCharacter(ref splitString);
			
			// If no piece names an image, the text and any earlier images are left unchanged and
			// false is returned.
			if (ContainsInlineImage(splitString))
			{
				// Earlier images are removed first, so inlining the same mesh again does not stack
				// duplicates.
				RemovePreviousInlinedImages( textMesh );
				InlineImages(splitString, textMesh, isPopup);
				
				contained = true;
			}
		}
		else
			Debug.LogError("Error in (ImageInliner.cs): Unable to inline images for the given TextMesh! The TextMesh or it's renderer is null!");
		
		return contained;
	}
	
	/*
	 * Creates an Image which is positioned at the location referred to by MiddleCenter in textMesh
	 */
	private GameObject CreateImage(Vector3 position, string filePath)
	{
		GameObject imageHolder = GameObject.CreatePrimitive(PrimitiveType.Quad);

		imageHolder.transform.eulerAngles = DEFAULT_ROTATION;
		imageHolder.transform.position = position;

		// SCALE
		float x_dif = (DEFAULT_IMAGE_WIDTH / (imageHolder.renderer.bounds.max.x - imageHolder.renderer.bounds.min.x));				     		
		// Uniform scale that makes the rendered width DEFAULT_IMAGE_WIDTH. A quad measuring 2
		// units wide gets a scale of 0.5.
		imageHolder.transform.localScale = new Vector3(x_dif, x_dif, x_dif);

		imageHolder.renderer.material = new Material (Shader.Find(DEFAULT_SHADER));
		// The "as" cast yields null when the resource is missing or is not a Texture, so the quad
		// shows no texture.
		imageHolder.renderer.material.mainTexture = Resources.Load(filePath) as Texture;

		imageHolder.layer = LayerMask.NameToLayer( "FG" );
		return imageHolder;
	}
	
	/*
	 * instantiate an image near the text of textMesh based on the order of each string in the array.
	 */
	private void InlineImages(string[] stringToParse, TextMesh textMesh, bool isPopup)
	{
		TextAnchor originalAnchor = textMesh.anchor;
		List<GameObject> addedImages = new List<GameObject>();

		// While the text is rebuilt, the left edge stays fixed and renderer.bounds.max.x marks
		// where the next piece goes. The original anchor is restored only on the non-popup path.
		textMesh.anchor = TextAnchor.MiddleLeft;
		textMesh.text = string.Empty;
		
		for (int i = 0; i <= stringToParse.Length - 1; i++)
		{
			if ( mInlineImageDictionary.ContainsKey( stringToParse[i] ) )
			{
				// Pad, place the image, then pad past it. With the right edge at 3.0, text is
				// padded to at least 3.3, the image is centred about 0.5 further (covering roughly
				// 3.3 to 4.3), and text is padded on to at least 4.6.
				AddPaddingToTextMesh( DEFAULT_IMAGE_PADDING, textMesh );
				addedImages.Add( AddImageToTextMesh ( stringToParse[i], textMesh ) );
				AddPaddingToTextMesh( DEFAULT_IMAGE_WIDTH + DEFAULT_IMAGE_PADDING, textMesh );
			}
			else if ( stringToParse[i].Contains("\n") )
			{
				// Pieces after a newline go to a fresh TextMesh. For popups the finished line
				// keeps its placeholders until RepositionInlinedImagesForTextMesh has measured it.
				TextMesh previousLine = textMesh;
				textMesh = CreateNewLine( textMesh );

				if ( !isPopup )
					StripIgnorableSymbols( previousLine );

				if (textMesh == null)
				{
					Debug.LogError("Error in (ImageInliner.cs): Failed creating additional TextMeshes for multi-line TextMesh");
					return;
				}
			}
			else
			{
				textMesh.text = textMesh.text + stringToParse[i];
			}
		}

		// Only the last line is passed on. The popup path reaches the other lines through the
		// shared parent.
		if ( isPopup )
			this.ReformatPopupTextMesh(textMesh);
		else
			ReformatTextMesh( textMesh, originalAnchor, addedImages );
	}

	private GameObject AddImageToTextMesh( string imageName, TextMesh textMesh, int lineNumber = 0 )
	{
		Vector3 pos = textMesh.transform.position;
		// Centred half an image width beyond the text's current right edge.
		pos.x = textMesh.renderer.bounds.max.x + DEFAULT_IMAGE_WIDTH / 2.0f;

		// InlineImages passes no line number, so the image keeps the line's transform y.
		if ( lineNumber > 0 )
			pos.y = textMesh.renderer.bounds.center.y + textMesh.renderer.bounds.extents.y * 2.0f * lineNumber;

		GameObject image = this.CreateImage( pos, mInlineImageDictionary[imageName]);
		
		// The "INLINED_IMAGE" marker is what RemovePreviousInlinedImages searches for.
		image.name 		 = "INLINED_IMAGE" + (mInlinedImageCount++).ToString() + "_" + imageName;
		// Parenting keeps the image with its line and makes it a child that the reposition and
		// remove steps iterate.
		image.transform.parent = textMesh.transform;

		return image;
	}

	private void AddPaddingToTextMesh( float width, TextMesh textMesh )
	{
		string temp = textMesh.text;
		// Target right edge: the current edge plus the requested width.
		float oldExtentsMaxX = textMesh.renderer.bounds.max.x + width;
		
		string post = string.Empty;
		
		// Adds one space at a time and re-appends the placeholder, re-measuring each time, until
		// the edge reaches the target. The result is the old text, some spaces, then one
		// placeholder.
		while (textMesh.renderer.bounds.max.x < oldExtentsMaxX)
		{
			temp += " ";
			post =  temp + IGNORABLE_SYMBOL;
			textMesh.text = post;
		}
		textMesh.text = post;
	}
	
	private bool ContainsInlineImage( string[] str  )
	{
		if (str == null) return false;
		
		foreach (string currentStr in str)
		{
			if ( mInlineImageDictionary.ContainsKey(currentStr) )
				return true;
		}
		
		return false;		
	}
	
	private float GetRendererWidth(Renderer renderer)
	{
		float width = 0;
		
		if (renderer != null)
			width = renderer.bounds.max.x - renderer.bounds.min.x;
		
		return width;
	}
	
	private void ReformatTextMesh( TextMesh textMesh, TextAnchor originalAnchor, List<GameObject> addedImages )
	{
		// Bounds are measured before and after the anchor is restored. Images do not follow the
		// anchor change, so only images parented to this last line are moved by the same
		// difference.
		Vector3 prevPos = textMesh.renderer.bounds.min;
		textMesh.anchor = originalAnchor;
		
		Vector3 postSetDifference = textMesh.renderer.bounds.min - prevPos;

		foreach (GameObject currImage in addedImages)
			if ( currImage.transform.parent == textMesh.transform )
				currImage.transform.position += postSetDifference;
		
		// Resized before stripping, so the measured text width still includes the placeholders.
		ResizeBackdrop(textMesh);
		
		StripIgnorableSymbols(textMesh);
	}
	
	private void ResizeBackdrop(TextMesh textMesh)
	{
		Transform tipContent = textMesh.transform.parent;
		
		if (tipContent == null)
		{
			Debug.LogError("Error in (ImageInliner.cs): There is no back back drop accompanying this text mesh! Ignoring call to ResizeBackdrop()");
			return;
		}
		
		Transform backdrop = tipContent.FindChild("Backdrop");
		if (backdrop == null)
		{
			Debug.LogError("Error in (ImageInliner.cs): There is no back back drop accompanying this text mesh! Ignoring call to ResizeBackdrop()");
			return;
		}
		
		Renderer backdropRenderer = backdrop.gameObject.renderer;
		if (backdropRenderer == null)
		{
			Debug.LogError("Error in (ImageInliner.cs): The back drop that accompanies this text mesh has a null renderer! The backdrop will not be resized to fit the text!");
			return;
		}
		
		float currentSizeX = GetRendererWidth(backdropRenderer);
		float desiredSizeX = GetRendererWidth(textMesh.renderer) + DEFAULT_BACKDROP_PADDING;

		// Only ever widened. A backdrop 8 wide behind text 9 wide needs 10, so its x scale is
		// multiplied by 1.25.
		if (currentSizeX < desiredSizeX)
		{
			Vector3 currentScale = backdrop.localScale;
			currentScale.x = (desiredSizeX/currentSizeX) * currentScale.x;
			
			backdrop.localScale = currentScale;
		}
	}
	
	/*
	 * Resizes the title of the popup to its bounds, then resizes the content lines
	 * so that they all share the smallest character size and repositions their
	 * inlined images accordingly
	 */
	private void ReformatPopupTextMesh( TextMesh textMesh )
	{
		FontBoundingBox contentBounds = null;

		List<TextMeshPreviousState> contentStrings = new List<TextMeshPreviousState>();

		float smallestCharacterSize = float.MaxValue;

		// Find bounds for the content body and add each of its lines' previous state to the contentStrings
		// container so we can compare the whole block on two passes
		foreach ( Transform child in textMesh.transform.parent )
		{
			// Every Message line is snapshotted before any resize. If several carry a
			// FontBoundingBox, the last one found supplies the content bounds. Lines from
			// CreateNewLine have none.
			if ( child.gameObject.name == "Message" )
			{
				FontBoundingBox temp = child.gameObject.GetComponent<FontBoundingBox>();

				if ( temp != null )
					contentBounds = temp;

				// Add its pre build state to the content strings
				TextMesh mesh = child.GetComponent<TextMesh>();

				if ( mesh != null && mesh.renderer != null )
					contentStrings.Add( new TextMeshPreviousState(mesh) );
			}

			// The title is fitted to its own bounds, independently of the content lines.
			if ( child.gameObject.name == "Title" )
				FontBoundingBox.ResizeFontForTextMesh( child.GetComponent<TextMesh>(), child.GetComponent<FontBoundingBox>() );
		}

		// Pass 0 fits each line alone and records the smallest resulting size. Pass 1 gives every
		// line that size, so the block shares one character size, and then moves its images.
		for (int pass = 0; pass < 2; ++pass)
		{
			foreach ( TextMeshPreviousState state in contentStrings )
			{
				switch (pass)
				{
					case 0:
						if (contentBounds != null)
							FontBoundingBox.ResizeFontForTextMesh( state.stateOwner, contentBounds );

						// Whichever is the smallest font
						if ( smallestCharacterSize > state.stateOwner.characterSize )
							smallestCharacterSize = state.stateOwner.characterSize;
						break;

					case 1:

						state.stateOwner.characterSize = smallestCharacterSize;
						
						// More or less anchors the lines to the center of the content
						this.RepositionInlinedImagesForTextMesh( state );

						break;
				}
			}
		}
	}

	/// <summary>
	/// Every child transform is handled, not only images.
	/// </summary>
	private void RepositionInlinedImagesForTextMesh( TextMeshPreviousState previousState )
	{
		TextMesh textMesh = previousState.stateOwner;

		float IMAGE_PADDING    = this.DEFAULT_IMAGE_PADDING / 3.0f;

		int count = 1;
		int currentOccurenceOfPadding = 0;
		if ( textMesh != null )
		{
			float affectedTransformBoundsNewWidth = textMesh.renderer.bounds.extents.x * 2;
			// Ratio of new width to old width, e.g. 8 / 10 = 0.8. It is also applied to each
			// child's scale.
			float dilationFactor = affectedTransformBoundsNewWidth/(previousState.bounds.extents.x * 2);

			foreach (Transform t in textMesh.transform)
			{
				Vector3 newPosition = t.transform.position;
				// Maps x from the old span onto the new width. With an old minimum of 0 and old
				// width of 10, a child at 5 goes to 4 when the new width is 8.
				float normalizedX = previousState.bounds.min.x + (newPosition.x - previousState.bounds.min.x)/(previousState.bounds.extents.x * 2) * affectedTransformBoundsNewWidth;
				// Adds an offset that grows with the child's position: 0.3·count + 0.1·(count−1) −
				// 0.5. That is −0.2 for the first child and +0.2 for the second.
				newPosition.x = this.DEFAULT_IMAGE_PADDING*(count) + currentOccurenceOfPadding*IMAGE_PADDING + normalizedX - 0.5f;
				t.transform.position = newPosition;
				t.transform.localScale *= dilationFactor;
				
				++count;
				++currentOccurenceOfPadding;
			}
			
			// Stripped only after the measurements above, which were taken with the placeholders
			// present.
			StripIgnorableSymbols(textMesh);
		}
	}
	
	private void StripIgnorableSymbols(TextMesh textMesh)
	{
		// Splits on the placeholder and rejoins, e.g. "ab   *cd" becomes "ab   cd".
		string[] split = textMesh.text.Split( new string[] {  IGNORABLE_SYMBOL }, StringSplitOptions.RemoveEmptyEntries );
		
		textMesh.text = string.Empty;

		foreach ( string str in split )
			textMesh.text += str;
	}
		
	private void RemovePreviousInlinedImages(TextMesh textMesh)
	{
		// Unity includes the object's own transform here and skips inactive children by default,
		// hence the self check below.
		Transform[] components = textMesh.GetComponentsInChildren<Transform>();
		
		if (components == null)	return;
		
		for (int i = 0; i < components.Length; ++i)
		{
			// Matches the marker at any depth beneath the mesh.
			if ( components[i] != null && components[i] != textMesh.transform && components[i].name.Contains( "INLINED_IMAGE" ) )
			{
				GameObject go = components[i].gameObject;
				MonoBehaviour.Destroy( go ); 
			}
		}
	}
	
	/*
		Create another TextMesh, parent it to the same parent as `textMesh` and offset it so that it hovers just
		below the first.
	*/
	private TextMesh CreateNewLine( TextMesh textMesh )
	{
		// The new line copies scale, material, layer, anchor and font. Null is returned only when
		// the given mesh is null.
		if (textMesh != null)
		{
			// new string
			GameObject newMesh = new GameObject();
			
			if (newMesh != null)
			{
				newMesh.transform.parent = textMesh.gameObject.transform.parent;//parent of the new string should be the gamobject that represents the back drop / tip content
				// The name "Message" lets ReformatPopupTextMesh treat this line as content.
				newMesh.name = "Message";
				
				TextMesh newTextMesh = newMesh.AddComponent<TextMesh>();
				newTextMesh.transform.localScale = textMesh.transform.localScale;
				newTextMesh.renderer.material = textMesh.renderer.material;
				newTextMesh.gameObject.layer = textMesh.gameObject.layer;
				newTextMesh.anchor = textMesh.anchor;
				newTextMesh.font = textMesh.font;
				
				Vector3 newPos = textMesh.transform.position;
				newPos.y = newPos.y - (textMesh.renderer.bounds.max.y - textMesh.renderer.bounds.min.y) - DEFAULT_IMAGE_PADDING;
				newTextMesh.transform.position = newPos;
				
				textMesh = newTextMesh;
			}
			else
				textMesh = null;
		}
		
		return textMesh;
	}
	
	/// <summary>
	/// Example: ["ab\ncd", "x"] becomes ["ab", "\n", "cd", "x"], and "\n\n" becomes two "\n"
	/// entries. Empty text between newlines is dropped.
	/// </summary>
	private void InlineNewLineCharacter(ref string[] stringToParse)
	{
		if (stringToParse == null) return;
		
		// Split each element which contains a '\n' character so that every '\n' gets its own entry
		List<string> newStrings = new List<string>();
		
		foreach (string element in stringToParse)
		{
			int accumulatedCharCount = 0;
			
			for ( int i = 0; i < element.Length; i++ )
			{
				if ( element[i] == '\n' )
				{
					int newSubStringLength = i - accumulatedCharCount;

					if(newSubStringLength > 0)
						newStrings.Add(element.Substring(accumulatedCharCount, newSubStringLength));
					
					accumulatedCharCount = i + 1;
					newStrings.Add("\n");
				}
			}
			
			if (accumulatedCharCount < element.Length)
			{
				newStrings.Add(element.Substring(accumulatedCharCount, element.Length - accumulatedCharCount));
			}
		}
		
		stringToParse = newStrings.ToArray();
	}
}
