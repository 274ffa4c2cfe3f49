/*
 * Renders the attached camera's view in layers each frame through a hidden copy of that camera,
 * then draws an outlined composite into the camera's output. OnPreCull loads the shaders and
 * materials, reacquires temporary render textures at three quarters of screen size, and drives the
 * hidden camera through a fixed sequence of replacement-shader passes into a color target and a
 * depth-normals target. OnRenderImage blits the edge texture through an edge-detection material
 * that reads the depth-normals target, then draws the color and edge results as one full-screen
 * quad. OnDisable destroys the hidden camera and releases the textures.
 */
using UnityEngine;

/// <summary>
/// A Camera is required because OnPreCull and OnRenderImage are camera callbacks and OnPreCull
/// copies this object's camera.
/// </summary>
[RequireComponent (typeof(Camera))]
[AddComponentMenu ("CNR/Renderer")]

public class CNR_Renderer : MonoBehaviour {
	/// <summary>
	/// Sent to the edge material as the second and fourth components of _Sensitivity, while the
	/// depth sensitivity below is the first.
	/// </summary>
	public int EdgeNormalSensitivity = 3;
	public int EdgeDepthSensitivity = 5;
	public float EdgeSampleDistance = 1.0f; 
	public Color EdgeLineColor = new Color(1.0f,1.0f,1.0f,0.55f);
	/// <summary>
	/// Published as the global _BlendAlpha just before the blended edge pass, so it reaches every
	/// shader that reads that name.
	/// </summary>
	public float EdgeLayerAlpha = 0.8f;
	
	private Camera offscreenCam;
	private GameObject offscreenCamObj;
	private Shader zOnlyEdgeShader;
	private Shader zOnlyRenderShader;
	private Shader renderLayerShader;
	private Shader overlayLayerTransparentShader;
	private Shader overlayLayerTransparentHUDShader;
	private Shader overlayLayerTransparentHUDSuperShader;
	private Shader edgeLayerBlendShader;
	private Shader edgeLayerGBufferShader;
	private Shader overlayLayerShader;
	private Shader renderLayerSelfIllumTransShader;
	private Shader renderLayerTransShader;
	private Shader edgeDetectBlendShader;
	private Material edgeDetectBlendMat;
	private Shader compositeBlendShader;
	private Material compositeMat;
	private RenderTexture edgeLayerRT;
	private RenderTexture edgeGBufferRT;
	private RenderTexture edgePostRT;
	private RenderTexture renderLayerRT;
	private RenderTexture overlayLayerRT;
	/// <summary>
	/// Guards the one-time shader warm-up; OnDisable does not reset it, so the warm-up prefab is
	/// spawned once per component.
	/// </summary>
	private bool created;
		
	/// <summary>
	/// The camera is disabled so it renders only when RenderWithShader is called. HideAndDontSave
	/// keeps it out of the hierarchy and out of saved scenes.
	/// </summary>
	private Camera GetOffscreenCam ()
	{
		if (!offscreenCamObj) {
			offscreenCamObj = new GameObject ("CNR_OffCam", typeof(Camera));
			offscreenCamObj.hideFlags = HideFlags.HideAndDontSave;
			offscreenCam = offscreenCamObj.camera;
			offscreenCam.enabled = false;
		}
		return offscreenCam;
	}
	
