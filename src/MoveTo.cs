/*
 * Eases m_objectToMove, or this object when none is set, toward m_transform's position by one Lerp
 * step per begin.
 */
using UnityEngine;

public class MoveTo : Action {
    public Transform m_transform;
    public GameObject m_objectToMove;
    public float m_moveSpeed = 5.0f;

    protected override void BeginAction() {
        m_run = true;
        if (m_objectToMove) {
            // Each call covers the fraction deltaTime*speed of the remaining gap; at speed 5 and
            // 0.02 s frames it closes 10% of the distance, so it only approaches the target.
            m_objectToMove.transform.position = Vector3.Lerp(m_objectToMove.transform.position,
                                                         m_transform.position,
                                                         Time.deltaTime * m_moveSpeed);
        } else {
            transform.position = Vector3.Lerp(transform.position,
                                              m_transform.position,
                                              Time.deltaTime * m_moveSpeed);
        }
    }
}
