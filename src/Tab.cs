/*
 * Slides a tab between its starting local position and a point 5 units further along local x.
 * AnimateIn and AnimateOut set the target and restart from the current position, and Update moves
 * it there over m_animTime.
 */
using UnityEngine;

public class Tab : MonoBehaviour
{
    float m_curAnimTime = 0.0f;
    public float m_animTime = 0.3f;
    bool m_isAnimating = false;
    Vector3 m_animOutPos = Vector3.zero;
    Vector3 m_animInPos = Vector3.zero;
    Vector3 m_targetPos = Vector3.zero;
    Vector3 m_startPos = Vector3.zero;
    bool m_isShowing = true;

    void Start()
    {
        // Start must run before AnimateIn or AnimateOut, or they would target the zero vectors.
        m_animInPos = transform.localPosition;
        m_animOutPos = transform.localPosition + new Vector3(5, 0, 0);
        m_startPos = transform.localPosition;
    }

    void Update()
    {
        if (m_isAnimating)
        {
            // Uses scaled Time.deltaTime, so the tab slows with the time scale and stops while it
            // is 0.
            m_curAnimTime += Time.deltaTime;

            float t = m_curAnimTime / m_animTime;

            Vector3 pos = gameObject.transform.localPosition;
            // Mathf.Lerp clamps t at 1, so the last frame lands exactly on the target.
            pos.x = Mathf.Lerp(m_startPos.x, m_targetPos.x, t);
            pos.y = Mathf.Lerp(m_startPos.y, m_targetPos.y, t);
            pos.z = Mathf.Lerp(m_startPos.z, m_targetPos.z, t);
            gameObject.transform.localPosition =  pos;

            if (t > 1.0f)
            {
                m_isAnimating = false;
            }
        }
    }

    public void AnimateIn()
    {
        m_isAnimating = true;
        m_targetPos = m_animInPos;
        m_startPos = transform.localPosition;
        m_curAnimTime = 0.0f;
        m_isShowing = true;
    }

    public void AnimateOut()
    {
        m_isAnimating = true;
        m_targetPos = m_animOutPos;
        m_startPos = transform.localPosition;
        m_curAnimTime = 0.0f;
        m_isShowing = false;
    }

    public bool IsShowing()
    {
        return m_isShowing;
    }

}
