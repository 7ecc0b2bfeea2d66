/*
 * An untyped import stream with raw options, plus a typed view that ImportStreamStorageHookAdapter
 * casts to.
 */
namespace Belvara.Data.Api.Models;

public interface IImportStream
{
    Guid Id { get; }
    string ImporterName { get; }

    object? RawOptions { get; set; }
}

public interface IImportStream<out TOptions> where TOptions : new()
{
    Guid Id { get; }
    string ImporterName { get; }

    TOptions Options { get; }
}
