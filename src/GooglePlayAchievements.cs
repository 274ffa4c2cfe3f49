/*
 * Reports achievement progress to Google Play through a Java plugin class over JNI, using the
 * sign-in state from GooglePlayService.
 */
using UnityEngine;
using SimpleJSON;

public class GooglePlayAchievements : AchievementsManager
{
	/// <summary>
	/// A step of 100 or more unlocks the achievement outright; any smaller step increments it by
	/// exactly 1, whatever step or curPercentage is. It returns false in every case, including when
	/// the user is not signed in.
	/// </summary>
	protected override bool ReportAchievementProgress(string achievementId, float curPercentage, float step)
	{
		if (!IsUserAuthenticated())
			return false;

		if (step >= 100.0f)
		{
			using (AndroidJavaClass plugin = new AndroidJavaClass("com.renraria.fatcity.GooglePlayUnityInterface"))
			{
				plugin.CallStatic("UnlockAchievement", achievementId);
			}
		}
		else
		{
			using (AndroidJavaClass plugin = new AndroidJavaClass("com.renraria.fatcity.GooglePlayUnityInterface"))
			{
				plugin.CallStatic("IncrementAchievement", achievementId, 1);
			}
		}

		return false;
	}

	public override void ShowAchievementUI()
	{
		using (AndroidJavaClass plugin = new AndroidJavaClass("com.renraria.fatcity.GooglePlayUnityInterface"))
		{
			plugin.CallStatic("ShowAchievements");
		}
	}

	public override bool IsUserAuthenticated()
	{
		return GooglePlayService.Instance.IsSignedIn();
	}

	public override void ResetAchievements()
	{
		// Local progress is cleared before the remote reset is requested.
		completedProgress.Clear();
		using (AndroidJavaClass plugin = new AndroidJavaClass("com.renraria.fatcity.GooglePlayUnityInterface"))
		{
			plugin.CallStatic("ResetAchievements");
		}
	}
}
