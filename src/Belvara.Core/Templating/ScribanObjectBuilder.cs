/*
 * Static helpers that turn names into Scriban access paths and "{{ ... }}" expressions. They also
 * apply Scriban's standard member renaming and slugification, and expose an object's methods as
 * script functions.
 */
using System.Reflection;
using Belvara.Common.Utils;
using Belvara.Core.Extensions;
using Belvara.Core.Models.Templating;
using Scriban.Runtime;

namespace Belvara.Core.Templating;

internal static class ScribanObjectBuilder
{
	private const string TemplatePrefix = "{{";
	private const string TemplateSuffix = "}}";

	private const char ObjectAccessorSeparator = '.';

	/// <summary>
	/// A stack enumerates top first, so reversing it yields the path root first; pushing a, b, c
	/// gives "a.b.c".
	/// </summary>
	internal static string ObjectAccessPath(Stack<string> names)
	{
		return string.Join(ObjectAccessorSeparator, names.Reverse());
	}

	internal static string ObjectAccessPath(params string[] names)
	{
		// Null or empty parts are dropped, so ("env", "", "host") gives "env.host".
		return string.Join(ObjectAccessorSeparator, names.Where(x => !string.IsNullOrEmpty(x)));
	}

	internal static string BuildTemplateExpression(Stack<string> names)
	{
		return $"{TemplatePrefix} {ObjectAccessPath(names)} {TemplateSuffix}";
	}

	internal static string Slugify(string name)
	{
		return TextUtils.Slugify(name, '_');
	}

	internal static string Rename(string fieldName)
	{
		return StandardMemberRenamer.Rename(fieldName);
	}

	internal static string Rename(MemberInfo member)
	{
		return StandardMemberRenamer.Default(member);
	}

	/// <summary>
	/// Creates a <see cref="ScriptObject"/> from a given object instance containing only method accessors.
	/// </summary>
	/// <remarks>
	/// Methods are exposed in snake case unless specified otherwise in <see cref="StandardMemberRenamer.Default"/>
	/// </remarks>
	internal static IScriptObject BuildForMethods<T>(T obj)
	{
		var scribanObj = new ScriptObject();
		AddMethods(scribanObj, obj);
		return scribanObj;
	}

	private static void AddMethods<T>(IScriptObject scribanObj, T obj)
	{
		// Reflects on T rather than obj's runtime type, and only on methods that T itself
		// declares. Property and event accessors, operators, generic methods and obsolete methods
		// are skipped.
		foreach (var method in typeof(T).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (!method.IsPublic
			    || method.IsSpecialName
			    || method.IsGenericMethod
			    || method.GetCustomAttribute<ObsoleteAttribute>() is not null)
			{
				continue;
			}

			var name = Rename(method);
			// Falls back to the CLR method name if renaming yields nothing.
			if (string.IsNullOrEmpty(name))
			{
				name = method.Name;
			}

			scribanObj.SetFunction(name, obj, method);
		}
	}
}
