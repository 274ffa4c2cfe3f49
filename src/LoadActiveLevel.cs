/*
 * Loads the level named by the static m_activeLevel through the loading screen.
 */
using UnityEngine;

public class LoadActiveLevel : Action
{
    public static string m_activeLevel = "";

    protected override void BeginAction()
    {
        LoadingScreen.Get().LoadLevel(m_activeLevel);
    }
}
