/*
 * General helpers for splitting strings, reading the time from a TimeProvider, reading task
 * results, formatting durations, type names and reflection, combining URIs and reading
 * StringBuilder contents.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Belvara.Common.Extensions;

public static class CommonExtensions
{
    public static (string Key, string Value) SplitAtFirst(this string value, char separator)
    {
        var index = value.IndexOf(separator);
        // Splits at the first separator only. For example, "a=b=c" gives ("a","b=c"). With no
        // separator the key is empty and the whole string is the value.
        return index < 0 ? (string.Empty, value) : (value[..index], value[(index + 1)..]);
    }

    public static DateTime GetUtcNowDateTime(this TimeProvider timeProvider) => timeProvider.GetUtcNow().UtcDateTime;

    public static DateTime GetLocalNowDateTime(this TimeProvider timeProvider) => timeProvider.GetLocalNow().DateTime;

    /// <summary>
    /// Does not wait: a task that is pending, faulted or cancelled yields the fallback.
    /// </summary>
    public static T GetResultOrFallback<T>(this Task<T> task, T fallback)
        => task.IsCompletedSuccessfully ? task.Result : fallback;

    /// <summary>
    /// Examples: 250ms gives "250ms", 12.345s gives "12.35s", 125s gives "2m 5s" and 3725s gives
    /// "1h 2m". The two larger units drop the smaller parts.
    /// </summary>
    public static string ToHumanReadableString(this TimeSpan timeSpan)
    {
        if (timeSpan.TotalSeconds < 1)
        {
            return $"{timeSpan.TotalMilliseconds:0.##}ms";
        }

        if (timeSpan.TotalMinutes < 1)
        {
            return $"{timeSpan.TotalSeconds:0.##}s";
        }

        return timeSpan.TotalHours < 1 ? $"{(int)timeSpan.TotalMinutes}m {timeSpan.Seconds}s" : $"{(int)timeSpan.TotalHours}h {timeSpan.Minutes}m";
    }

    public static string FriendlyName(this Type type)
    {
        // Recursion composes the name. For example, List of int? gives "List<Int32?>", and a
        // Dictionary of string and int[] gives "Dictionary<String, Int32[]>".
        if (Nullable.GetUnderlyingType(type) is { } underlying)
        {
            return underlying.FriendlyName() + "?";
        }

        if (type.IsArray)
        {
            return type.GetElementType()!.FriendlyName() + "[]";
        }

        if (!type.IsGenericType)
        {
            return type.Name;
        }

        // Strips the backtick arity suffix from the generic type name.
        var name = type.Name[..type.Name.IndexOf('`')];
        return name + "<" + string.Join(", ", type.GetGenericArguments().Select(FriendlyName)) + ">";
    }

    public static object NewInstance(this Type type, params object?[] args) => Activator.CreateInstance(type, args)!;

    public static T NewInstance<T>(this Type type) => (T)Activator.CreateInstance(type)!;

    public static bool TryGetGenericImplementedInterface(this Type type, Type genericInterface, [NotNullWhen(true)] out Type? implementedInterface)
    {
        // GetInterfaces on an interface excludes the interface itself, so it is prepended. The
        // first matching closed interface wins.
        implementedInterface = (type.IsInterface ? type.GetInterfaces().Prepend(type) : type.GetInterfaces())
            .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface);
        return implementedInterface != null;
    }

    /// <summary>
    /// Resolves relative against baseUri by the standard URI rules, and an absolute relative
    /// replaces the base.
    /// </summary>
    public static bool TryCombine(this Uri baseUri, string relative, [NotNullWhen(true)] out Uri? result)
        => Uri.TryCreate(baseUri, relative, out result);

    /// <summary>
    /// Returns null for an empty builder, so callers can tell that nothing was appended.
    /// </summary>
    public static string? ToStringOrNull(this StringBuilder sb) => sb.Length == 0 ? null : sb.ToString();
}
