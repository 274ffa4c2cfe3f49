using UnityEngine;

/// <summary>
/// Faces the money stack every frame. m_moneyStack must be set.
/// </summary>
public class RotateToMoneyStack : MonoBehaviour
{
    public Transform m_moneyStack;

    // Update is called once per frame
    void Update () 
    {
	    transform.LookAt( m_moneyStack.position );
	}
}
