/*
 * Turns this object toward m_transform's rotation a little on each begin, with a speed that starts
 * at m_minSpeed and eases toward m_maxSpeed.
 */
using UnityEngine;

public class OrientTowards : Action {
    public Transform m_transform;
    public float m_minSpeed = 0.1f;
    public float m_maxSpeed = 0.1f;
    public float m_acceleration = 5.0f;

    float m_speed;

    protected override void BeginAction() {
        // m_run being false marks the first begin since a stop, so the speed restarts at the
        // minimum.
        if (m_run == false) {
            m_speed = m_minSpeed;
        }
        m_run = true;
        m_speed = Mathf.Lerp(m_speed, m_maxSpeed, Time.deltaTime * m_acceleration);
        // RotateTowards takes a maximum angle in degrees, so m_speed works as degrees per second.
        transform.rotation = Quaternion.RotateTowards(transform.rotation,
                                                      m_transform.rotation,
                                                      Time.deltaTime * m_speed);
    }

    public override void StopAction() {
        m_speed = 0;
        base.StopAction();
    }
}
