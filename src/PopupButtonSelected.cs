/*
 * Reports this button to the Popup on its direct parent, then runs the base action.
 */
using UnityEngine;

public class PopupButtonSelected : Action {
    protected override void BeginAction () {
        gameObject.transform.parent.GetComponent<Popup> ().ButtonSelected (gameObject);
        base.BeginAction ();
    }
}
