using System;

/// <summary>
/// Class to store basic information about each borough's statistical properties.
/// Currently used to super-impose bail information on the Map (when entered the values must be hard-coded)
/// but this should be refactored in the future if they are to be variously used.
/// </summary>
public class BoroughBailInformation
{
    public BoroughBailInformation(string data) {
        // Sets the information based on a string passed in via .SetFromString
        this.SetFromString(data);
    }

    public int AccompliceJailTime { get; private set; }
    public int BaseBailCost { get; private set; }
    public int InterestRate { get; private set; }
    public int LeaderJailTime { get; private set; }
    public string BoroughName { get; private set; }

    /// <summary>
    /// Each comma separated entry keeps the text after its first colon, so "Bail: 500" gives "500";
    /// an entry with no colon is kept whole.
    /// </summary>
    String[] ParseValuesFromString(string data) {
        String[] splitValues = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        String[] returnValues = new string[splitValues.Length];

        for(int i = 0; i < returnValues.Length; i++) {
            int begIndx = splitValues[i].IndexOf(':') + 1;
            returnValues[i] = splitValues[i].Substring(begIndx).Trim();
        }

        return returnValues;
    }

    /// <summary>
    /// Sets values based on a string. Method is constructed to only work on appropriately formatted strings.
    /// </summary>
    public bool SetFromString(string data) {
        bool success = true;

        try {
            // Expects at least five fields in order: name, base bail, interest, accomplice jail
            // time, leader jail time.
            var parsedString = ParseValuesFromString(data);

            this.BoroughName = parsedString[0];
            this.BaseBailCost = int.Parse(parsedString[1]);
            this.InterestRate = int.Parse(parsedString[2]);
            this.AccompliceJailTime = int.Parse(parsedString[3]);
            this.LeaderJailTime = int.Parse(parsedString[4]);
        } catch {
            UnityEngine.Debug.LogError("Error in { BoroughBailInformation.cs } : call to SetFromString failed due to improperly formatted string!");
            success = false;
        }

        return success;
    }
}
