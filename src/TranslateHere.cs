/*
 * Moves m_transform to this object's position. With specialCase set, it uses instead the bounds
 * centre of the first Renderer under this object's parent, falling back to the position when none
 * is found.
 */
using UnityEngine;

public class TranslateHere : Action
{
    public Transform m_transform;
    public bool specialCase = false;
    protected override void BeginAction()
    {
        if (specialCase)
        {
            // GetComponentInChildren also checks the parent itself, so the parent's own renderer
            // wins when present.
            Renderer childRenderer = transform.parent.GetComponentInChildren<Renderer>();
            if (childRenderer)
            {
                m_transform.position = childRenderer.bounds.center;
                return;
            }
        }
        m_transform.position = transform.position;
    }
}