	/// <summary>
	/// Each shader or material is fetched only while its field is empty, so calling this every
	/// frame costs little after the first time.
	/// </summary>
	private void CreateMaterials ()	
	{
		if (!created) {
			created = true;
			GameObject warmup =
                Resources.Load("RENDER_TESTS/ShaderWarmUp",
                               typeof(GameObject)) as GameObject;
			Instantiate (warmup, Vector3.zero, Quaternion.identity);
		}		
		if (!renderLayerShader) {
			renderLayerShader = Shader.Find("CNR/RenderLayer");
		}
		if (!overlayLayerTransparentShader) {
			overlayLayerTransparentShader = Shader.Find("CNR/OverlayLayerTransparent");
		}		
		if (!overlayLayerTransparentHUDShader) {
			overlayLayerTransparentHUDShader = Shader.Find("CNR/OverlayLayerTransparent_HUD");
		}
		if (!overlayLayerTransparentHUDSuperShader) {		
			overlayLayerTransparentHUDSuperShader = Shader.Find("CNR/OverlayLayerTransparentSuper_HUD");
		}
		if (!renderLayerSelfIllumTransShader) {
			renderLayerSelfIllumTransShader = Shader.Find("CNR/RenderLayerSelfIllumTrans");
		}
		if (!renderLayerTransShader) {
			renderLayerTransShader = Shader.Find("CNR/RenderLayerTrans");
		}
		if (!overlayLayerShader) {
			overlayLayerShader = Shader.Find("CNR/OverlayLayer");
		}
		if (!edgeLayerBlendShader) {
			edgeLayerBlendShader = Shader.Find("CNR/EdgeLayerBlend");
		}
		if (!edgeLayerGBufferShader) {
			edgeLayerGBufferShader = Shader.Find("CNR/EdgeLayerGenerateDepthNormals");
		}
		if (!zOnlyEdgeShader) {
			zOnlyEdgeShader = Shader.Find("CNR/ZOnlyEdge");
		}
		if (!zOnlyRenderShader) {
			zOnlyRenderShader = Shader.Find("CNR/ZOnlyRender");
		}
		if (!edgeDetectBlendShader) {
			edgeDetectBlendShader = Shader.Find("CNR/EdgeDetectBlend");
		}
		if (!edgeDetectBlendMat) {
			edgeDetectBlendMat = new Material (edgeDetectBlendShader);
		}
		if (!compositeBlendShader) {
			compositeBlendShader = Shader.Find("CNR/CompositeBlend");
		}
		if (!compositeMat) {
			compositeMat = new Material (compositeBlendShader);
		}
	}
		
	private void CreateRenderTextures ()
	{
		var format = RenderTextureFormat.ARGB32;
		// The cast truncates: a 1366x768 screen gives 1024x576 (1024.5 rounds down).
		var rtWidth = (int)(Screen.width * 0.75f);
		var rtHeight = (int)(Screen.height * 0.75f);
		renderLayerRT = RenderTexture.GetTemporary (rtWidth, rtHeight, 32, format);
		edgeLayerRT = RenderTexture.GetTemporary (rtWidth, rtHeight, 32, format);
		edgeGBufferRT = RenderTexture.GetTemporary (rtWidth, rtHeight, 32, format);
		// Has no depth buffer because it is only a blit target, unlike the three textures the
		// hidden camera renders into.
		edgePostRT = RenderTexture.GetTemporary (rtWidth, rtHeight, 0, format);
	}
	
	private void FreeRenderTextures ()
	{
		if (renderLayerRT) {
			RenderTexture.ReleaseTemporary (renderLayerRT);
			renderLayerRT = null;
		}
		if (edgeLayerRT) {
			RenderTexture.ReleaseTemporary (edgeLayerRT);
			edgeLayerRT = null;
		}
		if (edgePostRT) {
			RenderTexture.ReleaseTemporary (edgePostRT);
			edgePostRT = null;
		}		
		if (overlayLayerRT) {
			RenderTexture.ReleaseTemporary (overlayLayerRT);
			overlayLayerRT = null;
		}
		if (edgeGBufferRT) {
			RenderTexture.ReleaseTemporary (edgeGBufferRT);
			edgeGBufferRT = null;
		}
	}
		
	void OnPreCull ()
	{
		CreateMaterials ();
		// Textures are released and reacquired every frame so their size follows the current
		// screen size.
		FreeRenderTextures ();
		CreateRenderTextures ();
		
		var cam = GetOffscreenCam ();
		// Takes position, projection and culling settings from the main camera, then overrides the
		// background to transparent black.
		cam.CopyFrom (camera);
		cam.backgroundColor = new Color (0.0f, 0.0f, 0.0f, 0.0f);
		// Only the first pass clears. Later passes use Nothing, so each draws over the earlier
		// ones in the same target, and reordering them changes what ends up on top.
		cam.clearFlags = CameraClearFlags.Color;
		cam.targetTexture = renderLayerRT;
		cam.RenderWithShader (renderLayerShader, "RenderLayer");
		cam.clearFlags = CameraClearFlags.Nothing;
		cam.RenderWithShader (renderLayerTransShader, "RenderLayerTrans");
		cam.RenderWithShader (renderLayerSelfIllumTransShader, "RenderLayerSelfIllumTrans");
		// Objects tagged EdgeLayer are drawn twice: first with zOnlyEdgeShader, then with the
		// blend shader using _BlendAlpha.
		cam.RenderWithShader (zOnlyEdgeShader, "EdgeLayer");
		Shader.SetGlobalFloat("_BlendAlpha",EdgeLayerAlpha);
		cam.RenderWithShader (edgeLayerBlendShader, "EdgeLayer");
		cam.RenderWithShader (overlayLayerTransparentShader, "OverlayLayerTransparent");
		cam.RenderWithShader (overlayLayerShader, "OverlayLayer");
		cam.RenderWithShader (overlayLayerTransparentHUDShader, "OverlayLayerTransparent_HUD");
		cam.RenderWithShader (overlayLayerTransparentHUDSuperShader, "OverlayLayerTransparentSuper_HUD");
		// Second target: it is cleared, then the RenderLayer and EdgeLayer objects are drawn into
		// it with the depth-normals shader. The edge material later reads it as _GBufferTex.
		cam.clearFlags = CameraClearFlags.Color;
		cam.targetTexture = edgeGBufferRT;
		cam.RenderWithShader (edgeLayerGBufferShader, "RenderLayer");
		cam.clearFlags = CameraClearFlags.Nothing;
		cam.RenderWithShader (edgeLayerGBufferShader, "EdgeLayer");
	}
	
