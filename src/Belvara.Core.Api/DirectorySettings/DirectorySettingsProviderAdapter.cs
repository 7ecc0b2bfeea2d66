/*
 * Exposes a typed directory-settings provider through the untyped adapter, keyed by the provider's
 * InvokerName. Each call casts its object arguments to TOptions, TDetails and TRequest; a
 * mismatched type throws InvalidCastException, and Merge's Cast is lazy, so it fails only when the
 * provider enumerates the options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.DirectorySettings;

public class DirectorySettingsProviderAdapter<TOptions, TDetails, TRequest>(
    IDirectorySettingsProvider<TOptions, TDetails, TRequest> provider)
    : IDirectorySettingsProviderAdapter
    where TDetails : new()
    where TRequest : new()
{
    public string Key => provider.InvokerName;
    
    public Type OptionsType => typeof(TOptions);

    public object? Merge(IEnumerable<object> options)
    {
        return provider.Merge(options.Cast<TOptions>());
    }
    
    public void ApplyDirectorySettings(IOperationWithDetail operation, object directorySettings)
    {
        provider.ApplyDirectorySettings((IOperationWithDetail<TDetails, TRequest>)operation, (TOptions)directorySettings);
    }
}
