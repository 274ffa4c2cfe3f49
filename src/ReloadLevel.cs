/*
 * Reloads the current scene, or after SetNextLevel loads that level once while queuing the current
 * scene to follow the conclusion cinematic. It then cleans up saved nav paths and unpauses
 * gameplay.
 */
using UnityEngine;

public class ReloadLevel : Action {
    private string mLevelToLoad = null;

    protected override void BeginAction() {
        if (mLevelToLoad != null) {
            ConclusionCinematic.SetNextLevel(Application.loadedLevelName);
            LoadingScreen.Get().LoadLevel(mLevelToLoad);
            // Cleared so the next begin reloads the current scene unless a new level is set.
            mLevelToLoad = null;
		} else {
            Debug.LogWarning("Reloading Level");
            LoadingScreen.Get().LoadLevel(Application.loadedLevel);
        }

        if (GameManager.Instance) {
            NavPathSaver saver = GameManager.Instance.GetComponent<NavPathSaver>();
            if (saver)
                saver.CleanUp();
        }

        GameObject gameplay = GameObject.Find("GamePlay");
        if (gameplay) {
            CNR_GameManager game = gameplay.GetComponent<CNR_GameManager>();
            if (game)
                game.UnpauseGame();
        }
	}
	
	public void SetNextLevel(string levelName) {
		mLevelToLoad = levelName;
	}
}
