/*
 * Base behaviour for items that act on cops. Start applies level 0 of UpgradeList: it plays the
 * place effect, starts a countdown from that level's duration and sizes the collider from its area
 * of effect, then calls the Init hook for subclasses. A cop that touches the item, by collision or
 * by trigger, goes to DoAction, which disables that cop once and spends one hit. When the
 * countdown ends, Update lifts the disables from every cop on the list and destroys the item if
 * autoDestroy is set. Subclasses override Init, DoAction, Update and PlayScreenEffect to change
 * this flow.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseItem : MonoBehaviour {

    /// <summary>
    /// Effects that PlayEffects plays together; any member left null is skipped.
    /// </summary>
    [System.Serializable]
    public class TrapEffects
    {
        public AnimationClip AnimClip;
        public SetAudioClip SFXClip;
        public GameObject Particles;
    }

    /// <summary>
    /// One entry per upgrade level, chosen by m_level through the GetCurrent accessors below.
    /// </summary>
    [System.Serializable]
    public class Upgrades
    {
        public TrapEffects ActionEffects;
        public TrapEffects PlaceEffects;
        public TrapEffects CopActionEffets;
        public float duration = 1.0f;
        public float AreaOfEffect = 1.0f;
    }

    public enum ITEM_TYPE
    {
        NONE,
        TRAVERSAL,
        TOOL,
        DEFENSE
    }

    public enum DISABLE_TYPE
    {
        NONE,
        TEMP,
        PERMANENT,
    }

    public string Name = "BaseItem";
    /// <summary>
    /// At 0, DoAction does nothing. A positive value drops by one for each newly hit cop until it
    /// reaches 0. Negative values such as -1 are never decremented, so the item never runs out.
    /// </summary>
    public int HitCount = 1;
    public bool autoDestroy = true;

    [HideInInspector]
    protected GameObject owner;

    [HideInInspector]
    public GameObject target;

    public DISABLE_TYPE CopMovement;
    public DISABLE_TYPE CopVisibility;
    public ITEM_TYPE ItemType;

    public List<Upgrades> UpgradeList;
    /// <summary>
    /// Seconds left before expiry, where -1 means no countdown. SetCurrentLevel loads it from the
    /// level's duration, so a duration of exactly -1 leaves the item with no expiry.
    /// </summary>
    float ItemTime = -1;
    int m_level;

    public ScreenEffect screenEffect;

    /// <summary>
    /// Cops this item has already disabled. It limits each cop to one hit and tells Update whose
    /// disables to lift on expiry.
    /// </summary>
    List<Cop> m_copList;

    //////////////////////////////////////////////////////////////////////
    // Use this for initialization
    void Start ()
    {
	    m_level = 0;

        if(HitCount > 0) {
            // Capacity only. The list could grow past it, but DoAction stops adding cops once
            // HitCount reaches 0.
            m_copList = new List<Cop>(HitCount);
        }
        else {
            m_copList = new List<Cop>();
        }

        // UpgradeList needs at least one entry, or this call and every GetCurrent call throws.
        PlayEffects(GetCurrentPlaceEffect());

        SetCurrentLevel(0);

        // Init runs last, so overrides see the level-0 timer and collider already in place.
        Init();

    }
    //////////////////////////////////////////////////////////////////////
    protected virtual void Init() {

    }
    //////////////////////////////////////////////////////////////////////
    public virtual void SetOwner(GameObject newOwner)
    {
        owner = newOwner;
    }
    //////////////////////////////////////////////////////////////////////
    public virtual void OnCollisionEnter(Collision other)
    {
        // Cops collide with things...like cars.
        // Check the tag also.
        if (other.gameObject.tag == "TheFuzz" || other.gameObject.tag == "COP")
        {
            // Both physics callbacks route to DoAction, and m_copList keeps a cop that arrives
            // through both from being disabled twice.
            DoAction(other.gameObject);
        }
    }
    //////////////////////////////////////////////////////////////////////
    public virtual void OnTriggerEnter(Collider other)
    {
        // Cops collide with things...like cars.
        // Check the tag also.
        if (other.gameObject.tag == "TheFuzz" || other.gameObject.tag == "COP")
        {
            DoAction(other.gameObject);
        }
    }
    //////////////////////////////////////////////////////////////////////
    public virtual void Update()
    {
        // Counts down in scaled time, so a time scale of 0 also stops expiry.
        if (ItemTime != -1)
        {
            ItemTime -= Time.deltaTime;

            if (ItemTime <= 0)
            {
                // Set back to the sentinel first, so the expiry block runs only once even when
                // autoDestroy is off and the item stays alive.
                ItemTime = -1;


                // Reset cop effects
                if (m_copList != null)
                {
                    foreach (Cop cop in m_copList)
                    {
                        cop.RemoveDisable(CopMovement, CopVisibility);


                        // Clear all the smoke bomb particles for this cop. 
                        ParticleSystem[] parts = cop.GetComponentsInChildren<ParticleSystem>();
                        foreach( ParticleSystem part in parts) {
                            // Matched by name, so any particle system under the cop whose name
                            // contains SmokeBomb is removed, whatever created it.
                            if( part.name.Contains("SmokeBomb") ) {
                                part.Clear();
                                Destroy(part.gameObject);
                            }
                        }



                    }
                }


                if (autoDestroy)
                {
                    // This is eol, get rid of it
                    Destroy(this.gameObject);
                }
            }
        }
    }
    //////////////////////////////////////////////////////////////////////
    protected void PlayEffects(TrapEffects effect)
    {
        if (effect != null)
        {
            if (effect.AnimClip != null)
            {
                // Uses the item's legacy Animation component. The new clip replaces the one set
                // before.
                this.animation.clip = effect.AnimClip;
                this.animation.Play();
            }

            if (effect.SFXClip != null)
            {
                // "Sounds" stored in gameManager and played by name
                GameManager.PlaySound(effect.SFXClip.name);
            }

            // For particle type effects
            if (effect.Particles != null)
            {
                GameObject particles = (GameObject)Instantiate(effect.Particles, this.gameObject.transform.position, Quaternion.identity);
                // Parented to the item so the particles move with it and are destroyed with it.
                particles.transform.parent = this.gameObject.transform;
            }
        }
    }
    //////////////////////////////////////////////////////////////////////
    protected virtual void PlayScreenEffect()
    {
		PlayScreenEffect(screenEffect);
    }
	//////////////////////////////////////////////////////////////////////
	protected void PlayScreenEffect(ScreenEffect effect)
	{
		GameManager.Instance.m_effectMng.PlayScreenEffect(effect);
	}
    //////////////////////////////////////////////////////////////////////
    public virtual void DoAction(GameObject target)
    {
        // An item with no hits left still collides but plays no effects.
        if (HitCount == 0)
        {
            return;
        }

        // The action effect plays on every call while hits remain, even when the target is not a
        // cop or was already hit.
        PlayEffects(GetCurrentActionEffect());

        Cop cop = target.GetComponent<Cop>();
        if (cop != null && m_copList != null)
        {
            // Example: with HitCount 2 and cops A, A, B entering in turn, A is disabled and the
            // count drops to 1, the repeat of A is skipped, then B is disabled and the count
            // reaches 0.
            if (!m_copList.Contains(cop))
            {
                cop.ApplyDisable(CopMovement, CopVisibility, GetCurrentCopEffect());
                m_copList.Add(cop);

                if (HitCount != -1 && HitCount > 0)
                {
                    HitCount--;
                }

                // The screen effect plays only when a cop is newly disabled.
                PlayScreenEffect();
            }
        }
    }

    //////////////////////////////////////////////////////////////////////
    protected TrapEffects GetCurrentPlaceEffect()
    {
        // m_level indexes UpgradeList directly, so a level at or past Count throws.
        return UpgradeList[m_level].PlaceEffects;
    }
    //////////////////////////////////////////////////////////////////////
    protected TrapEffects GetCurrentActionEffect()
    {
        return UpgradeList[m_level].ActionEffects;
    }
    //////////////////////////////////////////////////////////////////////
    protected TrapEffects GetCurrentCopEffect()
    {
        return UpgradeList[m_level].CopActionEffets;
    }
    //////////////////////////////////////////////////////////////////////
    protected float GetCurrentDuration()
    {
        return UpgradeList[m_level].duration;
    }
    //////////////////////////////////////////////////////////////////////
    protected float GetCurrentAreaOfEffect()
    {
        return UpgradeList[m_level].AreaOfEffect;
    }
    //////////////////////////////////////////////////////////////////////
    public void SetCurrentLevel(int level)
    {
        m_level = level;
        // Changing the level restarts the countdown with the new level's duration.
        ItemTime = GetCurrentDuration();
        UpdateCollider();
    }
    //////////////////////////////////////////////////////////////////////
    protected void UpdateCollider()
    {
        // Example: an AreaOfEffect of 3 gives a 3×3×3 box, or a sphere of radius 1.5 with the same
        // width. A BoxCollider takes priority over a sphere, and with neither collider nothing
        // changes.
        float efectSize = GetCurrentAreaOfEffect();
        BoxCollider box = this.gameObject.GetComponent<BoxCollider>();

        if (box != null)
        {
            box.size = new Vector3(efectSize, efectSize, efectSize);
        }
        else
        {
            SphereCollider sphere = this.gameObject.GetComponent<SphereCollider>();
            if (sphere)
            {
                sphere.radius = efectSize * 0.5f;
            }
        }
    }
}
