/*
 * A tool that acts on the first object tagged TARGET that enters its trigger. A bank building
 * loses time equal to the current upgrade's duration, and a security building starts a break tied
 * to this item. Update is empty, so BaseItem's countdown and expiry never run, and DoAction uses
 * neither HitCount nor the cop list.
 */
using UnityEngine;

public class TerminalTool : BaseItem
{
    public string sound;


    //////////////////////////////////////////////////////////////////////
    public override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "TARGET")
        {
            DoAction(other.gameObject);
        }
        else
        {
            // bank is wrapped so we check sub targets too
            Transform[] trans = other.gameObject.GetComponentsInChildren<Transform>();
            // GetComponentsInChildren includes the object itself and searches the whole hierarchy,
            // and only the first TARGET found is used. The sound plays only on this path, and only
            // for names longer than one character.
            foreach (Transform tran in trans)
            {
                if (tran.gameObject.tag == "TARGET")
                {
                    if (sound != null && sound.Length > 1)
                    {
                        GameManager.PlaySound(sound);
                    }
                    DoAction(tran.gameObject);
                    break;
                }
            }
        }
        
    }



    //////////////////////////////////////////////////////////////////////
    public override void DoAction(GameObject target)
    {
        // Plays for any target, even one that is neither building.
        PlayScreenEffect();

        Bank_Building building = target.GetComponent<Bank_Building>();
        if (building)
        {
            PlayEffects(GetCurrentActionEffect());
            building.TakeOutTime(GetCurrentDuration());
        }
        else
        {
            Security_Building securityBuilding = target.GetComponent<Security_Building>();
            if (securityBuilding)
            {
                PlayEffects(GetCurrentActionEffect());
                securityBuilding.StartBreak(this.gameObject);
            }
        }
    }

    //////////////////////////////////////////////////////////////////////
    // Update is called once per frame
    public override void Update()
    {
    }
}
