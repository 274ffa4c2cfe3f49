using UnityEngine;
using System.Collections;
public class PostFXManager : MonoBehaviour
{
#region SHOCKWAVE_Variables

	public Shader shockwaveShader;
	private Material shockMaterial;

	private const float SampleOffsetX = 2.0f;
	private const float SampleOffsetY = 2.0f;
	private const float IntensityX = 12.0f;
	private const float IntensityY = 12.0f;
	private const float AmplitudeX = 0.01f;
	private const float AmplitudeY = 0.01f;
	
	//for shockwave waveform the smaller the scale the stronger the shockwave should appear
	private const float ShockScaleInner = 0.7f;
	private const float ShockScaleOuter = 1.4f;

	private const float ShockRingDistanceInitial = 0.1f;

	//adjust to adjust the duration of the shockwave
	private const float ShockTotalTime = 2.0f;

	private float shockTimerInner = 0.0f;
	private float shockTimerOuter = 1.0f;

	private bool shouldShock = false;

#endregion
#region RADIAL_BLUR_Variables


	public Shader blurShader;
	private Material blurMaterial;

	//for a blur that when mouse over the targeter
	private const float blurStrength = 5.0f;
	private const float blurWidth = 0.5f;
	
	private bool isOpenGL = false;
	private float iWidth = 0.0f;
	private float iHeight = 0.0f;

	private bool shouldBlur = false;

	//adjust to adjust the duration of the blur
	private const float BlurTotalTime = 2.0f;
#endregion
#region DISTORTION_Variables


	public Shader distortionShader;
	private Material distortionMaterial;

	public float _Frequency = 5f;
	public float _Amplitude = 0.025f;
	public float _SampleOffsetU = 2f;
	public float _SampleOffsetV = 2f;

	private const float DistortTotalTime = 2.0f;
	private bool shouldDistort = false;
#endregion
#region Generic

	float timer = 0.0f;
#endregion
	// Use this for initialization
	void Start ()
	{
		//prepare the shockwave
		if(shockMaterial == null)
		{
			shockMaterial = new Material(shockwaveShader);
			shockMaterial.hideFlags = HideFlags.HideAndDontSave;
		
			shockMaterial.SetFloat( "_sx", SampleOffsetX );
			shockMaterial.SetFloat( "_sy", SampleOffsetY );
			shockMaterial.SetFloat( "_ix", IntensityX );
			shockMaterial.SetFloat( "_iy", IntensityY );
			shockMaterial.SetFloat( "_ax", AmplitudeX );
			shockMaterial.SetFloat( "_ay", AmplitudeY );
		}
		shockTimerOuter = ShockRingDistanceInitial;

		//prepare the radial blur
		isOpenGL = SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL");
		iWidth = 1;
		iHeight = 1;

		if(blurMaterial == null)
		{
			blurMaterial = new Material(blurShader);
			blurMaterial.hideFlags = HideFlags.HideAndDontSave;

			blurMaterial.SetFloat("_iWidth", iWidth);
			blurMaterial.SetFloat("_iHeight", iHeight);
			blurMaterial.SetFloat("_BlurStrength", blurStrength);
			blurMaterial.SetFloat("_BlurWidth", blurWidth * iWidth);
		}

		if(distortionMaterial == null)
		{
			distortionMaterial = new Material(distortionShader);
			distortionMaterial.hideFlags = HideFlags.HideAndDontSave;

			distortionMaterial.SetFloat("_Frequency", _Frequency);
			distortionMaterial.SetFloat("_SampleOffsetU", _SampleOffsetU);
			distortionMaterial.SetFloat("_SampleOffsetV", _SampleOffsetV);
			distortionMaterial.SetFloat("_Amplitude", _Amplitude);
		}
		

	}

	private void FxBlitWithMaterial(Material mat, RenderTexture src, RenderTexture dest)
	{
		//save the active texture; to avoid side-effects
		RenderTexture trt = RenderTexture.active;

	        RenderTexture.active = dest;
	        mat.SetTexture("_MainTex", src);
	
	        GL.PushMatrix ();
	        GL.LoadOrtho ();
	
	        mat.SetPass(0);
	        GL.Clear(true, true, Color.black);
	        GL.Begin(GL.QUADS);
	        GL.TexCoord2 ( 0.0f, 0.0f ); GL.Vertex3(0.0f, 0.0f, 0.0f);
	        GL.TexCoord2 ( 0.0f, 1.0f ); GL.Vertex3(0.0f, 1.0f, 0.0f);
	        GL.TexCoord2 ( 1.0f, 1.0f ); GL.Vertex3(1.0f, 1.0f, 0.0f);
	        GL.TexCoord2 ( 1.0f, 0.0f ); GL.Vertex3(1.0f, 0.0f, 0.0f);
	        GL.End();
	
	        GL.PopMatrix();
		//restore the active texture
		RenderTexture.active = trt;
	}


	public bool RunPostFX(RenderTexture src, RenderTexture dest)
	{
		if ( shouldShock )
		{
			//update the shockwave's parameters

			timer += Time.deltaTime;
			shockMaterial.SetFloat( "_time", timer );

			shockTimerInner += Time.deltaTime;
			shockTimerOuter += Time.deltaTime;
        
	        float timerInnerSquared = shockTimerInner * ShockScaleInner;
	        float timerOuterSquared = shockTimerOuter * ShockScaleOuter;
	        shockMaterial.SetFloat( "_sri2", timerInnerSquared * timerInnerSquared );
	        shockMaterial.SetFloat( "_sro2", timerOuterSquared * timerOuterSquared );

			//FxBlitWithMaterial resets the Active Texture so we need to wrap it, otherwise we get
			// crippling side effects!
			FxBlitWithMaterial(shockMaterial, src, dest);
			
			return true;
		}
        
		if( shouldBlur )
		{
			FxBlitWithMaterial(blurMaterial, src, dest);
			
			return true;
		}

		if( shouldDistort )
		{
			timer += Time.deltaTime;
			distortionMaterial.SetFloat("_timeCounter", timer);

			FxBlitWithMaterial(distortionMaterial, src, dest);
			
			return true;
		}

		return false;
		
	}


#region SHOCKWAVE_Functions

    public void StartShockwave()
    {
#if UNITY_ANDROID
        Start();
#endif
        shockTimerInner = 0.0f;
        shockTimerOuter = ShockRingDistanceInitial;
        
        shouldShock = true;
        StartCoroutine(StopShock(ShockTotalTime));
    }

    IEnumerator StopShock( float waitForSeconds )
    {
		yield return new WaitForSeconds(waitForSeconds);
        shouldShock = false;
    }
#endregion
#region RADIAL_BLUR_Functions


	public void StartBlur(float blurTotalTime = BlurTotalTime)
	{
		shouldBlur = true;
		StartCoroutine(StopBlur(blurTotalTime));
	}

    IEnumerator StopBlur( float waitForSeconds )
    {
		yield return new WaitForSeconds(waitForSeconds);
        shouldBlur = false;
    }

#endregion

#region DISTORTION_Functions


	public void StartDistortion(float distortTotalTime = DistortTotalTime)
	{
		shouldDistort = true;
		StartCoroutine(StopDistortion(distortTotalTime));
	}

    IEnumerator StopDistortion( float waitForSeconds )
    {
		yield return new WaitForSeconds(waitForSeconds);
        shouldDistort = false;
    }
#endregion
}
