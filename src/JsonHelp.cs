/*
 * Appends object members one at a time to a caller's builder; the caller writes the braces and
 * passes one wrotePrevious flag, false before the first member, which Key sets so each later
 * member gets its separator.
 */
using System.Globalization;
using System.Text;

/// <summary>
/// Writes one member of a JSON object, "key":value, with ", " before it when a member was
/// written before.
/// </summary>
public static class JsonHelp
{
	public static void Append(StringBuilder builder, string key, string value, ref bool wrotePrevious)
	{
		Key(builder, key, ref wrotePrevious);
		if (value == null)
			builder.Append("null");
		else
			Quote(builder, value);
	}

	public static void Append(StringBuilder builder, string key, long value, ref bool wrotePrevious)
	{
		Key(builder, key, ref wrotePrevious);
		// Invariant culture keeps digits plain, so -1200 is written as -1200 whatever the
		// machine's culture.
		builder.Append(value.ToString(CultureInfo.InvariantCulture));
	}

	public static void Append(StringBuilder builder, string key, bool value, ref bool wrotePrevious)
	{
		Key(builder, key, ref wrotePrevious);
		builder.Append(value ? "true" : "false");
	}

	private static void Key(StringBuilder builder, string key, ref bool wrotePrevious)
	{
		if (wrotePrevious)
			builder.Append(", ");
		wrotePrevious = true;
		Quote(builder, key);
		builder.Append(':');
	}

	private static void Quote(StringBuilder builder, string text)
	{
		builder.Append('"');
		foreach (char c in text)
		{
			if (c == '"' || c == '\\')
				builder.Append('\\').Append(c);
			else if (c < ' ')
				builder.Append("\\u").Append(((int)c).ToString("x4"));
			else
				builder.Append(c);
		}
		builder.Append('"');
	}
}
