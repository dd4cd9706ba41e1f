// Stand-in for NGUI's Localization: the table of the current language, loaded from the text asset the language is named by
// (a Resources path such as "Localization/English": lines "KEY = text"). The language takes the asset's name ("English");
// a language with no asset has an empty table. Get gives back the key itself when the table has no text for it.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	private static string _language;
	private static Dictionary<string, string> _table = new Dictionary<string, string>();
	private static List<string> _knownLanguages = new List<string>();

	public static string language
	{
		get { return _language; }
		set
		{
			string name = value == null ? "" : value.Substring(value.LastIndexOf('/') + 1);
			if (name.Length == 0)
				return;

			_language = name;
			_table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load(value) as TextAsset;
			if (asset != null)
			{
				foreach (string line in asset.text.Split('\n'))
				{
					int eq = line.IndexOf('=');
					if (eq > 0 && !line.StartsWith("//"))
						_table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
				}
			}
			if (!_knownLanguages.Contains(name))
				_knownLanguages.Add(name);
		}
	}

	public static string[] knownLanguages
	{
		get { return _knownLanguages.ToArray(); }
	}

	public static string Get(string key)
	{
		string text;
		return key != null && _table.TryGetValue(key, out text) ? text : key;
	}
}
