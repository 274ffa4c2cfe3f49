/*
 * Holds an empty OnLevelWasLoaded handler, so nothing happens on level load.
 */
using UnityEngine;

public class WiiUCameraDisableEnable : MonoBehaviour
{
    void OnLevelWasLoaded(int level)
    {
    }
}
