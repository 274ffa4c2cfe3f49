/*
 * Action placed on each borough's clickable object on the city map. It colours the parent's mesh
 * as locked, completed or unlocked and shows the borough's percent completion. On activation it
 * either enters an unlocked borough whose connection line is done, or makes the borough active and
 * runs the locked or selected action. Every state query goes through the BoroughSelect component
 * on the boroughContent object, and a static transform remembers the highlighted borough across
 * instances.
 */
using UnityEngine;
using Cinema;

public class BoroughSelection : Action
{
    /// <summary>
    /// Replaced with this object's name in Start; the BoroughSelect lookups compare it with
    /// levelsObject names.
    /// </summary>
    private string m_levelName = "USES GAME OBJECT NAME";
    
    /// <summary>
    /// Private and never assigned before Start, so both actions end up as the Relay on the New York
    /// object.
    /// </summary>
    private Action m_selectedAction;

    private Action m_lockedAction;

    public Material m_lockedMat;

    public Material m_unlockedMat;

    public Material m_completedMat;

    private GameObject selectionRing;

    public TextMesh textCompleted;

    public GameObject boroughContent;

    /// <summary>
    /// Shared by all instances, so selecting a new borough can move the previous one back to the
    /// GUI layer; cleared when any instance is destroyed.
    /// </summary>
    static Transform m_currentSelection = null;

    void Start()
    {
        if (!boroughContent)
        {
            boroughContent = GameObject.Find("BoroughContent");
        }
        if (!selectionRing)
        {
            selectionRing = GameObject.FindGameObjectWithTag("SELECT_RING");
        }

        // A New York object has to exist, because GetComponent is called on the Find result
        // directly.
        Relay relay = GameObject.Find("New York").GetComponent<Relay>();

        if (m_selectedAction == null && relay)
        {
            m_selectedAction = relay;
        }

        if (m_lockedAction == null && relay)
        {
            m_lockedAction = relay;
        }

        m_levelName = this.gameObject.name;

        // The checks run in order, so a borough that is unlocked and at 100% gets the completed
        // material rather than the unlocked one.
        MeshRenderer mesh = (MeshRenderer)transform.parent.renderer;
        if (mesh)
        {
            if (Locked())
            {
                mesh.material = m_lockedMat;
            }
            else if (Complete())
            {
                mesh.material = m_completedMat;
            }
            else if (Unlocked())
            {
                mesh.material = m_unlockedMat;
            }
        }

        UpdateTextPercent();
    }

    protected override void OnDestroy()
    {
        m_currentSelection = null;
        base.OnDestroy();
    }

    protected override void BeginAction()
    {
        if (m_currentSelection != null)
        {
            m_currentSelection.gameObject.layer = LayerMask.NameToLayer("GUI");
        }

        ConnectionLine connectionLine = this.GetComponent<ConnectionLine>();
        
        // A second activation of an unlocked borough whose connection line is finished enters the
        // borough instead of selecting it again.
        if (connectionLine && connectionLine.GetStatus() == ConnectionLine.Status.DONE && Unlocked())
        {
            BoroughSelect.Instance.m_goBoroughAction.StartAction(this);
        }
        else
        {                     
            BoroughSelect.SetBorough(m_levelName);
            m_currentSelection = this.transform;
            // Moves the chosen borough to the FG layer; the check above puts the previous choice
            // back on GUI.
            this.gameObject.layer = LayerMask.NameToLayer("FG");
            
            if (Locked())
            {
                m_lockedAction.StartAction(this);
            }
            else
            {
                m_selectedAction.StartAction(this);
            }
        }

        UpdateTextPercent();

    }

    /// <summary>
    /// Hides the text for locked boroughs and otherwise shows the whole percentage, for example
    /// 37%; it does nothing without a text mesh.
    /// </summary>
    void UpdateTextPercent()
    {
        if (!textCompleted)
        {
            return;
        }

        if (Locked())
        {
            textCompleted.gameObject.SetActive(false);
        }
        else
        {
            int diamondsAcquired = 0;
            int percentComplete = boroughContent.GetComponent<BoroughSelect>().BoroughPercentCompletion(this.name, out diamondsAcquired);
            textCompleted.text = percentComplete + "%";
            textCompleted.gameObject.SetActive(true);
        }
    }

    bool Locked()
    {
        return !boroughContent.GetComponent<BoroughSelect>().IsBoroughUnlocked(m_levelName);
    }

    bool Unlocked()
    {
        return boroughContent.GetComponent<BoroughSelect>().IsBoroughUnlocked(m_levelName);
    }

    /// <summary>
    /// Counts as complete only when BoroughPercentCompletion reaches 100 or more.
    /// </summary>
    bool Complete()
    {
        int diamondsAcquired;
        return boroughContent.GetComponent<BoroughSelect>().BoroughPercentCompletion(m_levelName, out diamondsAcquired) >= 100;
    }

    /// <summary>
    /// Repeats the material choice made in Start; BoroughSelect.RefreshMaterials calls it after
    /// progress changes.
    /// </summary>
    public void RefreshMat()
    {
        MeshRenderer mesh = (MeshRenderer)transform.parent.renderer;
        if (mesh)
        {
            if (Locked())
            {
                mesh.material = m_lockedMat;
            }
            else if (Complete())
            {
                mesh.material = m_completedMat;
            }
            else if (Unlocked())
            {
                mesh.material = m_unlockedMat;
            }
        }

        UpdateTextPercent();
    }
}
