/*
 * Hires or unhires the tab's current accomplice, plays the success or failure sound, and on
 * success sends the HiredAccomplice tutorial event.
 */
using UnityEngine;

public class HireAccomplice : Action
{
    public string successSound;
    public string failedSound;
    public GameObject AccompliceTab;

    protected override void BeginAction() 
    {
       bool success = AccompliceTab.GetComponent<AccompliceTabInfo>().HireUnHireCurrentAccomplice();

       if (success)
       {
           GameManager.PlaySound(successSound);
           GameManager.SendTutorialEvent("HiredAccomplice");
       }
       else
           GameManager.PlaySound(failedSound);

       base.BeginAction();
    }
}
