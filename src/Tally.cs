/*
 * Counts a displayed number from m_startingValue up by m_addedValue over m_countTime milliseconds.
 * The text is wrapped in fixed prefix and suffix strings. The start time is taken on the first
 * BeginAction only, so later calls continue the same count.
 */
using UnityEngine;

public class Tally : Action
{
    public TextMesh m_textMesh;
    public string m_startingString = string.Empty;
    public string m_endingString = string.Empty;
    public int m_startingValue = 100;
    public int m_addedValue = 200;
    public float m_countTime = 3000.0f;

    private bool m_initialize = false;
    private float m_tallyStartTime = 0.0f;
    private int m_currentValue = 100;

    protected override void BeginAction()
    {
        if (m_initialize == false)
        {
            m_tallyStartTime = Time.timeSinceLevelLoad;
            m_initialize = true;
        }
        m_run = true;
        m_currentValue = m_startingValue;

        // Mathf.Lerp clamps t to 1, so the value stops at the end total. Example: start 100, added
        // 200, count time 3000 and 1.5 seconds elapsed gives t 0.5 and shows 200.
        float t = (Time.timeSinceLevelLoad - m_tallyStartTime) * 1000.0f /  m_countTime;
        m_currentValue = (int)Mathf.Lerp(m_startingValue, m_startingValue + m_addedValue, t);
        if (m_textMesh)
        {
            m_textMesh.text = m_startingString + m_currentValue.ToString() + m_endingString;
        }
    }
    public float CurrentValue
    {
        get { return m_currentValue; }
    }
}
