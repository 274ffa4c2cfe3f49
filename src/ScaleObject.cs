/*
 * Sets the local scale of the object named m_gameObjectName to m_scale on begin, and at Start when
 * m_startInstantly is set.
 */
using UnityEngine;

public class ScaleObject : Action {

    public bool m_startInstantly = false;
    public string m_gameObjectName = "GameObjectName";
    public Vector3 m_scale = Vector3.one;

    void Start() {
        if (m_startInstantly) {
            Scale();
        }
    }

    protected override void BeginAction() {
        Scale();
    }

    void Scale() {
        // The name is looked up on every call; no match does nothing.
        GameObject scaleObject = GameObject.Find(m_gameObjectName);
        if (scaleObject != null) {
            scaleObject.transform.localScale = m_scale;
        }
    }
}
