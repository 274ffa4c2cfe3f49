using UnityEngine;

/// <summary>
/// Marks the camera that draws the GUI. Only its presence is checked (TutorialManager sorts the
/// cameras with it); the camera itself is found by the name "GUICamera" elsewhere.
/// </summary>
public class GUICamera : MonoBehaviour
{
}
