/*
 * A named authentication setup with an id generated at construction, a display name, a provider
 * name and provider-specific options kept as a raw JsonElement.
 */
using System;
using System.Text.Json;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class AuthConfig
{
    public Guid Id { get; set; } = Guid.NewGuid();

    /// <summary>
    /// Chains to the two-argument constructor with empty strings, so Name and ProviderName are
    /// never null on a new instance.
    /// </summary>
    public AuthConfig()
        : this(string.Empty, string.Empty)
    {
    }

    public AuthConfig(string name, string providerName)
    {
        Name = name;
        ProviderName = providerName;
    }

    public string Name { get; set; }

    public string ProviderName { get; set; }

    public JsonElement Options { get; set; }
}
