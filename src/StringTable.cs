using System.Collections.Generic;
using System.IO;

/// <summary>
/// Localised strings by key, from the StringTable.txt data file shipped with the scripts: one
/// KEY=value per line, # starts a comment line.
/// </summary>
public class StringTable
{
	private const string DATA_FILE = "StringTable.txt";

	private Dictionary<string, string> m_strings;

	/// <summary>
	/// Null for an unknown key, so callers can fall back.
	/// </summary>
	public string GetValue(string key)
	{
		if (m_strings == null)
		{
			Load();
		}

		string value;
		if (key != null && m_strings.TryGetValue(key, out value))
		{
			return value;
		}
		return null;
	}

	private void Load()
	{
		m_strings = new Dictionary<string, string>();
		using (StreamReader reader = new StreamReader(typeof(StringTable).Assembly.GetManifestResourceStream(DATA_FILE)))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				int split = line.IndexOf('=');
				if (split > 0 && !line.StartsWith("#"))
				{
					m_strings[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
				}
			}
		}
	}
}
