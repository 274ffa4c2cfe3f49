/*
 * Prepares and starts a scene change when begun. It clears inventory icons, and when the target is
 * "1_Start" it may swap in the opening cinematic once, loads optimal paths and refreshes the
 * global diamond count. With m_goToNextMission set, it replaces the target with the current
 * scene's single reward mission if that mission isn't locked, and otherwise uses "2_Selection". If
 * the conclusion cinematic is the target, the mission is queued to follow it instead. The loading
 * screen then loads the target, saved nav paths are cleaned up and gameplay is unpaused.
 */
using System;
using UnityEngine;

public class LoadLevel : Action {
    private const string CONCLUSION_CINEMATIC_NAME = "Conclusion_Cinematic";

    public string m_nextLevel = "Start";
    public bool m_goToNextMission;
    public TextAsset m_optimalPaths;

    private bool m_waitingForLogin;

    public void DoLoad() {
        if (InventoryGUIManager.Get())
            InventoryGUIManager.Get().DestoryAllIcons();

        if (m_nextLevel == "1_Start") {
            MissionManager.Get();
            if (GameManager.Instance.m_showOpening) {
                m_nextLevel = "Opening_Cinematic";
                GameManager.Instance.m_showOpening = false;
            }
            SaveManager.Load("OptimalPaths", m_optimalPaths, LevelBuilder.LoadOptimalPaths);
            GameManager.Instance.m_globalDiamondCount = MissionManager.Get().GetDiamondCount();
        }

        if (m_goToNextMission) {
            string[] missions = MissionManager.Get().GetRewardMissions(Application.loadedLevelName);
            // Only exactly one non-empty reward mission counts; zero or several missions lead to
            // "2_Selection".
            if (missions.Length == 1 && missions[0] != null && missions[0] != string.Empty) {
                if (MissionManager.Get().GetMissionState(missions[0])
                    != LevelSelection.LevelSelectState.LOCKED) {
                    // The cinematic stays the target and is told which mission to load after it.
                    if (m_nextLevel == LoadLevel.CONCLUSION_CINEMATIC_NAME) {
                        ConclusionCinematic.SetNextLevel(missions[0]);
                    } else {
                        m_nextLevel = missions[0];
                    }
				} else {
                    m_nextLevel = "2_Selection";
                }
            } else {
                m_nextLevel = "2_Selection";
            }
            SetMissionContent.SetActiveLevel(m_nextLevel);
        }

        LoadingScreen.Get().LoadLevel(m_nextLevel);

        GameObject gm = GameObject.Find("GameManager");
        if (gm) {
            NavPathSaver saver = gm.GetComponent<NavPathSaver>();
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

    protected override void BeginAction() {
        DoLoad();
    }

    public void SetNextLevel(string levelName) {
        m_nextLevel = levelName;
    }
}
