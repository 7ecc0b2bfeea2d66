namespace Belvara.Core.Auth;

/// <summary>
/// Auth states are kept per project, active environment and auth config.
/// </summary>
public record AuthStateCacheKey(Guid ProjectId, Guid? EnvironmentId, Guid AuthConfigId);
