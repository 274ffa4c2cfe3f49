using UnityEngine;

/// <summary>
/// Item that puts its target robber into a turbo ride: a short extra boost, then turbo speed,
/// slower through corners, and back to normal speed at the end.
/// </summary>
public class TurboTool : BaseItem
{
    public float turboDuration = 3;
    public float reTurboTime = 2.5f;
    public float turboSpeed = 10;
    public GameObject turboRing;

    private float turboTimer;
    private Robber rider;
    private Robber driver;
    private bool emittersStopped = false;

    private bool turboPaused = false;
    public float curvePauseDuration;
    private float curvePauseTimer;
    private float curveAccelTimer;
    public float curveAccelDuration = 1.0f;

    public float initialBoostDuration = 0.2f;
    public float initialBoostModifier = 2.5f;
    private bool boostDone = false;

    public string curveStartSound;
    public string curveLoopSound;
    public string curveStopSound;

    public string turboStartSound;
    public string turboLoopSound;
    public string turboEndSound;

    public string overtakeSound;

    /////////////////////////////////////////////////////////////////////
    public bool IsOn()
    {
        if (!rider)
        {
            return false;
        }

        return true;
    }
    //////////////////////////////////////////////////////////////////////
    protected override void Init()
    {
        rider = target.GetComponent<Robber>();
        // A robber only ever has one turbo at a time; an existing turbo is replaced by this one.
        if (rider.turbo)
        {
            Destroy(rider.turbo);
        }

        driver = owner.GetComponent<Robber>();

        // The driver and the rider can be different robbers, or the same one; the turbo belongs
        // only to the rider.
        driver.turbo = null;
        rider.turbo = this;

        // Example with the defaults: 10 * 2.5 = 25 speed for the first 0.2 seconds, then 10.
        rider.speed = turboSpeed * initialBoostModifier;
        turboTimer = 0.0f;

        AnimateSprite animSprite = turboRing.GetComponent<AnimateSprite>();
        // The sprite duration is in milliseconds, so the 3-second turbo becomes 3000.
        animSprite.m_animDuration = turboDuration * 1000.0f;
        animSprite.PlayAnimtion();

        PlayScreenEffect();

        // Sounds
        GameManager.PlaySound(turboStartSound);
        GameManager.PlaySound(turboLoopSound);

        // May have been instantiated in disguise. If so, copy over the prefab values
        if (!rider.driveEmitters)
        {
            // A robber created while in disguise may have no emitters of its own, so the driver's
            // are used.
            rider.driveEmitters = owner.GetComponent<Robber>().driveEmitters;
        }

        // Now set the rider to use it :-)
        rider.driveEmitters.transform.position = rider.transform.position;
        rider.driveEmitters.transform.parent = rider.transform;
        rider.driveEmitters.SetActive(true);

        // Log info
        GameManager.SendTutorialEvent("UsedTurbo");
    }
    //////////////////////////////////////////////////////////////////////

    // Update is called once per frame
    public override void Update()
    {
        // After the turbo ends, rider is null and this item, destroyed then, does nothing more.
        if (!rider)
        {
            return;
        }

        base.Update();

        // Rider can be destroyed I think....?
        this.transform.position = rider.transform.position;

        turboTimer += CNR_GameManager.PausedDeltaTime;

        // The drive emitters turn off at reTurboTime (2.5 seconds by default), before the turbo
        // ends at 3 seconds.
        if (turboTimer >= reTurboTime && !emittersStopped)
        {
            rider.driveEmitters.SetActive(false);
            emittersStopped = true;
        }

        if (turboTimer >= initialBoostDuration && !boostDone)
        {
            rider.speed = turboSpeed;
            boostDone = true;
        }

        if (turboTimer >= turboDuration)
        {
            // At the end, speed goes back to normal even during a corner slowdown, and the corner
            // state is cleared.
            rider.speed = rider.m_NormalSpeed;
            rider.turbo = null;

            // We only stored owner just in case it's this guy
            // The spent turbo goes, and its ring with it.
            rider = null;
            Destroy(gameObject);

            // Sounds
            GameManager.PlaySound(turboEndSound);

            GameManager.StopSound(turboLoopSound);
            GameManager.StopSound(curveLoopSound);
            turboPaused = false;
        }
        else if (turboPaused)
        {
            UpdateTurboPaused();
        }
    }

    /////////////////////////////////////////////////////////////////////
    void UpdateTurboPaused()
    {
        // Waits curvePauseDuration at normal speed before the speed starts climbing back up.
        if (curvePauseTimer <= curvePauseDuration)
        {
            curvePauseTimer += Time.deltaTime;
            return;
        }

        // Driving through corner accelerates
        curveAccelTimer += Time.deltaTime;
        
        // Speed climbs in a straight line from normal to turbo speed over curveAccelDuration; for
        // example, halfway through gives the midpoint between the two.
        rider.speed = Mathf.Lerp(rider.m_NormalSpeed, turboSpeed, curveAccelTimer / curveAccelDuration);
        if (curveAccelTimer >= curveAccelDuration)
        {
            rider.speed = turboSpeed;
            turboPaused = false;

            // Sounds
            GameManager.PlaySound(curveStopSound);
            GameManager.StopSound(curveLoopSound);
        }
    }

    /////////////////////////////////////////////////////////////////////
    public void ApproachingCorner()
    {
        // A new corner during an existing slowdown restarts both timers but does not replay the
        // start sounds.
        curvePauseTimer = 0;
        curveAccelTimer = 0;

        if (turboPaused)
            return;

        turboPaused = true;

        // We make rider go back to normal speed so that there's no abrupt decrease/increase
        if (rider)
        {
            rider.speed = rider.m_NormalSpeed;
        }

        // Sounds
        GameManager.PlaySound(curveStartSound);
        GameManager.PlaySound(curveLoopSound);
    }
    /////////////////////////////////////////////////////////////////////
    public override void DoAction(GameObject target)
    {
        if (!rider)
        {
            return;
        }

        Cop cop = target.GetComponent<Cop>();

        // Only cops that are not alarmed and are hit while the rider is moving get spun and
        // affected.
        if (!cop.isAlarm)
        {

            if (rider.IsMoving())
            {
                base.DoAction(target);

                cop.Spin(2, 300.0f);

                GameManager.PlaySound(overtakeSound);
            }
        }
    }
}
