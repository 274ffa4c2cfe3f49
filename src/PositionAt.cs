/*
 * Places this object at the position of an assigned or named object plus m_offset, optionally
 * mapping it from the main camera's screen into the world of the "GUICamera" camera.
 */
using UnityEngine;

public class PositionAt : Action {

    public bool m_positionOnStart = false;
    public bool m_positionUpdate = false;
    public string m_gameObjectName = "Game Object Name";
    public GameObject m_gameObject;
    public Vector3 m_offset = new Vector3(0, 0, 0);
    public bool m_toScreenSpace = true;

    Vector3 m_position = new Vector3(0, 0, 0);

    /// <summary>
    /// With m_positionOnStart, it either starts as an action when m_positionUpdate is set or
    /// positions just once.
    /// </summary>
    void Start() {
        if (m_positionOnStart) {
            if (m_positionUpdate) {
                StartAction(name);
            }
            else {
                Position();
            }
        }
    }

    protected override void BeginAction() {
        m_run = true;
        Position();
    }

    void Position() {
        // The name lookup runs only while no object is cached.
        if (m_gameObject == null) {
            m_gameObject = GameObject.Find(m_gameObjectName);
        }
        if (m_gameObject != null) {
            Camera guiCam = GameObject.Find("GUICamera").GetComponent<Camera>();
            if (guiCam != null) {
                if (m_toScreenSpace) {
                    // The target becomes a screen point whose depth is replaced by the offset's z,
                    // so ScreenToWorldPoint places it that far from the GUI camera; the full
                    // offset is then added once more.
                    m_position = Camera.main.WorldToScreenPoint(m_gameObject.transform.position);
                    m_position.z = m_offset.z;
                    m_position = guiCam.ScreenToWorldPoint(m_position);
                }
                else {
                    m_position = m_gameObject.transform.position;
                }
                transform.position = m_position + m_offset;
            }
        }
    }
}
