/*
 * On trigger entry, starts every listed Action whose own transform is the entering collider's,
 * passing this object's name joined with its runtime type name.
 */
using UnityEngine;

public class TriggerAction : MonoBehaviour
{
    public Action[] m_actions = new Action[] {};

    void OnTriggerEnter(Collider other)
    {
        foreach(Action action in m_actions)
        {
            if (other.transform == action.transform)
            {
                action.StartAction(name + "-" + GetType().ToString());
            }
        }
    }
}
