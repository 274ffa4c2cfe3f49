/*
 * Holds an inspector comment string and a private flag, with no methods.
 */
using UnityEngine;
using Cinema;

public class InventoryNavigator : MonoBehaviour
{
    public string m_comment;
    bool m_inExectionPhase = false;
}
