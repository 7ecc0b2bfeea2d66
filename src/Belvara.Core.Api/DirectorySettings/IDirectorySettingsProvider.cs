/*
 * Declares the typed directory-settings provider and its untyped adapter form, keyed by string
 * through IAdapter. Merge combines several option sets into one, possibly null, and
 * ApplyDirectorySettings writes the merged options onto an operation; OptionsType tells which type
 * the untyped option objects must be.
 */
using System;
using System.Collections.Generic;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.DirectorySettings;

public interface IDirectorySettingsProviderAdapter : IAdapter<string>
{
    Type OptionsType { get; }
    
    object? Merge(IEnumerable<object> directorySettings);
    
    void ApplyDirectorySettings(IOperationWithDetail operation, object directorySettings);
}

public interface IDirectorySettingsProvider<TOptions, TDetails, TRequest>
    where TDetails : new()
    where TRequest : new()
{
    string InvokerName { get; }
    
    TOptions? Merge(IEnumerable<TOptions> options);
    
    void ApplyDirectorySettings(IOperationWithDetail<TDetails, TRequest> operation, TOptions mergedDirectoryOptions);
}
