using UnityEngine;

/// <summary>
/// Sign-in to the Google Play game service, reached like GooglePlayAchievements through the
/// Android plug-in class. Created on first use and kept for the whole session.
/// </summary>
public class GooglePlayService
{
	private const string PLUGIN_CLASS = "com.renraria.fatcity.GooglePlayUnityInterface";

	private static GooglePlayService m_instance = null;

	protected GooglePlayService()
	{
	}

	public static GooglePlayService Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new GooglePlayService();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// Asked of the plug-in each time, since a sign-in finishes on the Java side after SignIn
	/// returns, and the player can also sign out from the Google Play screens.
	/// </summary>
	public bool IsSignedIn()
	{
		using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS))
		{
			return plugin.GetStatic<bool>("signedIn");
		}
	}

	/// <summary>
	/// Starts the sign-in flow; the plug-in shows the account picker.
	/// </summary>
	public void SignIn()
	{
		using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS))
		{
			plugin.CallStatic("SignIn");
		}
	}

	public void SignOut()
	{
		using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS))
		{
			plugin.CallStatic("SignOut");
		}
	}
}
