/*
 * Keeps a running cash total in PlayerPrefs under "CashCollected". Start loads the total and reads
 * the heist value from "ExpectedHaul", and every award or reset writes the total back immediately.
 */
using UnityEngine;
using System.Collections.Generic; // List...

public class CashManager : MonoBehaviour {
	
	protected int cashCollected;
	public int heistValue;
	public int starValue = 100;

	public int GetCashCollected() {
		return cashCollected;
	}

	public void CollectCash(bool includeHeist, int numStars) {
		int cashToCollect = 0;
		if (includeHeist) {
			cashToCollect += heistValue;
		}
		// Example: 3 stars at starValue 100 add 300, plus heistValue when includeHeist is true.
		cashToCollect += numStars * starValue;

		cashCollected += cashToCollect;
		
		PlayerPrefs.SetInt("CashCollected", cashCollected);

	}
	
	public void ResetCashCollected() {
		print ("Resetting Cash");
		cashCollected = 0;
		PlayerPrefs.SetInt("CashCollected", cashCollected);
	}
	
	void Start() {
		cashCollected = PlayerPrefs.GetInt("CashCollected");
		heistValue = PlayerPrefs.GetInt("ExpectedHaul");
	}
}
