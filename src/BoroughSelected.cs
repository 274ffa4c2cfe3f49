/*
 * Opens the borough picked on the map. It finds the borough's entry in the BoroughSelect list,
 * plays the map plane's animation clip named after the borough, and queues Enable components whose
 * countdown equals that clip's length, one for the borough's levels object and one for the
 * selection ring. It then picks the mission to select inside the borough, starts its
 * LevelSelection, resets the connection lines and the zone title, and notifies BoroughSelect.
 * SetJumpToBorough must be called before BeginAction for the fly-in to be skipped. That call also
 * hides the BoroughSelect object's children and re-shows them through an EnableMultiple with a 2.5
 * countdown.
 */
using UnityEngine;

public class BoroughSelected : Action {

	public BoroughSelect boroughInfo;
	public Action selectedAction;
	
	/// <summary>
	/// Read by BeginAction: when true, the fly-in clip is moved to its last frame instead of
	/// starting from its first.
	/// </summary>
	private bool jumpToBorough;

	public bool IsJumping( ) {
		return jumpToBorough;
	}

	public void SetJumpToBorough ( bool jump ) {
		jumpToBorough = jump;

		if ( jump ) {
			// Each call with true adds another EnableMultiple to the BoroughSelect object, and the
			// children collected below are switched back on when that component's BeginAction
			// runs.
			EnableMultiple enableHolder = boroughInfo.gameObject.AddComponent<EnableMultiple>();
            enableHolder.objects = new System.Collections.Generic.List<GameObject>();

			// The child count is read once, which holds because the loop only deactivates children
			// and never adds or removes them.
			for ( int children =boroughInfo.transform.childCount, i = 0; i < children; i++ ) {
				var child = boroughInfo.transform.GetChild( i ).gameObject;

				if ( child ) {
                    child.SetActive(false);
                    enableHolder.objects.Add(child);
				}
			}
            enableHolder.m_countDown = 2.5f;
            enableHolder.StartAction(this);
		}
	}

    protected override void BeginAction()
    {
		string boroughName = BoroughSelect.GetActiveBoroughName();

		// check if locked
		BoroughSelect.BoroughInfo boroughInfo = null;
		// The local boroughInfo shadows the field: from here on, bare boroughInfo is the matched
		// list entry and this.boroughInfo is the BoroughSelect component. A match needs the
		// entry's levelsObject name to equal the active borough name exactly.
		foreach ( BoroughSelect.BoroughInfo info in this.boroughInfo.m_boroughLevelHolder ) {
			if ( info.levelsObject.name == boroughName ) {
				boroughInfo = info;
				break;
			}
		}

		if ( boroughInfo == null || boroughInfo.locked )
			return;


		// Turn off belt text
		var beltText = GameObject.Find( "TextPercent" );
        if ( beltText )
            beltText.SetActive( false );
		
		// Prepare the transition
		Enable enableBoroughCenter = gameObject.AddComponent<Enable>();
		
		// Fly in
		var mapPlane = GameObject.Find( "Map Plane" );
		if ( !mapPlane ) {
			Debug.LogWarning( "Couldn't find map object!" );
			return;
		}
		var planeAnims = mapPlane.animation;
		if ( !planeAnims ) {
			Debug.LogWarning( "Map object doesn't have animation" );
			return;
		}
		
		// The clip is looked up by the borough's name, so the map plane's Animation must hold a
		// clip with exactly that name.
		planeAnims[ boroughName ].speed = 1;
		planeAnims[ boroughName ].time = 0;
		
		planeAnims.Play( boroughName );
		
		
		// Setting time after Play moves the clip that is already playing, so a jump lands on the
		// last frame at once.
		if ( jumpToBorough ) {
			// Jump to end
			planeAnims[ boroughName ].time = planeAnims[ boroughName ].length;
		}
		else {
			planeAnims[ boroughName ].time = 0;
		}
				
		// Enable the borough
		enableBoroughCenter.m_countDown = planeAnims[ boroughName ].length;


		// The ring's renderers are switched on here, but the ring object itself is deactivated
		// further down and reactivated later by a delayed Enable.
		var boroughRing = GameObject.FindGameObjectWithTag( "SELECT_RING" );
		if ( !boroughRing ) {
			Debug.LogWarning( "No selection ring found!" );
			return;
		}
		Renderer[] allRings = boroughRing.GetComponentsInChildren<MeshRenderer>();
		foreach( Renderer ring in allRings ) {
			if ( ring ) {
				ring.enabled = true;
			}
		}
		

		GameObject toActivate = null;
		// Under lost levels the object named after the entry plus the suffix is used when
		// GameObject.Find returns it; otherwise the normal levels object is used.
		if ( BoroughSelect.onLostLevels ) {
			// Toggle between lost and normal levels
			toActivate = GameObject.Find( boroughInfo.name + BoroughSelect.Instance.lostLevelsSuffix );
		}


		enableBoroughCenter.m_gameObject = toActivate ? toActivate : boroughInfo.levelsObject;
		
		enableBoroughCenter.StartAction(this);
		

		// Disable the ring
		boroughRing.SetActive( false );


		// Find the most advanced mission
		int missionCount = boroughInfo.levelsObject.transform.childCount;
		// The child named lastUnlockedMission wins at once; otherwise the last child whose state
		// is exactly UNLOCKED wins, or the first LevelSelection child if none is. Example: A
		// completed, B unlocked and C locked, with no name match, give A first, then B, and C
		// leaves B.
		Transform selectedLevelTransform = null;
		for ( int i=0; i<missionCount; i++ ) {
			Transform childTransform = boroughInfo.levelsObject.transform.GetChild( i );
			
			LevelSelection levelSelectHolder = childTransform.GetComponent<LevelSelection>();
			if ( !levelSelectHolder )
				continue;
			
			// Players last played mission handles any cash mission types
			if ( childTransform.name == boroughInfo.lastUnlockedMission ) {
				selectedLevelTransform = childTransform;
				break;
			}
			else if ( selectedLevelTransform == null || levelSelectHolder.Unlocked() ) {
				// Get the latest unlocked mission
				selectedLevelTransform = childTransform;
			}
		}
		// Start the level selection
		if ( selectedLevelTransform ) {
			selectedLevelTransform.GetComponent<LevelSelection>().StartAction( this );
			
			// Enable the selection ring
			Enable enableLevelRing = gameObject.AddComponent<Enable>();
			enableLevelRing.m_gameObject = boroughRing;
			// Same countdown as the borough's levels object, so the ring comes back together with
			// them.
			enableLevelRing.m_countDown = enableBoroughCenter.m_countDown;
			enableLevelRing.StartAction( this );
		}		
		
		
		if ( selectedAction )
			selectedAction.StartAction( this );

		if ( this.boroughInfo.zoneTitle )
            this.boroughInfo.zoneTitle.text = StringTranslator.GetString(boroughName.ToUpper() + "_NAME");

        GameObject.Find("ConnectionManager").GetComponent<LineController>().DeselectAllLines();
        LineController.selectBoroughs = false;
        // The line controller gets the fly-in length in seconds, the same value used for both
        // countdowns.
        LineController.delay = planeAnims[ boroughName ].length;

        BoroughSelect.OnSelectedBorough();

        base.BeginAction();
    }
}
