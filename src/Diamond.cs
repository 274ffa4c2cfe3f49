/*
 * Starts a follow-up action and a tally, and adds the diamond value to the shared total stored
 * under the COMPLETED_0 key; both fields must be assigned.
 */
using UnityEngine;

public class Diamond : Action
{
    public int m_value = 2000;
    public Action m_action;
    public Tally m_tally;

    protected override void BeginAction()
    {
        m_action.StartAction( this );
        m_tally.StartAction( this );
    }

    public void RewardDiamond()
    {
        // Example: a stored 5000 with m_value 2000 makes the tally count from 5000 by 2000 and
        // stores 7000.
        int currentDiamonds = PlayerPrefs.GetInt(LevelSelection.LevelSelectState.COMPLETED_0.ToString());

        m_tally.m_startingValue = currentDiamonds;
        m_tally.m_addedValue = m_value;

        PlayerPrefs.SetInt(LevelSelection.LevelSelectState.COMPLETED_0.ToString(), currentDiamonds + m_value);
    }
}
