/*
 * Holds shared Vectrosity line settings and builds lines from them. Start registers an end cap
 * under endCapName when caps are enabled. MakeLine creates 2D or 3D lines with the style's
 * material, width, joins, texture settings and cap. Update scrolls textureOffset, which
 * CopPathRenderer and PulsingLine read to animate their textures.
 */
using UnityEngine;
using Vectrosity;

public class LineStyle : MonoBehaviour
{
    private const int MAX_TEXTURE_OFFSET = 1;

    public Material lineMaterial;
    public bool continuousTex;
    public float textureSpeed;
    public float textureOffset;
	
	public bool useEndCaps;
	public string endCapName;
	public Texture2D frontEndCap;
	public Texture2D backEndCap;

    public float lineWidth = 1.0f;
    public Joins joinsType = Joins.Weld;
    public float textureScale = 1.0f;
    public EndCap endCapMode = EndCap.None;

	void Start()
	{
        if (useEndCaps && endCapName != null)
        {
            // Both passes front and back textures; any other mode except None passes only
            // frontEndCap.
            if (endCapMode == EndCap.Both)
            {
                VectorLine.SetEndCap(endCapName, endCapMode, lineMaterial, frontEndCap, backEndCap);
            }
            else if (endCapMode != EndCap.None)
            {
                VectorLine.SetEndCap(endCapName, endCapMode, lineMaterial, frontEndCap);
            }
        }
	}

    public VectorLine MakeLine(string name, Vector2[] points)
    {
        return MakeLine(name, points, LineType.Continuous);
    }

    public VectorLine MakeLine(string name, Vector2[] points, LineType lineType)
    {
        if (lineType == LineType.Discrete)
        {
            // This writes the field, so every later line from this style also gets Joins.None,
            // continuous ones included.
            joinsType = Joins.None;
        }
        VectorLine newLine = new VectorLine(name, points, lineMaterial, lineWidth, lineType, joinsType);
        newLine.continuousTexture = continuousTex;
        newLine.SetTextureScale(textureScale, textureOffset);
        if (useEndCaps)
        {
            newLine.endCap = endCapName;
        }

        return newLine;
    }

    public VectorLine MakeLine(string name, Vector3[] points)
    {
        return MakeLine(name, points, LineType.Continuous);
    }
    
    public VectorLine MakeLine(string name, Vector3[] points, LineType lineType)
    {
        if (lineType == LineType.Discrete)
        {
            joinsType = Joins.None;
        }
        VectorLine newLine = new VectorLine(name, points, lineMaterial, lineWidth, lineType, joinsType);
        newLine.continuousTexture = continuousTex;
        newLine.SetTextureScale(textureScale, textureOffset);
        if (useEndCaps)
        {
            newLine.endCap = endCapName;
        }

        return newLine;
    }

    // Update is called once per frame
    void Update()
    {
        if (textureSpeed != 0.0f)
        {
            // Scaled by 60, so textureSpeed is the offset added per frame at 60 frames per second:
            // 0.01 with a 1/60 s step adds 0.01.
            float texOffset = textureSpeed * CNR_GameManager.PausedDeltaTime * 60.0f;
            // Float % keeps the sign of the left operand, so the offset wraps below 1 for positive
            // speeds and turns negative for negative ones.
            textureOffset = (textureOffset + texOffset) % MAX_TEXTURE_OFFSET;
        }
    }
}
