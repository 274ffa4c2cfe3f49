/*
 * Base for panels that slide horizontally between an in and an out x position derived from the
 * shared foreground camera's visible width. Awake computes both positions and parks the panel at
 * the out position. AnimateIn and AnimateOut set a target, colour the tab and call Selected or
 * DeSelected at once. Update then moves toward the target by real elapsed time and calls
 * DoneAnimatingIn or DoneAnimatingOut when it passes the end. Subclasses hook into those four
 * virtual methods.
 */
using UnityEngine;

public class Panel : MonoBehaviour
{
    /// <summary>
    /// Caps each frame's step: a 0.1 s frame advances the animation only 0.03 s, so the 0.3 s slide
    /// always takes at least ten frames.
    /// </summary>
    const float MAXIMUM_DELTA_ANIMATION_TIME = 0.03f; // 1/30

    float m_curAnimTime = 0.0f;
    bool m_isAnimating = false;
    bool m_isShowing = false;

    Vector3 m_targetPos = Vector3.zero;
    Vector3 m_startPos = Vector3.zero;

    /// <summary>
    /// Shared by all panels and found once, by the name FG_Camera, in the first Awake; Awake fails
    /// if that object or its Camera is missing.
    /// </summary>
    private static Camera m_mainCamera = null;

    public Vector2 m_offsetAnimIn = Vector2.zero;
    public Vector2 m_anchorPointAnimIn = Vector2.zero;

    public Vector2 m_offsetAnimOut = Vector2.zero;
    public Vector2 m_anchorPointAnimOut = Vector2.zero;

    Vector2 m_animInDestPos = Vector2.zero;
    Vector2 m_animOutDestPos = Vector2.zero;

    float m_animTime = 0.3f;

    public GameObject m_tab;
    public GameObject m_infoHolder;

    void Awake()
    {
        if (m_mainCamera == null)
        {
            m_mainCamera = GameObject.Find("FG_Camera").GetComponent<Camera>();
        }

        m_animOutDestPos = m_animInDestPos = gameObject.transform.position;

        // The anchor is in half-widths of the orthographic view. Example: aspect 1.5, size 5,
        // anchor 1, offset -2, camera x 0 gives 7.5 - 2 = 5.5.
        m_animInDestPos.x = m_offsetAnimIn.x + m_mainCamera.aspect *
                            m_mainCamera.orthographicSize * m_anchorPointAnimIn.x + m_mainCamera.transform.position.x;

        m_animOutDestPos.x = m_offsetAnimOut.x + m_mainCamera.aspect*
                            m_mainCamera.orthographicSize * m_anchorPointAnimOut.x + m_mainCamera.transform.position.x;

        float distance = m_animOutDestPos.x - m_animInDestPos.x;
        // Places the info holder halfway between the in and out positions, in the panel's local
        // space.
        m_infoHolder.transform.localPosition
            = new Vector3(distance * 0.5f, m_infoHolder.transform.localPosition.y, m_infoHolder.transform.localPosition.z);

        var pos = gameObject.transform.position;
        // Only x is changed, so the panel starts off screen at its authored y and z.
        pos.x = m_animOutDestPos.x;
        gameObject.transform.position = pos;

    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (m_isAnimating)
        {
            // Real-time delta is used, so panels still slide while the game's time scale is slowed
            // or paused.
            m_curAnimTime += Mathf.Min(MAXIMUM_DELTA_ANIMATION_TIME, TimeExtensions.GetRealDeltaTime());

            float t = m_curAnimTime / m_animTime;

            Vector3 pos = gameObject.transform.position;
            // Mathf.Lerp clamps t to 1, so an overshooting frame lands exactly on the target
            // before the animation ends.
            pos.x = Mathf.Lerp(m_startPos.x, m_targetPos.x, t);
            pos.y = Mathf.Lerp(m_startPos.y, m_targetPos.y, t);
            pos.z = Mathf.Lerp(m_startPos.z, m_targetPos.z, t);
            gameObject.transform.position = pos;

            if (t > 1.0f)
            {
                m_isAnimating = false;

                // The direction is decided by comparing target x with the in position; if the in
                // and out x are equal, every finish counts as animating in.
                if (m_targetPos.x == m_animInDestPos.x)
                {
                    DoneAnimatingIn();
                }
                else
                {
                    DoneAnimatingOut();
                }
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarts from the current position, so reversing mid-slide continues from where the panel
    /// is. Only x gets a new target; y and z stay put. Requires m_tab to carry a TabSelected
    /// component.
    /// </summary>
    public virtual void AnimateOut()
    {
        m_curAnimTime = 0.0f;
        m_isAnimating = true;
        m_targetPos = m_startPos = gameObject.transform.position;

        m_targetPos.x = m_animOutDestPos.x;

        m_isShowing = false;

        m_tab.GetComponent<TabSelected>().SetUnSelectedColor();

        // DeSelected runs as the slide begins, not when it ends.
        DeSelected();
    }

    public virtual void AnimateIn()
    {
        m_curAnimTime = 0.0f;
        m_isAnimating = true;
        m_targetPos = m_startPos = gameObject.transform.position;

        m_targetPos.x = m_animInDestPos.x;

        m_isShowing = true;

        m_tab.GetComponent<TabSelected>().SetSelectedColor();

        Selected();
    }

    public virtual void DoneAnimatingIn()
    {

    }

    public virtual void DoneAnimatingOut()
    {

    }

    public virtual void Selected()
    {   
    }

    public virtual void DeSelected()
    {  
    }

    public bool IsShowing()
    {
        return m_isShowing;
    }

    public bool IsAnimating()
    {
        return m_isAnimating;
    }

    public bool IsAnimatingIn()
    {
        return (m_targetPos.x == m_animInDestPos.x && m_isAnimating);
    }

    public bool IsAnimatingOut()
    {
        return (m_targetPos.x == m_animOutDestPos.x && m_isAnimating);
    }

    public GameObject GetTabParent()
    {
        // Requires the tab to have a parent transform.
        return m_tab.transform.parent.gameObject;
    }

    public GameObject GetTab()
    {
        return m_tab;
    }
}
