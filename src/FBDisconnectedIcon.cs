/*
 * Deactivates its own GameObject when Unity first calls Start, hiding the icon.
 */
using UnityEngine;

public class FBDisconnectedIcon : MonoBehaviour
{
    void Start ()
    {
        this.gameObject.SetActive(false);
    }
}
