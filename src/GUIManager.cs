using UnityEngine;
using SimpleJSON;

public class GUIManager : MonoBehaviour
{

	/// <summary>
	/// Allocated different assets for different platforms
	/// </summary>
	public enum BuildPlatform
	{
		IPAD_1024x768,
		IPHONE4_960x640,
		I_PHONE5_1600x900,
		ALL,
		ANDROID,
		WIIU
	};
	
	// ================================================ VARS =================================

	protected BuildPlatform m_buildPlatform;

	public GUIManager ()
	{
	}

	// A static reference to this mono-script, because this class is singleton like.
	private static GUIManager m_guiManager = null;

	/// <summary>
	/// A later instance skips setup, so Instance stays the first GUIManager, and it is null until
	/// one has woken.
	/// </summary>
	void Awake ()
	{
		if (m_guiManager != null)
			return;
		Init ();
		DeserializeContent ();
	}

	void Init ()
	{
		Transform startText = this.transform.Find ("TitleScreen") != null ? this.transform.Find ("TitleScreen").Find ("startText") : null;
		if (startText != null)
			startText.gameObject.SetActive (false);

		// Always ANDROID, whatever the build.
		m_buildPlatform = BuildPlatform.ANDROID;

		m_guiManager = this;
	}

	void DeserializeContent ()
	{
	}

	public int GetNumLevels ()
	{
		return MissionManager.Get ().TotalMissionCount ();
	}

	public BuildPlatform Platform {
		get {
			return m_buildPlatform; 
		}
	}

	/// <summary>
	/// Gets the instance of the current HUD.
	/// </summary>
	/// <value>The instance.</value>
	public static GUIManager Instance {
		get { return m_guiManager; }
	}
}
