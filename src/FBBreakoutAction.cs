/*
 * Action that deletes its own game object as soon as Start runs.
 */
using UnityEngine;

public class FBBreakoutAction : Action
{
    private void Start()
    {
        Destroy(gameObject);
    }
}
