// Stand-in for the UI toolkit's Localization: texts by key from the "Localization" text asset, a CSV whose
// first line is KEY and the language names, then a key and its texts a line; quoted fields may hold
// commas, doubled quotes and line breaks.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static string[] mLanguages;
	static Dictionary<string, string[]> mTexts;
	static int mIndex;

	// The selected language; a name the file lacks (such as "") selects the file's first.
	public static string language
	{
		get { return Load() ? mLanguages[mIndex] : ""; }
		set
		{
			if (Load()) mIndex = Math.Max(0, Array.IndexOf(mLanguages, value));
		}
	}

	// The key's text in the selected language, or the key itself when it has none.
	public static string Get(string key)
	{
		string[] texts;
		if (Load() && mTexts.TryGetValue(key, out texts) && mIndex < texts.Length && texts[mIndex] != "")
		{
			return texts[mIndex];
		}
		return key;
	}

	public static bool Exists(string key)
	{
		return Load() && mTexts.ContainsKey(key);
	}

	static bool Load()
	{
		if (mTexts != null) return true;
		var asset = Resources.Load("Localization") as TextAsset;
		if (asset == null) return false;
		var rows = ReadCsv(asset.text);
		mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		mTexts = new Dictionary<string, string[]>();
		for (int i = 1; i < rows.Count; i++)
		{
			if (rows[i][0] != "") mTexts[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ToArray();
		}
		return true;
	}

	static List<List<string>> ReadCsv(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',' || c == '\n')
			{
				row.Add(field.ToString());
				field.Clear();
				if (c == '\n')
				{
					rows.Add(row);
					row = new List<string>();
				}
			}
			else if (c != '\r' && c != '\uFEFF') field.Append(c);
		}
		row.Add(field.ToString());
		rows.Add(row);
		return rows;
	}
}
