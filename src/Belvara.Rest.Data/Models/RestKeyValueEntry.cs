/*
 * Key/value pair with an Ignored flag, used for headers, query, path and form parameters. The two
 * Deconstruct overloads let loops unpack either (key, value, ignored) or just (key, value).
 */
using System.Text.Json.Serialization;

namespace Belvara.Rest.Data.Models;

public class RestKeyValueEntry
{
	public string Key { get; set; } = string.Empty;

	public string Value { get; set; } = string.Empty;

	/// <summary>
	/// Ignored is omitted from JSON when it is false, so only disabled entries write the flag. A
	/// missing flag deserializes back to false.
	/// </summary>
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public bool Ignored { get; set; }

	// Required for deconstructing in foreach-loops
	public void Deconstruct(out string key, out string value, out bool ignored)
	{
		key = Key;
		value = Value;
		ignored = Ignored;
	}

	public void Deconstruct(out string key, out string value)
	{
		key = Key;
		value = Value;
	}
}
