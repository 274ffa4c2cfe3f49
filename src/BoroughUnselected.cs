/*
 * Closes the open borough. It hides the selection ring's renderers, switches the borough's levels
 * object off and its selectable object back on, and plays the borough's map clip backwards. It
 * then has BoroughSelect select the last borough, resets the zone title to the city name, and
 * clears the current level selection. Last, it refreshes materials and turns borough selection on
 * the lines back on.
 */
using UnityEngine;

public class BoroughUnselected : Action {
	
	public BoroughSelect boroughInfo;
	
	protected override void BeginAction()
    {
        string boroughName = BoroughSelect.GetActiveBoroughName();
        
		// Deactive the selection ring
		var boroughRing = GameObject.FindGameObjectWithTag( "SELECT_RING" );
		if ( !boroughRing ) {
			Debug.LogWarning( "No selection ring found!" );
			return;
		}
		Renderer[] allRings = boroughRing.GetComponentsInChildren<MeshRenderer>();
		foreach( Renderer ring in allRings ) {
			if ( ring ) {
				ring.enabled = false;
			}
		}


		// Deactivate the levels object
		BoroughSelect.BoroughInfo boroughInfo = null;
		// No null check follows, so an entry whose levelsObject name matches the active borough
		// must exist.
		foreach ( BoroughSelect.BoroughInfo info in this.boroughInfo.m_boroughLevelHolder ) {
			if ( info.levelsObject.name == boroughName ) {
				boroughInfo = info;
				break;
			}
		}		
		
		boroughInfo.levelsObject.SetActive( false );
		boroughInfo.selectableObject.SetActive( true );
		
		Relay deselectRelay = boroughInfo.selectableObject.GetComponent<Relay>();
		if ( deselectRelay )
			deselectRelay.StartAction( this );


		// Fly out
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
		
		// Speed -2 from the clip's end plays it backwards at double speed: a 3-second fly-in
		// rewinds in 1.5 seconds.
		planeAnims[ boroughName ].speed = -2;
		planeAnims[ boroughName ].time = planeAnims[ boroughName ].length;
		
		planeAnims.Play( boroughName );


		this.boroughInfo.SelectLastBorough();

		if ( this.boroughInfo.zoneTitle ) {
			this.boroughInfo.zoneTitle.text = StringTranslator.GetString( "NEW_YORK_CITY_NAME" );
		}
		
		LevelSelection.ClearCurrentSelection();
		
		// Prefab initial materials
		this.boroughInfo.RefreshMaterials();

		GameObject.Find("ConnectionManager").GetComponent<LineController>().DeselectAllLines();
		LineController.selectBoroughs = true;

        BoroughSelect.OnDeselectedBorough();
		
		base.BeginAction();
	}
}
