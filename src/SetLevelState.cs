/*
 * Sets the mission state of m_levelName to m_levelState in MissionManager when begun.
 */
using UnityEngine;

public class SetLevelState : Action {
    public string m_levelName = "Start";
    public LevelSelection.LevelSelectState m_levelState;

    protected override void BeginAction() {
        MissionManager.Get().SetMissionState(m_levelName, m_levelState);
    }
}
