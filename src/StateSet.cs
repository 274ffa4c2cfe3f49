/*
 * Starts m_action based on a level state stored in PlayerPrefs under m_levelName. A missing key
 * reads as 0.
 */
using UnityEngine;

public class StateSet : Action
{
    public LevelSelection.LevelSelectState m_levelState;
    public bool m_set = true;
    public Action m_action;
    public string m_levelName = "Start";


    protected override void BeginAction()
    {
        // With m_set true, m_action starts when the stored value equals m_levelState; with m_set
        // false, it starts when the value differs.
        if ( PlayerPrefs.GetInt(m_levelName) == (int) m_levelState)
        {
            if (m_set)
                m_action.StartAction(this);
        }
        else
        {
            if ( m_set == false)
                m_action.StartAction(this);
        }
        
    }
}
