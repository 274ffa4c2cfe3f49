/*
 * Boots the game at the title scene, then checks the data it read, the save and restart round
 * trip, the back-key quit prompt, a title whose GUI camera is renamed, and a trip to 2_Selection
 * and back. Each test resets through TestWorld and moves time with Host.Run or Host.RunUntil, and
 * most end by checking that no exceptions were raised.
 */
using SimpleJSON;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void TitleBootReadsTheDataAndTheSaveComesBackOnTheNextStart()
	{
		TestWorld.FreshAtTitle();
		Assert.Empty(Host.Exceptions);
		Assert.Equal("0_Title", Application.loadedLevelName);
		Assert.Equal(LevelSelection.LevelSelectState.UNLOCKED, MissionManager.Get().GetMissionState(StringTranslator.GetString("FIRST_LEVEL")));
		Assert.True(InventoryManager.Get().AllRobbers.Count > 1);
		Assert.NotNull(Store.GetItemWithName("SafeTool"));
		Host.PauseApplication(true);
		// Pausing the application must leave the session flag set to open.
		Assert.True(Apmetrix.instance.sessionOpen);

		// Clearing m_showOpening before saving lets the restart below show that the saved value is
		// read back.
		GameManager.Instance.m_showOpening = false;
		SaveManager.Save();
		JSONNode data = TestWorld.SavedData();
		foreach (string key in new[] { "GameManager", "Missions", "LevelFailRecord", "AllRobberInfo", "Inventory", "PurchaseHistory", "AudioManager" })
			Assert.True(data[key] != null, key);

		TestWorld.Restart();
		Assert.False(GameManager.Instance.m_showOpening);
	}

	[Fact]
	public void BackKeyOnTheTitleAsksToQuitAndYesEndsTheProgram()
	{
		TestWorld.FreshAtTitle();
		Host.PressKey(KeyCode.Escape);
		GameObject popup = TestWorld.Popup();
		Assert.Equal(StringTranslator.GetString("QUIT_MESSAGE_TITLE"), TestWorld.Text(popup, "Title"));
		Assert.Equal(StringTranslator.GetString("QUIT_GAME_MESSAGE"), TestWorld.Text(popup, "Message"));
		Assert.Equal(StringTranslator.GetString("NO_TEXT"), TestWorld.Text(popup, "Button2/Text"));

		// Button2 is the button labelled with NO_TEXT; tapping it closes the popup without
		// quitting.
		Host.Tap(popup.transform.Find("Button2").gameObject);
		Host.Run(0.2f);
		Assert.Null(TestWorld.Popup());
		Assert.False(Host.QuitRequested);

		Host.PressKey(KeyCode.Escape);
		Host.Run(0.5f);
		// Button1 confirms the quit.
		Host.Tap(TestWorld.Popup().transform.Find("Button1").gameObject);
		Host.Run(0.5f);
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void ATitleWithoutTheNamedGuiCameraRunsWithoutErrors()
	{
		TestWorld.Fresh();
		Host.SceneBuilder = scene =>
		{
			Boot.BuildScene(scene);
			// The camera is renamed after the scene is built, so the title runs without any object
			// named GUICamera.
			GameObject.Find("GUICamera").name = "OtherCamera";
		};
		Host.LoadScene("0_Title");
		Host.Run(0.5f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BackOnTheTitleTheSceneCopiesOfTheLoadingScreenAndInventoryManagerGoWithTheirObjects()
	{
		TestWorld.FreshAtTitle();
		LoadingScreen.Get().LoadLevel("2_Selection");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "2_Selection", 2f));
		LoadingScreen.Get().LoadLevel("0_Title");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "0_Title", 2f));
		Host.Run(1.5f);
		int copies = 0, managers = 0;
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
		{
			if (t.name == "LoadingScreen") copies++;
			if (t.name == "InventoryManager") managers++;
		}
		// After the round trip exactly one LoadingScreen and one InventoryManager remain, so the
		// copies from the reloaded title scene must be gone.
		Assert.Equal(1, copies);
		Assert.Equal(1, managers);
		Assert.True(LoadingScreen.Get().IsLoadingScreenHidden());
		Assert.Empty(Host.Exceptions);
	}
}
