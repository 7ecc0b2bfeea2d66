using System.Threading.Tasks;

namespace Belvara.Core.Api.Cache;

/// <summary>
/// Cleanup step that can be toggled in the settings. Its key must stay stable, because stored
/// enablement is looked up by it.
/// </summary>
public interface ICachePurger
{
    /// <summary>
    /// Unique identifier of the cache purger. This identifier is stored in the settings to track if the cache purger is enabled.
    /// By default, it uses the class name.
    /// </summary>
    string Key => GetType().Name;

    /// <summary>
    /// Orders purgers relative to one another.
    /// </summary>
    CachePurgerPriority Priority => CachePurgerPriority.Default;
    
    /// <summary>
    /// Default value of the setting for a new installation.
    /// </summary>
    bool EnabledByDefault => true;

    Task Purge();
}
