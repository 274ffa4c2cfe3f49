/*
 * Feeds a radial blur shader on this object's material, in edit mode too. On OpenGL the width and
 * height come from the main texture in pixels; otherwise both are 1.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RadialBlur : MonoBehaviour {

	public float blurStrength = 0.5f;
	public float blurWidth = 0.5f;
	
	private Material rbMaterial;
	private bool isOpenGL = false;
	private float iWidth = 0.0f;
	private float iHeight = 0.0f;
	// Use this for initialization
	void Start () {
		isOpenGL = SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL");

		if (isOpenGL)
		{
			iWidth = this.gameObject.renderer.material.mainTexture.width;
			iHeight = this.gameObject.renderer.material.mainTexture.height;
		}
		else
		{
			iWidth = 1;
			iHeight = 1;
		}
		rbMaterial = this.gameObject.renderer.material;
		rbMaterial.SetFloat("_iWidth", iWidth);
		rbMaterial.SetFloat("_iHeight", iHeight);
		rbMaterial.SetFloat("_BlurStrength", blurStrength);
		rbMaterial.SetFloat("_BlurWidth", blurWidth * iWidth);
	}
	
	// Update is called once per frame
	void Update () {
		// Re-sent every frame so inspector changes take effect live; iWidth keeps the value
		// measured in Start.
		rbMaterial.SetFloat("_BlurStrength", blurStrength);
		rbMaterial.SetFloat("_BlurWidth", blurWidth * iWidth);
	}
}
