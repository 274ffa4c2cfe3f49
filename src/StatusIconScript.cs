/*
 * Declares the language list and a component that holds one status icon kind.
 */
using UnityEngine;

public enum Language {English, French, German, Italian, Spanish};

public class StatusIconScript : MonoBehaviour {

	public enum StatusType{PersonOfInterest, Payload, Interrogation, Caught};
	public StatusType statusType = StatusType.PersonOfInterest;

}
