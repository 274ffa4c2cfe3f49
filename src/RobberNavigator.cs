/*
 * Each frame it makes sure some robber is selected, and on R1 it moves the selection to the next
 * robber, pointing the camera at it. Candidates are the robbers from InventoryManager that have an
 * owner, are showing in the level and are not the wheel man. The list is rebuilt in inventory
 * order on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public class RobberNavigator : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Runs every frame, so if the selection becomes null while candidates exist, the first
        // candidate is picked again.
        PickFirstRobberIfNonePicked();

        // R1 is ignored when there is no CameraSystem instance or while a cutscene is animating.
        if (VirtualController.Get().GetButtonPressed(VirtualController.Button.R1) && CameraSystem.Instance != null && !CameraSystem.Instance.IsAnimatingCutscene())
        {
            SelectNextRobber();
        }
	}

    private bool IsRobberInLevel(Robber robber)
    {
        return robber.IsShowing();
    }

    private void PickFirstRobberIfNonePicked()
    {
        List<Robber> robberlist = new List<Robber>();

        List<RobberInfo> robbers = InventoryManager.Get().Robbers;
        for (int i = 0; i < robbers.Count; ++i)
        {
            if (robbers[i].GetOwner() != null)
            {
                Robber r = robbers[i].GetOwner().GetComponent<Robber>();
                if (IsRobberInLevel(r) && (r.robberType != RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN))
                {
                    robberlist.Add(r);
                }
            }
        }

        // Acts only when Robber.m_lastSelected is null, so an existing choice is never overridden
        // here.
        if (Robber.m_lastSelected == null && robberlist.Count > 0)
        {
            Robber.NewTopPriority(robberlist[0]);
        }
    }

    /// <summary>
    /// Pick next robber. Won't pick robbers that are not in the level.
    /// </summary>
    private void SelectNextRobber()
    {
        List<Robber> robberlist = new List<Robber>();

        List<RobberInfo> robbers = InventoryManager.Get().Robbers;
        for (int i = 0; i < robbers.Count; ++i)
        {
            if (robbers[i].GetOwner() != null)
            {
                Robber r = robbers[i].GetOwner().GetComponent<Robber>();
                if (IsRobberInLevel(r) && (r.robberType != RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN))
                {
                    robberlist.Add(r);
                }
            }
        }

        // When no candidate reports being selected, R1 changes nothing.
        int index = -1;
        for (int i = 0; i < robberlist.Count; ++i)
        {
            if (robberlist[i].IsSelected())
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            // Wraps past the end: with three candidates and the third selected, (2 + 1) % 3 gives
            // index 0.
            index = (index + 1) % robberlist.Count;

            Robber.NewTopPriority(robberlist[index]);
            CameraSystem.Instance.SetTarget(robberlist[index].transform, true);
        }
    }
}
