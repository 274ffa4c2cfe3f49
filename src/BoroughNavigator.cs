/*
 * Steers the borough menu with the left stick or d-pad: each frame it reads the input direction,
 * looks up the active borough among m_neighbors, takes the first neighbor whose set angle lies
 * within its tolerance of that direction, and starts the Relay under that neighbor's menu object.
 */
using UnityEngine;

public class BoroughNavigator : MonoBehaviour
{
    /// <summary>
    /// Indexed by Borough value, so its order must follow the enum; NONE maps to an empty name,
    /// which the later length check skips.
    /// </summary>
    private static string[] BoroughGO = {
        string.Empty, // NONE
        "MENU_Bronx",
        "MENU_Brooklyn",
        "MENU_ManhattanLower",
        "MENU_ManhattanUpper",
        "MENU_Queens",
        "MENU_StatenIsland"
    };

	public enum Borough
	{
        NONE = 0,
		BRONX = 1,
		BROOKLYN = 2,
		MANHATTAN_LOWER = 3,
		MANHATTAN_UPPER = 4,
		QUEENS = 5,
		STATENISLAND = 6
	}
	
	[System.Serializable]
	public class Neighbor
	{
		public Borough m_this;
		
		[System.Serializable]
		public class NeighborOfThis
		{
			public Borough	m_neighbor;
			public float	m_angle;
			public float	m_tolerance = 45f;
		}
		
		public NeighborOfThis[]	m_neighborsOfThis = new NeighborOfThis[0];
	}
	
	public Neighbor[]	m_neighbors = new Neighbor[0];
	
	// Use this for initialization
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update()
	{
        // Stop polling for non-menu panels
        string panel_name = PanelManager.Get().CurrentPanelName();

        // Input is ignored while any panel other than the level selection one is showing.
        if (panel_name != "LevelSelectionPanel")
        {
            Panel this_panel = PanelManager.Get().GetCurrentShowingPanel();

            if (this_panel && this_panel.IsShowing())
            {
                return;
            }
        }

        if (VirtualController.Get().IsLeftStickPressed() || VirtualController.Get().IsDPadPressed())
        {
            if (CameraSystem.IsPopupShowing())
            {
                return;
            }

            // provide a vector may be in the quadrant
            Vector2 vecMid = VirtualController.Get().IsLeftStickPressed() ?
                VirtualController.Get().GetLeftStick().normalized :
                VirtualController.Get().GetVecFromDPad().normalized;
            string boroNow = BoroughSelect.GetActiveBoroughName();

            // loop through to find this borough
            string boroGo = string.Empty;

            foreach (Neighbor neigh in m_neighbors)
            {
                // Matches only when the active name equals the enum member name exactly, such as
                // "BRONX".
                if (neigh.m_this.ToString() == boroNow)
                {
                    // loop through this neighbor's neighbors, find the matching borough
                    foreach (Neighbor.NeighborOfThis ntn in neigh.m_neighborsOfThis)
                    {
                        // Angle 0 gives up (0,1) and 90 gives right (1,0), so angles run clockwise
                        // from up.
                        Vector2 vecNeb = new Vector2(Mathf.Sin(ntn.m_angle * Mathf.Deg2Rad), Mathf.Cos(ntn.m_angle * Mathf.Deg2Rad));

                        // Both vectors are unit length, so the dot is the cosine of the angle
                        // between them; with the default tolerance of 45, a stick pushed right
                        // (1,0) matches a neighbor at 90 (dot 1 > 0.707) but not one at 0 (dot 0).
                        if (Vector2.Dot(vecMid, vecNeb) > Mathf.Cos(ntn.m_tolerance * Mathf.Deg2Rad))
                        {
                            boroGo = BoroughGO[(int)ntn.m_neighbor];
                            break;
                        }
                    }
                }
            }

            // set active the borough transform
            if (boroGo.Length > 0)
            {
                GameObject go = GameObject.Find(boroGo);

                Relay rel = go.GetComponentInChildren<Relay>();

    			if (rel != null)
    			{
                    rel.StartAction(rel);
    			}
            }
		}
	}
}
