/*
 * A Panel that shows the accomplice tab info when selected and refreshes the top display when
 * deselected.
 */
using UnityEngine;

public class CrewPanel : Panel
{
    public AccompliceTabInfo m_accompliceTabInfo;

    public override void Selected()
    {
        // Neither override calls the base Panel method.
        if (m_accompliceTabInfo != null)
        {
            m_accompliceTabInfo.Show();
        }
    }

    public override void DeSelected()
    {
        if (RobberAndItemsTopDisplay.Get())
        {
            RobberAndItemsTopDisplay.Get().UpdateInfo();
        }
    }
}
