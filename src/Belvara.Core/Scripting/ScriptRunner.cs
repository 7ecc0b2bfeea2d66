/*
 * Owns one V8 engine and runs code in it under a timeout and an optional cancellation token. The
 * constructor enables module loading through the given loader and Task/promise conversion. Run and
 * InvokeCallbacks go through RunAsync, which arms an interrupt timer and maps engine failures to
 * the project's script exceptions. The helpers that convert between JSON, dictionaries, byte
 * arrays and script values use RunTrusted instead. RunTrusted calls the engine directly, with no
 * timer or cancellation. CancelWith should be called before running code, because RunAsync reads
 * the stored token.
 */
using Belvara.Common.Utils;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Exceptions;
using Belvara.Core.Scripting.ModuleResolver;
using Belvara.Data.Api.Models;
using Microsoft.ClearScript;
using Microsoft.ClearScript.JavaScript;
using Microsoft.ClearScript.V8;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Belvara.Core.Scripting;

public class ScriptRunner : IDisposable
{
    private readonly V8ScriptEngine _engine;

    private CancellationToken _cancellationToken;
    private CancellationTokenRegistration? _cancellationTokenRegistration;

    public ScriptRunner(ScriptDocumentLoader loader, IBelvaraConfig config)
    {
        var flags =
            V8ScriptEngineFlags.EnableDateTimeConversion |
            V8ScriptEngineFlags.EnableDynamicModuleImports |
            V8ScriptEngineFlags.EnableTaskPromiseConversion |
            V8ScriptEngineFlags.EnableValueTaskPromiseConversion |
            V8ScriptEngineFlags.EnableStringifyEnhancements;
        this._engine = new(flags)
        {
            DocumentSettings =
            {
                AccessFlags = DocumentAccessFlags.EnableAllLoading,
                Loader = loader,
            },
        };
        // Exposes the script global object as "global", so scripts can reach it by that name.
        this._engine.Script.global = this._engine.Script;

        // The config value is read as seconds; for example, 5 gives a 5 s interrupt timer and a 6
        // s outer wait in RunAsync.
        this.ScriptTimeout = TimeSpan.FromSeconds(config.ScriptingTimeout);
    }

    public TimeSpan ScriptTimeout { get; set; }

    public void CancelWith(CancellationToken cancellationToken)
    {
        // Drops the earlier registration so that only the latest token can interrupt the engine.
        this._cancellationTokenRegistration?.Dispose();

        this._cancellationToken = cancellationToken;
        this._cancellationTokenRegistration = cancellationToken.Register(() => this._engine.Interrupt());
    }

    public void Dispose()
    {
        // Unregistering first keeps a later cancellation from calling Interrupt on an already
        // disposed engine.
        this._cancellationTokenRegistration?.Dispose();
        this._engine.Dispose();
    }

    public void AddApi(object api)
    {
        var apiType = api.GetType();
        var apiScriptNamespace = apiType.GetCustomAttribute<ScriptApiAttribute>()?.ScriptNamespace ??
            throw new InvalidOperationException($"ScriptApiAttribute is not present on {apiType.FullName}");

        this._engine.AddHostObject(apiScriptNamespace, api);
    }

    public object ParseJsonToScriptItem(JsonElement json)
    {
        return this.ParseJsonToScriptItem(json.GetRawText());
    }

    public object ParseJsonToScriptItem(string json)
    {
        return this.RunTrusted(e => e.Script.JSON.parse(json));
    }

    public JsonElement SerializeScriptItemToJsonElement(dynamic o)
    {
        return JsonUtil.Deserialize<JsonElement>(this.RunTrusted(e => e.Script.JSON.stringify(o)));
    }

    public object CreateScriptObject<TKey, TValue>(IReadOnlyDictionary<TKey, TValue> values) where TKey : notnull
    {
        return this.RunTrusted<object>(e =>
        {
            // The parentheses make the braces parse as an empty object literal rather than an
            // empty block.
            dynamic obj = e.Evaluate("({})");
            foreach (var (key, value) in values)
            {
                obj[key] = value;
            }

            return obj;
        });
    }

    public object CreateScriptByteArray(byte[] array)
    {
        return this.RunTrusted(e =>
        {
            // A typed array of the same length is allocated in the engine and then filled, rather
            // than passing the .NET array in.
            var jsArr = (ITypedArray<byte>)e.Evaluate($"new Uint8Array({array.Length})");
            // Copies all array.Length bytes from source index 0 into the typed array at offset 0.
            jsArr.Write(array, ulong.MinValue, Convert.ToUInt64(array.Length), ulong.MinValue);
            return jsArr;
        });
    }

    public Task Run([StringSyntax("js")] string userCode)
        => this.Run(engine => engine.Execute(new DocumentInfo { Category = ModuleCategory.Standard }, userCode));

    public async Task InvokeCallbacks<T>(ScriptCallbackHolder<T> holder, T ctx)
        => await this.RunAsync(() => holder.InvokeCallbacks(ctx));

    #region sandbox endpoints
    /// <summary>
    /// Runs with no timer, no cancellation token and no exception wrapping.
    /// </summary>
    internal object EvaluateTrusted([StringSyntax("js")] string userCode)
        => this._engine.Evaluate(userCode);
    #endregion

    private async Task Run(Action<V8ScriptEngine> action)
        => await this.RunAsync(() => action(this._engine));

    private async Task RunAsync(Action action)
    {
        try
        {
            // Interrupts the engine once after ScriptTimeout; disposing the timer at the end of
            // the block stops it from firing after a run that finishes early.
            await using var timer = new Timer(_ => this._engine.Interrupt(), null, this.ScriptTimeout, Timeout.InfiniteTimeSpan);
            // The outer wait is one second longer than the timer, as a fallback if the interrupt
            // does not end the task; the timer interrupt raises ScriptInterruptedException, and
            // the outer wait raises TimeoutException.
            await Task.Factory.StartNew(
                    action,
                    this._cancellationToken,
                    TaskCreationOptions.DenyChildAttach | TaskCreationOptions.HideScheduler,
                    TaskScheduler.Current)
                .WaitAsync(ScriptTimeout.Add(TimeSpan.FromSeconds(1)), this._cancellationToken);
        }
        catch (ScriptInterruptedException)
        {
            // Interrupted and timed-out runs both surface as ScriptTimeoutException carrying the
            // configured timeout.
            throw new ScriptTimeoutException(this.ScriptTimeout);
        }
        catch (TimeoutException)
        {
            throw new ScriptTimeoutException(this.ScriptTimeout);
        }
        catch (ScriptEngineException ex)
        {
            throw new Exceptions.ScriptException(ex);
        }
    }

    /// <summary>
    /// Synchronous: func runs on the calling thread, and only engine errors are wrapped.
    /// </summary>
    private T RunTrusted<T>(Func<V8ScriptEngine, T> func)
    {
        try
        {
            return func(this._engine);
        }
        catch (ScriptEngineException ex)
        {
            throw new Exceptions.ScriptException(ex);
        }
    }
}
