using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads a comma-separated text asset from Resources. The first row holds the column names, and
/// every later row becomes a dictionary from column name to cell text. Cells hold no commas (lists
/// inside a cell are split by ';').
/// </summary>
public class CSVReader
{
	/// <summary>
	/// Blank lines are skipped. A short row gets empty strings for its missing columns, so every
	/// row has every key of the header; cells past the header are dropped. A missing asset logs an
	/// error and gives an empty list.
	/// </summary>
	public static List<Dictionary<string, string>> ReadCSVFile(string resourcePath)
	{
		List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();

		TextAsset asset = Resources.Load(resourcePath, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("CSVReader: no text asset at " + resourcePath);
			return result;
		}

		string[] lines = asset.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (lines.Length == 0)
		{
			return result;
		}

		string[] header = lines[0].Split(',');
		for (int r = 1; r < lines.Length; ++r)
		{
			string[] row = lines[r].Split(',');
			Dictionary<string, string> entry = new Dictionary<string, string>();
			for (int c = 0; c < header.Length; ++c)
			{
				entry.Add(header[c], c < row.Length ? row[c] : string.Empty);
			}
			result.Add(entry);
		}

		return result;
	}
}
