/*
 * Shows a set of named planning elements with one named state as current, and plays an in or out
 * animation on each element whose on state changes. Start maps the elements by name and switches
 * to APPROACH before publishing the static Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlanningManager : MonoBehaviour {
	[Serializable]
	public class PlanningElement {
		public string name;

		public GameObject baseObj;
		public GameObject incompleteObj;
		public GameObject completeObj;
		[HideInInspector]
		public bool on;
	}
	
	static PlanningManager instance;
	public List<PlanningElement> elements = new List<PlanningElement> ();
	private Dictionary<string, PlanningElement> planningDic;
	private string currentState = string.Empty;

	public AnimationClip animIn;
	public AnimationClip animOut;
	
	public static PlanningManager Instance {
		get { return instance; }
	}

	void Start () {
		planningDic = new Dictionary<string, PlanningElement> ();
		foreach (PlanningElement element in elements) {
			planningDic.Add(element.name, element);
		}
		SwitchState ("APPROACH");
		instance = this;
	}

	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Walking the dictionary in its enumeration order, every element up to and including the match
	/// is turned on and every later one off; only the current element shows incompleteObj, and the
	/// others show completeObj. Unknown or repeated states are ignored.
	/// </summary>
	public void SwitchState (string state) {
		if (planningDic == null)
			return;
		if (state == currentState || 
		    !planningDic.ContainsKey (state))
			return;
		bool on = false;
		foreach (KeyValuePair<string, PlanningElement> pair in planningDic) {
			
			SetOn (pair.Value, !on);
			bool current = pair.Key == state;
			if (!on && current) {
				on = true;
			}
			if (pair.Value.incompleteObj)
				pair.Value.incompleteObj.SetActive (current);
			if (pair.Value.completeObj)
				pair.Value.completeObj.SetActive (!current);
		}
		currentState = state;
	}
		
	private void SetOn(PlanningElement element, bool on)
	{
		// Returns early when the flag is unchanged, so the animation plays only on a real switch.
		if (element == null ||
			!element.baseObj ||
		    element.on == on)
			return;
		element.on = on;
		var anim = element.baseObj.GetComponent<Animation>();
		if (anim) {
			anim.clip = on ? animIn : animOut;
			anim [anim.clip.name].time = 0;
			anim.Play (anim.clip.name);
		}

		// The GO element also enables its child InputAction only while it is on.
		if (element.name == "GO") {
			InputAction inputAction = element.baseObj.GetComponentInChildren<InputAction>();
			
			if (inputAction != null) {
				inputAction.enabled = on;
			}
		}
	}
}
