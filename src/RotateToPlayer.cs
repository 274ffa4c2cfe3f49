using UnityEngine;

/// <summary>
/// Faces the lead robber every frame. Robber.m_leader must not be null.
/// </summary>
public class RotateToPlayer : MonoBehaviour
{
    // Update is called once per frame
    void Update () 
    {
	    transform.LookAt( Robber.m_leader.transform.position );
	}
}
