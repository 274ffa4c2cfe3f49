using UnityEngine;
using System.Collections.Generic;

public class RobberBailInformation
{
	
	public RobberBailInformation(RobberInfo.ACCOMPLICE_TYPE type)
	{
		ArrestRecord = new Dictionary<string, int>();
		
		if(type == RobberInfo.ACCOMPLICE_TYPE.LEADER)
		{
			// The leader can be caught five times before arrest; any other accomplice only once.
			MaxTimesCaughtBeforeArrested = 5;
		}
		else
		{
			MaxTimesCaughtBeforeArrested = 1;
		}
	}
	
	public int BailAmount
	{
		get; set;
	}
	
	public int MaxTimesCaughtBeforeArrested
	{
		get; private set;
	}
	
	public int TimesCaught
	{
		get; set;
	}
	
	public float ArrestDuration
	{
		get; set;
	}
	
	public string TimeOfArrest
	{
		get; set;
	}
	
	public float RemainingArrestTime
	{
		get; set;
	}
	
	public Dictionary<string, int> ArrestRecord
	{
		get; private set;
	}
	
	
	
	public void SetArrestRecordFromString(string arrestRecord)
	{
		//format for the arrest string will be : {"Town name": int, "Borough name" : int, "Burough name": int}
		
		// assume arrestRecord = {"South Baywatch": 1, "South Baywatch Extension": 1, "Little Satan Mountain": 1, "Breaking News": 1}
		
		try //in the case of an incorrectly formatted record
		{
			//parses record into an array of [Key1, Value1, Key2, Value2, ...]
			char[] delimiter = {'{', '"', ':', ',', '}', ' ', '\0'};
			// Splitting on braces, quotes, colons, commas and spaces makes names with spaces split
			// into extra tokens, which breaks the key/value pairing.
			string[] tokens = arrestRecord.Split(delimiter, System.StringSplitOptions.RemoveEmptyEntries);
			
			// Cleared before parsing, so a failed parse leaves only the entries added up to that
			// point.
			ArrestRecord.Clear();
			for(int i = 0; i < tokens.Length; i+= 2)
			{
				// An odd token count makes i+1 out of range; the catch below logs it.
				ArrestRecord.Add(tokens[i].Trim(), int.Parse(tokens[i+1].Trim()));
			}
		}
		catch
		{
			Debug.LogError("Error in { RobberInfo.cs } : call to SetArrestRecordFromString failed due to improperly formatted string!");
		}
		
	}
	
	
	public void UpdateArrestRecord()
	{
		// Counts arrests per active borough, starting at 1 the first time a borough is seen.
		string boroughName     = BoroughSelect.GetActiveBoroughName();
		
		if(!ArrestRecord.ContainsKey(boroughName))
		{
			ArrestRecord.Add(boroughName, 1);
		}
		else
		{
			ArrestRecord[boroughName]++;
		}
	}
}
