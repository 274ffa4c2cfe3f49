using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads a comma-separated text asset from Resources. The first row holds the column names, and
/// every later row becomes a dictionary from column name to cell text. A cell may be quoted to
/// hold commas, line breaks or doubled quotes ("a ""b"", c" reads as a "b", c).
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

		List<List<string>> rows = SplitRows(asset.text);
		if (rows.Count == 0)
		{
			return result;
		}

		List<string> header = rows[0];
		for (int i = 0; i < header.Count; ++i)
		{
			header[i] = header[i].Trim();
		}

		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			Dictionary<string, string> entry = new Dictionary<string, string>();

			for (int c = 0; c < header.Count; ++c)
			{
				// Later columns of the same name are ignored, so the first one wins.
				if (header[c].Length == 0 || entry.ContainsKey(header[c]))
				{
					continue;
				}
				entry.Add(header[c], c < row.Count ? row[c] : string.Empty);
			}

			result.Add(entry);
		}

		return result;
	}

	/// <summary>
	/// Splits the text into rows of cells. Both "\n" and "\r\n" end a row outside quotes.
	/// </summary>
	static List<List<string>> SplitRows(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool inQuotes = false;
		bool rowHasText = false;

		// A leading byte order mark would otherwise become part of the first column name.
		int start = (text.Length > 0 && text[0] == '\uFEFF') ? 1 : 0;

		for (int i = start; i < text.Length; ++i)
		{
			char c = text[i];

			if (inQuotes)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						cell.Append('"');
						++i;
					}
					else
					{
						inQuotes = false;
					}
				}
				else
				{
					cell.Append(c);
				}
				continue;
			}

			if (c == '"')
			{
				inQuotes = true;
				rowHasText = true;
			}
			else if (c == ',')
			{
				row.Add(cell.ToString());
				cell.Length = 0;
				rowHasText = true;
			}
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					++i;
				}
				EndRow(rows, ref row, cell, rowHasText);
				rowHasText = false;
			}
			else
			{
				cell.Append(c);
				rowHasText = true;
			}
		}

		EndRow(rows, ref row, cell, rowHasText);
		return rows;
	}

	static void EndRow(List<List<string>> rows, ref List<string> row, StringBuilder cell, bool rowHasText)
	{
		if (rowHasText)
		{
			row.Add(cell.ToString());
			rows.Add(row);
			row = new List<string>();
		}
		cell.Length = 0;
	}
}
