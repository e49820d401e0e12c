using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

// NProfileTable
//
// Typed key-value table (string, int, float, bool) that the profiles write their values into.
// Serialize turns the whole table into one line of text for a single PlayerPrefs string;
// Deserialize reads that text back. Text that is empty, null or damaged gives an empty table.
//
// Layout: "NPT1;" then one "t:key:value;" entry per key (t is s, i, f or b). Keys and values
// escape '\', ':', ';', CR and LF, so any string round-trips and the text never holds a line break.
public class NProfileTable
{
	private const string HEADER = "NPT1;";

	private Dictionary<string, object> mValues;

	public NProfileTable()
	{
		mValues = new Dictionary<string, object>();
	}

	#region getters and setters

	// A missing key, or a key stored under another type, gives the default.
	public string GetString(string key, string defaultValue = null)
	{
		object value;
		if (mValues.TryGetValue(key, out value) && value is string)
		{
			return (string)value;
		}
		return defaultValue;
	}

	public int GetInt(string key, int defaultValue)
	{
		object value;
		if (mValues.TryGetValue(key, out value) && value is int)
		{
			return (int)value;
		}
		return defaultValue;
	}

	public float GetFloat(string key, float defaultValue)
	{
		object value;
		if (mValues.TryGetValue(key, out value) && value is float)
		{
			return (float)value;
		}
		return defaultValue;
	}

	public bool GetBool(string key, bool defaultValue)
	{
		object value;
		if (mValues.TryGetValue(key, out value) && value is bool)
		{
			return (bool)value;
		}
		return defaultValue;
	}

	// A null string removes the key, so the next get returns its default.
	public void SetString(string key, string value)
	{
		if (value == null)
		{
			mValues.Remove(key);
		}
		else
		{
			mValues[key] = value;
		}
	}

	public void SetInt(string key, int value)
	{
		mValues[key] = value;
	}

	public void SetFloat(string key, float value)
	{
		mValues[key] = value;
	}

	public void SetBool(string key, bool value)
	{
		mValues[key] = value;
	}

	#endregion

	#region serialization

	public string Serialize()
	{
		StringBuilder sb = new StringBuilder(HEADER);
		foreach (KeyValuePair<string, object> pair in mValues)
		{
			object value = pair.Value;
			char type;
			string text;
			if (value is int)
			{
				type = 'i';
				text = ((int)value).ToString(CultureInfo.InvariantCulture);
			}
			else if (value is float)
			{
				type = 'f';
				text = ((float)value).ToString("R", CultureInfo.InvariantCulture);
			}
			else if (value is bool)
			{
				type = 'b';
				text = ((bool)value) ? "1" : "0";
			}
			else
			{
				type = 's';
				text = (string)value;
			}
			sb.Append(type).Append(':').Append(Escape(pair.Key)).Append(':').Append(Escape(text)).Append(';');
		}
		return sb.ToString();
	}

	// Replaces the whole table. On any fault the table is left empty.
	public void Deserialize(string serial)
	{
		mValues.Clear();
		if (string.IsNullOrEmpty(serial) || !serial.StartsWith(HEADER, StringComparison.Ordinal))
		{
			return;
		}

		Dictionary<string, object> values = new Dictionary<string, object>();
		string[] entries = serial.Substring(HEADER.Length).Split(';');
		// The text ends with ';', so the last piece is always empty.
		for (int i = 0; i < entries.Length - 1; ++i)
		{
			string[] parts = entries[i].Split(':');
			if (parts.Length != 3 || parts[0].Length != 1)
			{
				return;
			}
			string key = Unescape(parts[1]);
			string text = Unescape(parts[2]);
			if (key == null || text == null)
			{
				return;
			}

			object value = null;
			switch (parts[0][0])
			{
			case 's':
				value = text;
				break;
			case 'i':
				int intValue;
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
				{
					value = intValue;
				}
				break;
			case 'f':
				float floatValue;
				if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
				{
					value = floatValue;
				}
				break;
			case 'b':
				if (text == "1" || text == "0")
				{
					value = (text == "1");
				}
				break;
			}
			if (value == null)
			{
				return;
			}
			values[key] = value;
		}

		mValues = values;
	}

	private static string Escape(string text)
	{
		StringBuilder sb = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			switch (c)
			{
			case '\\': sb.Append("\\\\"); break;
			case ':': sb.Append("\\c"); break;
			case ';': sb.Append("\\s"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			default: sb.Append(c); break;
			}
		}
		return sb.ToString();
	}

	// Returns null on a broken escape.
	private static string Unescape(string text)
	{
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c != '\\')
			{
				sb.Append(c);
				continue;
			}
			if (++i >= text.Length)
			{
				return null;
			}
			switch (text[i])
			{
			case '\\': sb.Append('\\'); break;
			case 'c': sb.Append(':'); break;
			case 's': sb.Append(';'); break;
			case 'n': sb.Append('\n'); break;
			case 'r': sb.Append('\r'); break;
			default: return null;
			}
		}
		return sb.ToString();
	}

	#endregion
}
