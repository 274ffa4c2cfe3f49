/*
 * Loads a tab-separated string table from Resources for one language into a static dictionary,
 * lazily on first lookup or again on a language change. The header row lists the key column, the
 * language columns and a final END column. Each data row is read as a key, the chosen language's
 * cell, and the rest of the row skipped. Values containing braces are then expanded, with {Key}
 * replaced by another entry and {n} by a newline, over at most five passes. GetString falls back
 * to the ID itself, and ChangeLanguage reparses and makes scene text retranslate.
 */
using System.Collections.Generic;
using UnityEngine;

public class StringTranslator
{
	/// <summary>
	/// When null, ParseStrings fills it with the system language name in lower case.
	/// </summary>
	public static string			  currentLanguage	  = null;
	public static List<string>		  languages;

	private static List<string>		  mPlatformDependentStrings = new List<string>();
	/// <summary>
	/// Keys whose upper-case form contains one of these tags are collected as platform dependent.
	/// </summary>
	private static List<string>		  mPlatformDependentTags	= new List<string>() { "_TOUCH" };
	private static bool               bOverwriteOriginalString  = false;

    private static Dictionary<string, string>	m_stringTable = null;

    public static string GetString(string stringID) 
	{
        if (m_stringTable == null)
        {
            ParseStrings();
        }

        // If parsing stopped on an error, the table is an empty dictionary, so every ID is
        // returned unchanged and no reparse is attempted.
        if (m_stringTable.ContainsKey(stringID))
        {         
            return m_stringTable[stringID];
        }

        return stringID;
    }

    public static void ChangeLanguage(string newLang ) 
	{
        if (newLang != currentLanguage) {
            currentLanguage = newLang;
            // The table must be cleared first, because ParseStrings returns early while a table
            // exists.
            m_stringTable = null;
            ParseStrings();

            // Every TranslateText in the scene re-reads its string from the new table.
            TranslateText[] texts = Object.FindObjectsOfType<TranslateText>();
            for (int i = 0; i < texts.Length ; i++) {
                texts[i].Retranslate();
            }

            SetBoroughContent setBoroughContent = Object.FindObjectOfType<SetBoroughContent>();
            if (setBoroughContent != null)
            {
                setBoroughContent.DoAction();
            }
        }
    }

