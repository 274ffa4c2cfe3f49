/*
 * Stops a sound through GameManager, using the referenced action's name as the sound's key.
 */
using UnityEngine;

public class StopSound : Action
{
    public Action soundAction;

    protected override void BeginAction() 
    {
        if (soundAction)
            GameManager.StopSound(soundAction.name);
    }
}
