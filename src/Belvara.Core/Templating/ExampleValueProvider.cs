/*
 * Produces example values for template fields: a random primitive from Bogus, or a template
 * expression pointing at a faker script member whose name matches the field.
 * GetTemplatedExampleValue tries the cache first, then the renamed field name mapped through
 * Synonyms, then a known suffix, and falls back to random words. Both name lookups search the
 * faker object tree through TryFindMember.
 */
using System.Diagnostics.CodeAnalysis;
using Bogus;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Templating;
using Belvara.Core.Templating.ScribanBelvaraApi;
using Scriban.Runtime;

namespace Belvara.Core.Templating;

public class ExampleValueProvider : IExampleValueProvider
{
	private readonly ScribanFakerApiProvider _fakerApiProvider;
	private readonly Faker _faker;

	/// <summary>
	/// Holds only expressions that were found, keyed by original, normalized and suffix names.
	/// Random fallbacks are not stored, so an unmatched name gets new words on each call.
	/// </summary>
	private readonly IDictionary<string, string> _fakerCache =
		new Dictionary<string, string>();

	public ExampleValueProvider(ScribanFakerApiProvider fakerApiProvider, Faker faker)
	{
		this._fakerApiProvider = fakerApiProvider;
		this._faker = faker;
	}

	/// <summary>
	/// Looked up with the renamed name, so "given_name" is searched as "first_name". Names not
	/// listed here are searched unchanged.
	/// </summary>
	private static readonly IReadOnlyDictionary<string, string> Synonyms =
		new Dictionary<string, string>
		{
			["given_name"] = "first_name",
			["name"] = "last_name",
			["family_name"] = "last_name",
			["phone"] = "phone_number",
			["id"] = "uuid",
			["street"] = "street_name",
			["postal_code"] = "zip_code",
			["email"] = "example_email",
			["e_mail"] = "example_email"
		};

	/// <summary>
	/// Matched case-insensitively against the end of the field name. For example, "customerId" ends
	/// with "id" and is searched as "uuid".
	/// </summary>
	private static readonly IReadOnlyDictionary<string, string> SuffixFakerMappings =
		new Dictionary<string, string>
		{
			["id"] = "uuid",
			["number"] = "ushort"
		};

	public T GetRandomItem<T>(IEnumerable<T> items)
	{
		return this._faker.PickRandom(items);
	}

	/// <summary>
	/// Numbers fall between 1 and 1000, except SByte and Byte, which use their full range. Strings
	/// are one to three words. Each arm yields exactly T's type, so the final unboxing cast
	/// succeeds; any other type code throws.
	/// </summary>
	public T GetExampleValue<T>()
	{
		object value = Type.GetTypeCode(typeof(T)) switch
		{
			TypeCode.Int32 => this._faker.Random.Int(1, 1000),
			TypeCode.String => this._faker.Random.Words(this._faker.Random.Int(1, 3)),
			TypeCode.Boolean => this._faker.Random.Bool(),
			TypeCode.Double => this._faker.Random.Double(1, 1000),
			TypeCode.Single => this._faker.Random.Float(1, 1000), // C# aliases float to Single, so we explicitly use Single here
			TypeCode.UInt16 => this._faker.Random.UShort(1, 1000),
			TypeCode.UInt32 => this._faker.Random.UInt(1, 1000),
			TypeCode.UInt64 => this._faker.Random.ULong(1, 1000),
			TypeCode.SByte => this._faker.Random.SByte(),
			TypeCode.Byte => this._faker.Random.Byte(),
			TypeCode.Int16 => this._faker.Random.Short(1, 1000),
			TypeCode.Int64 => this._faker.Random.Long(1, 1000),
			_ => throw new ArgumentException($"Type {typeof(T)} is not supported")
		};

		return (T)value;
	}