	// Called by the camera to apply the image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		var sensitivity = new Vector2 (EdgeDepthSensitivity, EdgeNormalSensitivity);
		edgeDetectBlendMat.SetTexture ("_GBufferTex", edgeGBufferRT);
		// With the defaults this sends (5, 3, 1, 3).
		edgeDetectBlendMat.SetVector ("_Sensitivity", new Vector4 (sensitivity.x, sensitivity.y, 1.0f, sensitivity.y));
		edgeDetectBlendMat.SetFloat ("_SampleDistance", EdgeSampleDistance);
		edgeDetectBlendMat.SetColor ("_EdgeLineColor", EdgeLineColor);
		Graphics.Blit (edgeLayerRT, edgePostRT, edgeDetectBlendMat);
		
		// The composite is drawn straight into destination, and source is not read.
		RenderTexture.active = destination;
		compositeMat.SetTexture ("_MainTex", renderLayerRT);
		compositeMat.SetTexture ("_EdgeTex", edgePostRT);
		GL.PushMatrix ();
		// LoadOrtho maps 0..1 onto the target, so the unit quad in DrawFullScreenQuad covers it
		// exactly; PushMatrix and PopMatrix restore the previous matrices.
		GL.LoadOrtho ();
		compositeMat.SetPass (0);
		GL.Clear (true, true, Color.black);
		DrawFullScreenQuad ();
		GL.PopMatrix ();
	}
	
	/// <summary>
	/// Each texture coordinate equals its vertex position, so the textures map one-to-one onto the
	/// target.
	/// </summary>
	void DrawFullScreenQuad ()
	{
		GL.Begin (GL.QUADS);
		GL.TexCoord2 (0.0f, 0.0f);
		GL.Vertex3 (0.0f, 0.0f, 0.0f);
		GL.TexCoord2 (0.0f, 1.0f);
		GL.Vertex3 (0.0f, 1.0f, 0.0f);
		GL.TexCoord2 (1.0f, 1.0f);
		GL.Vertex3 (1.0f, 1.0f, 0.0f);
		GL.TexCoord2 (1.0f, 0.0f);
		GL.Vertex3 (1.0f, 0.0f, 0.0f);
		GL.End ();
	}
	
	void OnDisable ()
	{
		// DestroyImmediate removes the hidden camera at once, and GetOffscreenCam recreates it on
		// the next frame after re-enabling.
		if (offscreenCamObj) {
			DestroyImmediate (offscreenCamObj);
			offscreenCamObj = null;
		}
		FreeRenderTextures ();
		renderLayerRT = null;
		edgeLayerRT = null;
		edgePostRT = null;
		renderLayerRT = null;
		// Clearing the cached shaders makes CreateMaterials look them up again when the component
		// is next used.
		compositeBlendShader = null;
		compositeMat = null;
		renderLayerShader = null;
		overlayLayerTransparentShader = null;
		overlayLayerTransparentHUDShader = null;
		overlayLayerTransparentHUDSuperShader = null;
		renderLayerSelfIllumTransShader = null;
		renderLayerSelfIllumTransShader = null;
		renderLayerTransShader = null;
		overlayLayerShader = null;
		edgeLayerBlendShader = null;
		edgeLayerGBufferShader = null;
		zOnlyEdgeShader = null;
		zOnlyRenderShader = null;
		edgeDetectBlendShader = null;
		compositeBlendShader = null;
	}
}
