/*
 * A disguise item that parents itself to its owner and puts the owning robber into a disguise
 * built from the item's own material and atlas. It lifts the disguise after disguiseDuration.
 * While it lasts, a cop on alarm that enters its trigger is disabled through BaseItem's DoAction,
 * slowed to the robber's normal speed and taken off alarm.
 */
using UnityEngine;

public class DisguiseTool : BaseItem
{
    public float disguiseDuration;
    public string disguiseSound;

    private float disguiseTimer;

    protected override void Init()
    {
        base.Init();
        disguiseTimer = 0.0f;

        GameManager.PlaySound(disguiseSound);

        if (owner)
        {
            // Parented so that the trigger follows the robber.
            transform.parent = owner.transform;
            Robber robber = owner.GetComponent<Robber>();
            if (robber)
            {
                robber.SetDisguiseOn(renderer.material, GetComponent<AtlasSheet>());
            }
        }
    }

    /////////////////////////////////////////////////////////////////
    public override void OnTriggerEnter(Collider other)
    {
        Cop cop = other.GetComponent<Cop>();
        // Clearing isAlarm below means each cop is handled once per alarm.
        if (cop && cop.isAlarm)
        {
            DoAction(cop.gameObject);

            Navigator nav = cop.GetComponent<Navigator>();
            if (nav)
            {
                nav.speed = owner.GetComponent<Robber>().m_NormalSpeed;
            }

            cop.isAlarm = false;
        }
    }
    /////////////////////////////////////////////////////////////////
    public override void OnCollisionEnter(Collision other)
    {
        // Do nothing as we handle with trigger
    }

    public override void Update()
    {
        base.Update();

        // This timer runs apart from BaseItem's countdown, which still follows the upgrade
        // duration.
        disguiseTimer += CNR_GameManager.PausedDeltaTime;
        if (disguiseTimer >= disguiseDuration)
        {
            Robber robber = owner.GetComponent<Robber>();
            if (robber)
            {
                robber.SetDisguiseOff();
            }

            // The sound started in Init stops here, before the item is destroyed.
            GameManager.StopSound(disguiseSound);
            Destroy(this.gameObject);
        }

    }

    protected override void PlayScreenEffect()
    {
        PlayScreenEffect(screenEffect);
    }

}
