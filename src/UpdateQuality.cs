/*
 * Disables anti-aliasing on single-core processors at startup and logs the resulting setting.
 */
using UnityEngine;

public class UpdateQuality : MonoBehaviour {
	public void Start()
	{

		if (QualitySettings.antiAliasing != 0 && SystemInfo.processorCount == 1)
		{
			QualitySettings.antiAliasing = 0;
		}

		Debug.Log("MSAA Quality: " + QualitySettings.antiAliasing);
	}
}
