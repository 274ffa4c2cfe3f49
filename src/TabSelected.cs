/*
 * Tab button that animates its panel in or out on selection and shows arrows for its state. It
 * uses material colour for its look: a fixed orange-like colour when selected, white when
 * unselected and gray when deactivated. While pulsing, it fades its alpha back and forth between
 * 1.0 and 0.5. BeginAction does nothing on a deactivated tab. SetSelectedColor, SetUnSelectedColor
 * and DeactiveTab each set the arrows and secondary collider to match.
 */
using UnityEngine;

public class TabSelected : Action
{
    public Panel m_panel;
    public GameObject m_leftArrow;
    public GameObject m_rightArrow;
    public GameObject m_secondaryCollider;
    private void Start()
    {
        if (m_isSelectable)
            m_leftArrow.SetActive(true);
        m_rightArrow.SetActive(false);
        
        if (m_secondaryCollider)
        {
            // At start the secondary collider is enabled only when the tab's colour is not white,
            // matching the selected and unselected rules below.
            m_secondaryCollider.GetComponent<BoxCollider>().enabled = !(gameObject.renderer.material.color == Color.white);
        }
    }

    protected override void BeginAction()
    {
        if (m_isSelectable == false)
            return;
        
        if (m_panel)
        {
            // Selecting a tab toggles its panel: a showing panel is animated out and a hidden one
            // in, by panel name.
            if (m_panel.IsShowing())
            {
                PanelManager.Get().AnimateOutPanel(m_panel.name);
            }
            else
            {
                PanelManager.Get().AnimateInPanel(m_panel.name);
            }
            
        }

        base.BeginAction();
    }

    protected override void AlwaysUpdate()
    {
        if (m_shouldPulse)
        {
            Color newColor = gameObject.renderer.material.color;
            m_curPulseTime += Time.deltaTime;

            // Each leg lasts m_pulseTime seconds. Mathf.Lerp clamps t to 1, so a frame that
            // overshoots holds the end alpha until the leg flips. Example: starting with m_fadeUp
            // false, alpha rises from 0.5 toward 1.0 over one second. After t passes 1, the
            // direction flips and the timer resets.
            float t = m_curPulseTime / m_pulseTime;

            float alpha = 1.0f;
            if (m_fadeUp)
            {
                alpha = Mathf.Lerp(m_startPulseAlpha, m_alphaPulse, t);
            }
            else
            {
                alpha = Mathf.Lerp(m_alphaPulse, m_startPulseAlpha, t);
            }

            if (t > 1.0f)
            {
                m_fadeUp = !m_fadeUp;
                m_curPulseTime = 0.0f;
            }

            newColor.a = alpha;
            gameObject.renderer.material.color = newColor;
        }
        base.AlwaysUpdate();
    }

    public void SetSelectedColor()
    {
        StopPulse();
        // Pulsing stops first so the selected colour's alpha is not overwritten on the next
        // update.
        gameObject.renderer.material.color = new Color(254/255.0f, 132/255.0f, 9/255.0f);
        m_leftArrow.SetActive(false);
        m_rightArrow.SetActive(true);
        if (m_secondaryCollider)
        {
            m_secondaryCollider.GetComponent<BoxCollider>().enabled = true;
        }
    }

    public void SetUnSelectedColor()
    {
        StopPulse();
        gameObject.renderer.material.color = Color.white;
        m_leftArrow.SetActive(true);
        m_rightArrow.SetActive(false);
        if (m_secondaryCollider)
        {
            m_secondaryCollider.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// A deactivated tab is gray with both arrows hidden, and BeginAction ignores it until
    /// ActiveTab restores the unselected look.
    /// </summary>
    public void DeactiveTab()
    {
        gameObject.renderer.material.color = Color.gray;
        m_isSelectable = false;
        m_leftArrow.SetActive(false);
        m_rightArrow.SetActive(false);
    }

    public void ActiveTab()
    {
        SetUnSelectedColor();
        m_isSelectable = true;
    }

    public void Pulse()
    {
        m_shouldPulse = true;
    }
    public void StopPulse()
    {
        m_shouldPulse = false;
    }
    public bool IsActive()
    {
        return m_isSelectable;
    }

    private bool m_shouldPulse = false;
    private float m_pulseTime = 1.0f;
    private float m_alphaPulse = 0.5f;
    private float m_startPulseAlpha = 1.0f;

    private float m_curPulseTime = 0;
    private bool m_fadeUp = false;

    private bool m_isSelectable = true;
}