    public static void ParseStrings() 
	{
		if (currentLanguage == null)
		{
			currentLanguage = Application.systemLanguage.ToString().ToLower();
		}

		if (m_stringTable != null)
		{
			return;
		}

		m_stringTable = new Dictionary<string, string>();
		string lang = currentLanguage;
		
		TextAsset stringsAsset = Resources.Load("TextAssets/Strings", typeof(TextAsset)) as TextAsset;
		char [] charText = stringsAsset.text.ToCharArray();
		
		int languageID = 0;

		// The header row minus its first cell (the key column) and its last cell (END) gives the
		// lower-cased language list.
		languages = new List<string>(stringsAsset.text.Substring(0, stringsAsset.text.IndexOf('\n')).Split('\t'));
		languages.RemoveAt(0);
		languages.RemoveAt(languages.Count-1);

		for (int i = 0; i < languages.Count; ++i)
		{
			languages[i] = languages[i].ToLower();
		}

		int textLength = charText.Length;
		int cID = 0;
		
		// Debug builds first check the whole file: an empty cell (two adjacent tabs) anywhere, or
		// a first row whose last cell is not end, logs an error and leaves the table empty.
		if (Debug.isDebugBuild)
		{
			cID++;

			bool endFound = false;
			int lineStart = 0;
			// Starts at index 1 and stops before the last character so prev and next stay in
			// range.
			for (int tid = textLength - 1; cID < tid; ++cID)
			{
				char prev = charText[cID - 1];
				char current = charText[cID];
				char next = charText[cID + 1];

				if (current == '\t' && next == '\t')
				{
					Debug.LogError("STRING ERROR! Not all words have translation! Please add dummy values if the translation is unkonwn,Or a space if you want to leave it blank. Not parsing any strings!");
					return;
				}

				if (prev == '\t')
				{
					lineStart = cID;
				}

				if (!endFound && current < 16 && current != '\t')
				{
					string currentLine = new string(charText, lineStart, cID - lineStart);
					currentLine = currentLine.ToLower();

					if (string.Compare(currentLine, "end") != 0)
					{
						Debug.LogError("STRING ERROR! String file should contain and END category with all empty fields! Not parsing any strings!");
						return;
					}
					endFound = true;
				}			
			}
			cID = 0;
		}

		int lineNo = 0;
		int tabStart = 0;
		int tabCount = 0;

		// Walks the header cell by cell; any character below 16 (tab, newline, carriage return)
		// ends a cell.
		for (; cID < textLength; ++cID)
		{
			char currentChar = charText[cID];
			
			if (currentChar < 16)
			{
				tabCount = cID - tabStart;
				string currentLine = new string(charText, tabStart, tabCount);
				currentLine = currentLine.ToLower();
				
				// The header scan stops at the END cell, leaving cID on the character that ends
				// it.
				if (string.Compare(currentLine, "end") == 0)
				{
					break;
				}
				
				// languageID is the column among the language columns: the key column is cell 0,
				// so a match in cell 3 gives 2. If no cell matches, languageID stays 0 and the
				// first language is used.
				if (currentLine == lang)
				{
					languageID = lineNo - 1;
				}
				
				tabStart = cID + 1;
				lineNo++;
			}
		}

		// lineNo stays 0 only when the very first cell is end.
		if (lineNo == 0)
		{
			Debug.LogError("Strings file Does not contain any languages! Not Parsing any strings!");
			return;
		}

		List<string> stringsWithInnerStrings = new List<string>();

		// Skips the line break after the header so cID sits on the first key.
		while (cID < textLength && charText[cID] < 16)
		{
			cID++;
        }

		while (cID < textLength)
		{
            // Get dict key
            tabStart = cID;
			while(charText[cID] != '\t')
			{
				cID++;
			}
			
			tabCount = cID - tabStart;
            string nCurKey = new string(charText, tabStart, tabCount);

		    // Check whether the string is platform dependent
		    if (IsPlatformDependentID(nCurKey))
		    {
		        mPlatformDependentStrings.Add(nCurKey);
		    }

			cID++;

			int langIndex = 0;

			// Skips languageID more tabs to reach the chosen language's cell.
			while (langIndex < languageID)
			{
				if (charText[cID] == '\t')
				{
					langIndex++;
				}
				cID ++;
			}
			
			bool hasInnerStrings = false;
			int innerStringCharacterCount = 0;
			tabStart = cID;
			
			while (charText[cID] != '\t')
			{
				// A quote not followed by another quote is dropped; in a doubled quote the first
				// is kept and the second dropped. Example: "a ""b"" c" becomes a "b" c.
				if (charText[cID] == '\"' && charText[cID+1] != '"')
				{
					innerStringCharacterCount++;
				}
				
				if (charText[cID] == '{')
				{
					hasInnerStrings = true;
				}
				
				cID ++;
			}
			
			tabCount = cID - tabStart;
			
			// Sized by subtracting exactly the quotes counted above, which the copy loop drops by
			// the same test.
			char [] sChar = new char[ tabCount - innerStringCharacterCount];
			int tabEnd = (tabStart + tabCount);
			int charArrayIndex = 0;
			
            // Get actual string value
            for (cID = tabStart; cID < tabEnd; ++cID) 
			{
				char c = charText[cID];
				if (c != '\"' || charText[cID+1] == '\"')
				{
					sChar[charArrayIndex] = c;
					charArrayIndex++;
				}
			}
			
			m_stringTable[nCurKey] = new string(sChar);
			
			if (hasInnerStrings == true)
			{
				stringsWithInnerStrings.Add(nCurKey);
			}
			
			// Every row is expected to end with a tab followed by a line break; the cells after
			// the chosen language are skipped up to that point.
			while (!(charText[cID] == '\t' && charText[cID+1] < 16))
			{
				cID++;
			}
			
			while (cID < textLength && charText[cID] < 16)
				cID++;
		}
		
		// Brace expansion runs only over values that contained '{', at most five passes deep.
		TranslateStrings(ref stringsWithInnerStrings, 0, 5);

        ReplacePlatformDependentIDs();
	}
	
