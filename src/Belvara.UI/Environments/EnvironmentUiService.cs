/*
 * Exposes environment management to the UI on top of the core environment service. Reads and
 * writes map between UI and core models, the process environment is returned as a JSON string, and
 * setting or removing goes straight through without mapping.
 */
using Belvara.Common.Utils;
using Belvara.UI.Mapping;

namespace Belvara.UI.Environments;

public class EnvironmentUiService
{
    private readonly Core.Environments.EnvironmentService _service;

    private readonly EnvironmentMapper _mapper;

    public EnvironmentUiService(Core.Environments.EnvironmentService service, EnvironmentMapper mapper)
    {
        _service = service;
        _mapper = mapper;
    }

    public Models.Environments.Environment GetEnvironment(Guid id)
    {
        var model = _service.GetEnvironment(id);
        return _mapper.MapToUiEnvironment(model);
    }

    public List<Models.Environments.Environment> GetEnvironments()
    {
        var model = _service.GetEnvironments();
        return _mapper.MapToUiEnvironments(model);
    }

    public string GetProcessEnvironment()
    {
        // The process environment is serialized here, so the UI gets text rather than a model.
        return JsonUtil.Serialize(_service.ProcessEnvironment, null);
    }

    public Models.Environments.Environment? GetActiveEnvironment()
    {
        var activeEnvironmentModel = _service.GetActiveEnvironment();
        // Without an active environment the result is null rather than a mapped object.
        if (activeEnvironmentModel == null)
        {
            return null;
        }

        return _mapper.MapToUiEnvironment(activeEnvironmentModel);
    }

    public Task SetActiveEnvironment(Guid? id)
    {
        // A null id is handed to the core service as is.
        return _service.SetActiveEnvironment(id);
    }

    public async Task<Models.Environments.Environment> CreateEnvironment(Models.Environments.CreateEnvironmentModel environment)
    {
        var model = _mapper.MapFromUiEnvironment(environment);
        var createdModel = await _service.AddEnvironment(model);
        // The created model returned by the core is what gets mapped back, not the input.
        return _mapper.MapToUiEnvironment(createdModel);
    }

    public async Task<Models.Environments.Environment> UpdateEnvironment(Models.Environments.Environment environment)
    {
        var model = _mapper.MapFromUiEnvironment(environment);
        var updatedModel = await _service.SaveEnvironment(model);
        return _mapper.MapToUiEnvironment(updatedModel);
    }

    public Task RemoveEnvironment(Guid id)
    {
        return _service.RemoveEnvironment(id);
    }
}
