/*
 * Adds two material fields and a private static camera flag to MenuNavigator.
 */
using UnityEngine;
using Cinema;

public class PauseNavigator : MenuNavigator
{
    public Material m_regularMaterial;
    public Material m_highlightMaterial;

	private static bool bEnableCameraMovement = true;
}
