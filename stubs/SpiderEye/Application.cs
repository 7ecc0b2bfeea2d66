// Stand-in for the SpiderEye packages (namespace SpiderEye), which the registry does not serve. It
// draws no window and has only the members Belvara's desktop app calls: the page's part is played
// through standard input and output. Each input line is one call,
// {"id":1,"call":"ProjectUiService.create","parameter":"my-project"}, answered by one line
// {"id":1,"success":true,"value":...} or the error's ApiResultModel; client-service calls are
// written as {"event":"IRouterClientService.Navigate","value":...}, page loads as
// {"navigate":"/launch"} and message boxes go to standard error.

using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using SpiderEye.Bridge;

namespace SpiderEye;

public static class Application
{
    private static readonly List<JsonConverter> Converters = [];
    private static readonly object OutputLock = new();
    private static bool _exit;

    public static ErrorMapper ErrorMapper { get; set; } = new();

    public static IWindowStorage? WindowInfoStorage { get; set; }

    public static IContentProvider? ContentProvider { get; set; }

    public static MacOsApplicationOptions? MacOsOptions => null;

    public static event EventHandler<InternalErrorEventArgs>? InternalError;

    public static void AddJsonConverter(JsonConverter converter) => Converters.Add(converter);

    /// <summary>
    /// Runs the action at once on the calling thread; SpiderEye runs it on its UI thread.
    /// </summary>
    public static void Invoke(Action action) => action();

    /// <summary>
    /// Only sets a flag, which Run checks before reading each line, so Run returns after the next
    /// input line or at the end of input; SpiderEye's Exit ends its UI loop.
    /// </summary>
    public static void Exit() => _exit = true;

    public static void Run(Window window)
    {
        _exit = false;
        window.Show();
        while (!_exit && Console.In.ReadLine() is { } line)
        {
            if (!string.IsNullOrWhiteSpace(line))
            {
                Call(window.ServiceProvider, line);
            }
        }

        window.Close();
    }

    internal static JsonSerializer Serializer => JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(),
        Converters = Converters,
    });

    internal static JToken ToToken(object? value) => value is null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);

    internal static void Write(JObject line)
    {
        lock (OutputLock)
        {
            Console.Out.WriteLine(line.ToString(Formatting.None).Replace("\r", "").Replace("\n", ""));
            Console.Out.Flush();
        }
    }

    private static void Call(IServiceProvider services, string line)
    {
        JToken? id = null;
        try
        {
            var call = JObject.Parse(line);
            id = call["id"];
            var name = (string?)call["call"] ?? "";
            var dot = name.IndexOf('.');
            var type = services.GetServices<BridgeHandler>().FirstOrDefault(h => h.Type.Name == name[..Math.Max(dot, 0)])?.Type;
            var method = type?.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => CamelCase(m.Name) == name[(dot + 1)..])
                ?? throw new MissingMethodException("No bridge handler for " + name);

            using var scope = services.CreateScope();
            var parameters = method.GetParameters()
                .Select(p => call["parameter"]?.ToObject(p.ParameterType, Serializer)).ToArray();
            var value = method.Invoke(scope.ServiceProvider.GetRequiredService(type!), BindingFlags.DoNotWrapExceptions, null, parameters, null);

            if (value is Task task)
            {
                task.GetAwaiter().GetResult();
                value = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result")!.GetValue(task) : null;
            }

            Write(new JObject { ["id"] = id, ["success"] = true, ["value"] = ToToken(value) });
        }
        catch (Exception ex)
        {
            if (ex is JsonReaderException)
            {
                InternalError?.Invoke(null, new InternalErrorEventArgs(ex, "Could not read the call " + line));
            }

            var result = JObject.FromObject(ErrorMapper.MapErrorToApiResult(ex), Serializer);
            result.AddFirst(new JProperty("id", id));
            Write(result);
        }
    }

    private static string CamelCase(string name) => char.ToLowerInvariant(name[0]) + name[1..];
}

public class InternalErrorEventArgs(Exception exception, string message) : EventArgs
{
    public Exception Exception { get; } = exception;

    public string Message { get; } = message;
}

public class MacOsApplicationOptions
{
    public MacOsAppearance? Appearance { get; set; }

    public MacOsAppearance EffectiveAppearance { get; }
}

public enum MacOsAppearance
{
    Light,
    Dark,
    NsAppearanceNamedVibrantDark,
}

public interface IContentProvider;

public class EmbeddedContentProvider : IContentProvider
{
    /// <summary>
    /// Both arguments are ignored and nothing is served; SpiderEye's provider serves the embedded
    /// files of that content folder.
    /// </summary>
    public EmbeddedContentProvider(string contentFolder, string defaultFile)
    {
    }
}

public static class MessageBox
{
    public static void Show(string message) => Console.Error.WriteLine(message);
}

internal sealed record BridgeHandler(Type Type);
