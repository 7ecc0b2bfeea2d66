/*
 * Wraps the core auth service for the UI: each call maps UI models to core models, delegates, then
 * maps the result back. Reads of configs are synchronous, while create, update and state calls are
 * awaited before their outcome is mapped.
 */
using Belvara.UI.Mapping;

namespace Belvara.UI.Auth;

public class AuthUiService
{
    private readonly Core.Auth.AuthService _service;

    private readonly AuthMapper _mapper;

    public AuthUiService(Core.Auth.AuthService service, AuthMapper mapper)
    {
        _service = service;
        _mapper = mapper;
    }

    public Models.Auth.AuthConfig GetAuthConfig(Guid id)
    {
        var model = _service.GetAuthConfig(id);
        return _mapper.MapToUiAuthConfig(model);
    }

    public List<Models.Auth.AuthConfig> GetAuths()
    {
        var model = _service.GetAuths();
        return _mapper.MapToUiAuthConfigs(model);
    }

    public async Task<Models.Auth.AuthConfig> CreateAuth(Models.Auth.CreateAuthConfigModel authConfig)
    {
        // The returned object comes from the core service's result, not the input, so values it
        // sets on save reach the caller.
        var model = _mapper.MapFromUiAuthConfig(authConfig);
        var createdModel = await _service.AddAuth(model);
        return _mapper.MapToUiAuthConfig(createdModel);
    }

    public async Task<Models.Auth.AuthConfig> UpdateAuth(Models.Auth.AuthConfig authConfig)
    {
        var model = _mapper.MapFromUiAuthConfig(authConfig);
        var updatedModel = await _service.SaveAuth(model);
        return _mapper.MapToUiAuthConfig(updatedModel);
    }

    public async Task RemoveAuth(Guid id)
    {
        // Returns once the core removal completes, and nothing needs mapping.
        await _service.RemoveAuth(id);
    }

    /// <summary>
    /// UpdateState and GetState both return a mapped state and differ only in the core call they
    /// make.
    /// </summary>
    public async Task<Models.Auth.OperationAuthState> UpdateState(Guid id)
    {
        var model = await _service.UpdateState(id);
        return _mapper.MapToUiOperationAuthState(model);
    }

    public async Task<Models.Auth.OperationAuthState> GetState(Guid id)
    {
        var state = await _service.GetAuthState(id);
        return _mapper.MapToUiOperationAuthState(state);
    }

    public async Task ResetState(Guid id)
    {
        await _service.ResetState(id);
    }
}
