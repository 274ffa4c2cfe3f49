using UnityEngine;
using System.IO;
using System.Globalization;

/*! \class CreateAtlas
	\brief Custom class to processes multiple textures into one texture atlas
	
	Used to help generate the AtlasSheet classes via a template
*/
public class CreateAtlas : MonoBehaviour {
	public string m_atlasName 				= "NewSheet";		/// Name to use for generated sprite atlas
	public int m_padding					= 0;				/// count padding around each texture in the source
	
	/// <summary>
	/// Appended straight to Application.dataPath, so it needs leading and trailing slashes.
	/// </summary>
	public string m_relativePath			= "/AtlasSheets/";	/// Path in the data path where you wish to write out the new png/class
	public int m_atlasSize 					= 2048;				/// Max size of atlas
	public int m_numTextures				= 1;				/// the size of the m_atlasTextures array
	public Texture2D[] m_atlasTextures;							/// array of textures to batch into one
	
	public bool m_writeOutMonoClass			= true;				/// write out the Mono class that would be used to backoutalign the atlas
	public Rect[] m_rects 					= new Rect[0];		/// result of packing the source textures
	
	public bool m_loadFromResourcePath		= true;				/// Decide to load from Asset folder or the appened textures
	public string m_resourcePath			= "AtlasTextures/";	/// resource path, relative to Asset folder, used when loading all the source textures 
	
	// Use this for initialization
	void Start() {
		// Order matters: ParseOutRect writes the rects that CreatePNG packs from the textures that
		// LoadTextures provides.
		CreatePath();
		LoadTextures();
		CreatePNG();
		ParseOutRect();
	}
	
	/// Create the output and resource directories in the data path if they don't exist yet.
	private void CreatePath() {
		if ( !Directory.Exists( Application.dataPath + m_relativePath ) ) {
			Directory.CreateDirectory( Application.dataPath + m_relativePath );
		}
		
		if ( !Directory.Exists( Application.dataPath + m_resourcePath ) ) {
			Directory.CreateDirectory( Application.dataPath + m_resourcePath );
		}
	}
	
	/// load up the textures that have been added, if we are using the m_loadFromResourcePath
	private void LoadTextures() {
		if ( m_loadFromResourcePath ) {
			m_atlasTextures = new Texture2D[m_numTextures];
			for ( int i = 0; i < m_numTextures; i++ ) {
				// Source textures must be named 0 to m_numTextures − 1; each texture's index
				// becomes its frame index.
				m_atlasTextures[i] = (Texture2D)Resources.Load( m_resourcePath + i.ToString(), typeof(Texture2D) );
			}
		}
	}
	
	/// Create a texture atlas of all textures in the atlasTextures array.
	/// If you want you can turn off in Unity the assets that make up the atlas, as the atlased texture
	/// will have copies of all of the pixels that were there previously.
	private void CreatePNG() {
		// Create a texture atlas to pack other textures into and pack a bunch of
		// textures into it. Note that no Texture2D.whiteTexture is being added here.
		Texture2D atlas = new Texture2D (1, 1, TextureFormat.ARGB32, false);
		// Returns one UV rect (0..1) per source texture, in input order. Rects are m_padding
		// pixels apart, and the atlas is no larger than m_atlasSize.
		m_rects = atlas.PackTextures (m_atlasTextures, m_padding, m_atlasSize);
		// Convert the atlas to a PNG
		byte[] atlasBytes = atlas.EncodeToPNG();
		// Apparently you have to do this to avoid a memory leak (!)
		Destroy(atlas);
		// Write the PNG out to a file
		File.WriteAllBytes( Application.dataPath + m_relativePath + m_atlasName + ".png", atlasBytes );
		Debug.LogWarning( m_atlasName + " written to path: " + m_relativePath );
	}
	
	/// Parse out the data needed for the spritesheet and write it to a file so that it can be loaded
	/// into code and reused in the future.
	private void ParseOutRect() {
		string s = string.Empty;
		for ( int i = 0; i < m_rects.Length; i++ ) {
			// One line per rect: x y width height.
			s += m_rects[i].x.ToString(CultureInfo.InvariantCulture) + " " + m_rects[i].y.ToString(CultureInfo.InvariantCulture) + " " + m_rects[i].width.ToString(CultureInfo.InvariantCulture) + " " + m_rects[i].height.ToString(CultureInfo.InvariantCulture) + System.Environment.NewLine;
		}
		File.WriteAllText( Application.dataPath + m_relativePath + m_atlasName + ".txt", s );
		
		// write out the mono class
		if ( m_writeOutMonoClass ) {
			// The class is named m_atlasName and written to m_atlasName.cs, so the name must be a
			// valid C# identifier.
			s = "using UnityEngine;" + System.Environment.NewLine + "using System.Collections;" + System.Environment.NewLine 
				+ "public class " + m_atlasName + " : AtlasSheet {" + System.Environment.NewLine + "\tpublic Rect[] m_rects = new Rect[" + m_rects.Length + "] {";
			string x = "0.0f",y = "0.0f",w = "0.0f",h = "0.0f";
			int perLine = 0;
			for ( int i = 0; i < m_rects.Length; i++ ) {
				// perLine cycles 0, 1, 2, so a new line starts every three rects.
				if ( perLine == 0 ) {
					s += System.Environment.NewLine;
				}
				// Whole values print without a decimal point, so 0 becomes 0.0f; fractions such as
				// 0.125 become 0.125f.
				if ( m_rects[i].x % 1.0f == 0 ) {
					x = m_rects[i].x.ToString(CultureInfo.InvariantCulture) + ".0f";
				} else {
					x = m_rects[i].x.ToString(CultureInfo.InvariantCulture) + "f";
				}
				if ( m_rects[i].y % 1.0f == 0 ) {
					y = m_rects[i].y.ToString(CultureInfo.InvariantCulture) + ".0f";
				} else {
					y = m_rects[i].y.ToString(CultureInfo.InvariantCulture) + "f";
				}
				if ( m_rects[i].width % 1.0f == 0 ) {
					w = m_rects[i].width.ToString(CultureInfo.InvariantCulture) + ".0f";
				} else {
					w = m_rects[i].width.ToString(CultureInfo.InvariantCulture) + "f";
				}
				if ( m_rects[i].height % 1.0f == 0 ) {
					h = m_rects[i].height.ToString(CultureInfo.InvariantCulture) + ".0f";
				} else {
					h = m_rects[i].height.ToString(CultureInfo.InvariantCulture) + "f";
				}
				s += "\t\tnew Rect(" + x + ", " + y + ", " + w + ", " + h + ")";
				// No comma after the last element.
				if ( i < m_rects.Length - 1 ) {
					s += ", ";
				}
				perLine = (perLine + 1) % 3;
			}
			
			s += "\t};" + System.Environment.NewLine + System.Environment.NewLine;
			s += "\tpublic override int GetAnimLength() {" + System.Environment.NewLine + "\t\treturn m_rects.Length;" + System.Environment.NewLine + "\t}" + System.Environment.NewLine;
			s += "\n\tpublic override Rect GetRect(int index) {" + System.Environment.NewLine + "\t\treturn m_rects[index];" + System.Environment.NewLine + "\t}";
			s += System.Environment.NewLine + "}";
			
			File.WriteAllText( Application.dataPath + m_relativePath + m_atlasName + ".cs", s );
		}
	}
}
