/*
 * Drives a distortion material on this object's renderer, sending the wave settings once at Start
 * and an accumulating time value every frame, in edit mode as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Distortion : MonoBehaviour {
	
	public float _Frequency = 5f;
	public float _Amplitude = 0.025f;
	public float _SampleOffsetU = 2f;
	public float _SampleOffsetV = 2f;
	public bool ShowUVs = false;
	
	private Material rbMaterial;
	private float timeCounter = 0;
	
	// Use this for initialization
	void Start () {
		// Forced off here, so _ShowUVs is always sent as 0 whatever the inspector holds.
		ShowUVs = false;
		rbMaterial = this.gameObject.renderer.material;
		rbMaterial.SetFloat("_Frequency", _Frequency);
		rbMaterial.SetFloat("_SampleOffsetU", _SampleOffsetU);
		rbMaterial.SetFloat("_SampleOffsetV", _SampleOffsetV);
		rbMaterial.SetFloat("_Amplitude", _Amplitude);
        rbMaterial.SetFloat("_ShowUVs", ShowUVs ? 1.0f : 0.0f);
	}
	// Update is called once per frame
	void Update () {
		timeCounter += Time.deltaTime;
		rbMaterial.SetFloat("_timeCounter", timeCounter);
	}
}
