using UnityEngine;

/// <summary>
/// A banner ad slot. ShowBannerAd moves it onto the frame's anchor and calls DisplayAd, which shows
/// the banner through Flurry once the ad for the space has been fetched.
/// </summary>
public class BannerAd : MonoBehaviour
{
	public string m_adSpace = "BannerBottom";

	private bool m_waitingForAd = false;

	/// <summary>
	/// An ad not yet ready is fetched first and shown when it arrives.
	/// </summary>
	public void DisplayAd()
	{
		if (AdManager.Flurry.AdReady(m_adSpace))
		{
			Show();
		}
		else
		{
			AdManager.Flurry.FetchAd(m_adSpace, false, true);
			m_waitingForAd = true;
		}
	}

	void Update()
	{
		if (m_waitingForAd && AdManager.Flurry.AdReady(m_adSpace))
		{
			Show();
		}
	}

	void Show()
	{
		AdManager.Flurry.DisplayAd(m_adSpace);
		m_waitingForAd = false;
	}
}
