/*
 * A robber speed item. SpeedUp or SlowDown sets the owning robber's speed to one of two values,
 * plays a screen effect and the action effect, and restarts a timer. When the timer runs out,
 * Update restores the robber's normal speed, unless the speed has been changed by something else
 * meanwhile, and destroys the item. Update does not call BaseItem's countdown.
 */
using UnityEngine;

public class SpeedChange : BaseItem
{
    /// <summary>
    /// The speed applied by the latest SpeedUp or SlowDown.
    /// </summary>
    float m_speedChange = 1.0f;
    public float m_speedChangeTime = 1.0f;
    float m_curSpeedChangeTime = 0.0f;
    
    public float m_speedUpSpeed = 10.0f;
    public float m_slowDownSpeed = 1.0f;

    public ScreenEffect m_sprintEffect;

    bool m_started = false;
    
    void Start()
    {
        m_curSpeedChangeTime = m_speedChangeTime;
    }
    
    public override void SetOwner(GameObject newOwner)
    {
        base.SetOwner(newOwner);
    }
    //////////////////////////////////////////////////////////////////////
    public override void DoAction(GameObject target)
    {
        if (owner)
        {
            Robber robber = owner.GetComponent<Robber>();

            if (robber != null)
            {
                // Runs before the speed is set, so PlayScreenEffect compares the new value with
                // the robber's current speed. Example: at speed 4, SpeedUp to 10 plays the sprint
                // effect, while SlowDown to 1 plays the normal one.
                PlayScreenEffect();

                robber.speed = m_speedChange;
                // Each call restarts the full time, so repeated use extends the effect.
                m_curSpeedChangeTime = m_speedChangeTime;

                PlayEffects(GetCurrentActionEffect());

                // Hides the sprint counter once no SneakSprint items, free ones included, remain.
                if (robber.GetInfo() != null && robber.GetInfo().GetItemCountWithFree("SneakSprint") <= 0)
                {
                    robber.SprintCount.gameObject.SetActive(false);
                }
            }
        }

        // The countdown in Update begins only after the first action.
        m_started = true;
    }

    //////////////////////////////////////////////////////////////////////

    protected override void PlayScreenEffect()
    {
        Robber robber = owner.GetComponent<Robber>();

        if (robber)
        {
            if (m_speedChange > robber.speed)
            {
                PlayScreenEffect(m_sprintEffect);
            }
            else
            {
                PlayScreenEffect(screenEffect);
            }
        }
    }

    public override void Update()
    {
        if (m_started)
        {
            // Scaled time, so a time scale of 0 holds the effect.
            m_curSpeedChangeTime -= Time.deltaTime;

            if (m_curSpeedChangeTime <= 0)
            {
                // Only modify speed here if ownet not already setting its own speed.
                Robber robber = owner.GetComponent<Robber>();

                // The equality check leaves alone any speed set by something else meanwhile.
                if (robber != null && robber.speed == m_speedChange )
                {
                    robber.speed = robber.m_NormalSpeed;
                }

                Destroy(this.gameObject);
            }
        }
    }
    //////////////////////////////////////////////////////////////////////
    public void SpeedUp()
    {
        m_speedChange = m_speedUpSpeed;
        DoAction(null);
    }
    //////////////////////////////////////////////////////////////////////
    public void SlowDown()
    {
        m_speedChange = m_slowDownSpeed;
        DoAction(null);
    }
}