	public string GetTemplatedExampleValue(string? fieldName)
	{
		if (fieldName is null)
		{
			return this.GetExampleValue<string>();
		}

		if (this._fakerCache.TryGetValue(fieldName, out var cachedValue))
		{
			return cachedValue;
		}

		if (this.TryGetNormalizedFieldNameFakerExpression(fieldName, out var expression))
		{
			return expression;
		}

		if (this.TryGetSuffixedFieldNameFakerExpression(fieldName, out expression))
		{
			return expression;
		}

		return this.GetExampleValue<string>();
	}

	private bool TryGetNormalizedFieldNameFakerExpression(
		string fieldName,
		[NotNullWhen(true)] out string? expression)
	{
		// Scriban's standard renamer turns, for example, "FirstName" into "first_name" before the
		// synonym mapping.
		var normalized = ScribanObjectBuilder.Rename(fieldName);
		normalized = Synonyms.GetValueOrDefault(normalized, normalized);

		if (this._fakerCache.TryGetValue(normalized, out expression))
		{
			this._fakerCache[fieldName] = expression;
			return true;
		}

		if (!this.TryBuildFakerExpressionOrValue(normalized, out expression))
		{
			return false;
		}

		// Stored under both names, so either spelling hits the first cache check in
		// GetTemplatedExampleValue next time.
		this._fakerCache[fieldName] = this._fakerCache[normalized] = expression;

		return true;
	}

	private bool TryGetSuffixedFieldNameFakerExpression(
		string fieldName,
		[NotNullWhen(true)] out string? expression)
	{
		var suffix = SuffixFakerMappings
			.FirstOrDefault(kvp => fieldName.EndsWith(kvp.Key, StringComparison.OrdinalIgnoreCase))
			.Value;

		if (string.IsNullOrWhiteSpace(suffix))
		{
			expression = null;
			return false;
		}

		if (this._fakerCache.TryGetValue(suffix, out expression))
		{
			this._fakerCache[fieldName] = expression;
			return true;
		}

		if (!this.TryBuildFakerExpressionOrValue(suffix, out expression))
		{
			return false;
		}

		this._fakerCache[fieldName] = this._fakerCache[suffix] = expression;
		return true;
	}

	private bool TryBuildFakerExpressionOrValue(
		string fieldName,
		[NotNullWhen(true)] out string? expression)
	{
		// The root is the faker provider's script name and TryFindMember pushes the rest of the
		// path. Reversing the stack then gives, for example, "{{ root.section.uuid }}".
		var memberAccessPath = new Stack<string>();
		memberAccessPath.Push(ScribanKeyScriptNames.GetScriptName(this._fakerApiProvider.ScribanKey));

		if (!this.TryFindMember(memberAccessPath, fieldName, this._fakerApiProvider.ScribanObject))
		{
			expression = null;
			return false;
		}

		expression = ScribanObjectBuilder.BuildTemplateExpression(memberAccessPath);
		return true;
	}

	/// <summary>
	/// Searches depth-first. A direct hit must be a string or a function with no required
	/// parameters, so the expression needs no arguments. Otherwise each nested script object is
	/// searched: its name is pushed before recursing and popped if that branch fails, so on success
	/// the stack holds exactly the path to the match.
	/// </summary>
	private bool TryFindMember(Stack<string> memberAccessPath, string memberName, IScriptObject obj)
	{
		if (obj.TryGetValue(memberName, out var v)
		    && v is string or DelegateCustomFunction { RequiredParameterCount: 0 })
		{
			memberAccessPath.Push(memberName);
			return true;
		}

		var memberNames = obj.GetMembers();
		foreach (var member in memberNames)
		{
			if (!obj.TryGetValue(member, out var o)
			    || o is not IScriptObject scriptObjectMember)
			{
				continue;
			}

			memberAccessPath.Push(member);
			if (this.TryFindMember(memberAccessPath, memberName, scriptObjectMember))
			{
				return true;
			}

			memberAccessPath.Pop();
		}

		return false;
	}
}
