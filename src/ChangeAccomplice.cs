/*
 * Steps the accomplice tab forward or back through its accomplices, as nextAccomplice chooses; the
 * tab must carry an AccompliceTabInfo.
 */
using UnityEngine;

public class ChangeAccomplice : Action
{
    // which accomplice to look at 
    public bool nextAccomplice = true;

    public GameObject AccompliceTab;
    public GameObject m_store;

    protected override void BeginAction()
    {
        if (nextAccomplice)
            AccompliceTab.GetComponent<AccompliceTabInfo>().NextAccomplice();
        else
            AccompliceTab.GetComponent<AccompliceTabInfo>().PrevAccomplice();
    }
}