	/// <summary>
	/// Each pass replaces {Key} with the table value of Key (never the value's own key) and {n} or
	/// {N} with a newline; braces around unknown keys stay as they are. Scanning resumes after the
	/// inserted text, so braces brought in by a replacement are left for the next pass, which
	/// receives only the strings where that happened.
	/// </summary>
	private static void TranslateStrings(ref List<string> stringList, int currentRecursiveDepth = 0, int maxRecursiveDepth = 5)
	{
		if (currentRecursiveDepth >= maxRecursiveDepth)
		{
			return;
		}
		List<int> leftIndexQueue = new List<int>();
		List<int> openIndexQueue = new List<int>();
		List<int> translatedWithInnerStrings = new List<int>();
		
		for (int i = 0; i < stringList.Count;  i++)
		{
			string stringValue = m_stringTable[stringList[i]];
			
			int openIndexCounter = 0;

			for (int j = 0; j < stringValue.Length; j++)
			{
				if (stringValue[j] == '{')
				{
					// leftIndexQueue holds each '{' position, and openIndexQueue holds indexes
					// into it for braces still open, so a '}' closes the most recent open '{'.
					leftIndexQueue.Add (j);
					openIndexQueue.Add(openIndexCounter ++);
				}
				
				if (stringValue[j] == '}')
				{
					int k = openIndexQueue.Count - 1;
					// A '}' with no open '{' is ignored.
					if (k >= 0)
					{
						int startIndex = leftIndexQueue[openIndexQueue [k]];
						int lastIndex = j;
						
						string subString = stringValue.Substring(startIndex+1, lastIndex-startIndex-1);
						
						if (m_stringTable.ContainsKey(subString) && stringList[i] != subString)
						{
							string inString = m_stringTable[subString];
							
							if (inString.Contains ("{") && !translatedWithInnerStrings.Contains(i))
							{
								translatedWithInnerStrings.Add(i);
							}
							
							stringValue = stringValue.Remove(startIndex, lastIndex-startIndex+1);
							stringValue = stringValue.Insert(startIndex, inString);
							
							for (int idx = 0; idx < leftIndexQueue.Count; ++idx)
							{
								if (leftIndexQueue[idx] > j)
								{
									leftIndexQueue[idx] += inString.Length;
								}
							}
							
							// Puts j on the last inserted character so the loop's increment
							// continues just after it.
							j = startIndex + (inString.Length - 1);
						}
						else if (subString.ToUpper() == "N") //Handle newline
						{
							string newLine = "\n";
							
							stringValue = stringValue.Remove(startIndex, lastIndex-startIndex+1);
							stringValue = stringValue.Insert(startIndex, newLine);
							
							for (int idx = 0; idx < leftIndexQueue.Count; ++idx)
							{
								if (leftIndexQueue[idx] > j)
								{
									leftIndexQueue[idx] += newLine.Length;
								}
							}
							j = startIndex;
						}
						// The open brace is closed whether or not the content was replaced.
						openIndexQueue.RemoveAt(k);
					}
				}
			}
			m_stringTable[stringList[i]] = stringValue;
			leftIndexQueue.Clear();
			openIndexQueue.Clear();
		}
		
		if (translatedWithInnerStrings.Count != 0)
		{
			translatedWithInnerStrings.Sort();
			int currentOffset = 0, innerListIndex = 0;
			// Keeps only the entries at the recorded indexes. Example: list A, B, C, D with
			// indexes 1 and 3 removes A and C, leaving B and D.
			for (int i = 0; i < stringList.Count; )
			{
				if (i != (translatedWithInnerStrings[innerListIndex] - currentOffset))
				{
					stringList.RemoveAt(i);
					currentOffset++;
				}
				else
				{
					i++;
					innerListIndex ++;
					if (innerListIndex >= translatedWithInnerStrings.Count)
					{
						break;
					}
				}
			}
			
			TranslateStrings(ref stringList, ++currentRecursiveDepth, maxRecursiveDepth);
		}
	}

    /// <summary>
    /// The test is a substring match on the upper-cased ID, so the tag may appear anywhere in the
    /// key.
    /// </summary>
    private static bool IsPlatformDependentID(string ID)
    {
        foreach (var tag in mPlatformDependentTags)
        {
            if (ID.ToUpper().Contains(tag))
            {
                return true;
            }
        }
        return false;
    }

    private static void ReplacePlatformDependentIDs()
    {
        // With more than one tag nothing is replaced.
        if (mPlatformDependentTags.Count > 1)
        {
            // Tags of more than 1 is not supported yet
            bOverwriteOriginalString = false;
            return;
        }

        string modifiedStringID = string.Empty;

        foreach (var tag in mPlatformDependentTags)
        {
            foreach (var stringID in mPlatformDependentStrings)
            {
                if (bOverwriteOriginalString)
                {
                    // Override the original string
                    int tagIndex = stringID.Length - tag.Length;
                    if (tagIndex <= 0)
                    {
                        Debug.LogError("Error in { StringTranslator.cs }. Found platform specific tag without accompanying string ID!");
                    }
                    else
                    {
                        modifiedStringID = stringID.Remove(tagIndex, tag.Length);
                        if (m_stringTable.ContainsKey(modifiedStringID))
                        {
                            m_stringTable[modifiedStringID] = m_stringTable[stringID];
                        }
                        else
                        {
                            m_stringTable.Add(modifiedStringID, m_stringTable[stringID]);
                        }
                    }
                }
            }
        }
    }   
}
