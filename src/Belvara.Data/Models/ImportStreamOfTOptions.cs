/*
 * A typed import stream. The copy constructor takes every base property from an untyped
 * ImportStream except RawOptions, whose value follows from Options here.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class ImportStream<TOptions> : ImportStream, IImportStream<TOptions> where TOptions : new()
{
    /// <summary>
    /// Passing null for importStream throws NullReferenceException on the first property read.
    /// </summary>
    public ImportStream(ImportStream importStream, TOptions options)
    {
        Id = importStream.Id;
        Name = importStream.Name;
        ImporterName = importStream.ImporterName;

        CreateMissingOperations = importStream.CreateMissingOperations;
        CreateMissingOperationsDirectory = importStream.CreateMissingOperationsDirectory;
        TrimOperationsDirectoryPrefix = importStream.TrimOperationsDirectoryPrefix;

        Options = options;
    }

    public ImportStream()
    {
    }

    public TOptions Options { get; set; } = new();

    public override object RawOptions
    {
        get => Options;
        // Assigning a value of another type throws InvalidCastException.
        set => Options = (TOptions)value;
    }
}
