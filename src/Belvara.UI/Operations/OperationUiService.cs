/*
 * Serves the UI's operation tree and editor. It loads the project directory, operations and their
 * details (also from history entries); it creates, stores, duplicates, moves, deletes and resets
 * operations and directories; and it builds new requests. Loads map core results into UI models
 * through OperationMapper. Writes that take a UI operation with details first ask
 * IOperationDetailTypeProvider for the detail and request types of its invoker, so the mapper can
 * rebuild typed core objects. Batch duplicate and move calls run sequentially.
 */
using Belvara.Core.Operations;
using Belvara.Data.Api.Models;
using Belvara.Data.Utils;
using Belvara.UI.Mapping;
using Belvara.UI.Models.Operations;
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Operations;

public class OperationUiService
{
  private readonly OperationService _operationService;
  private readonly OperationDirectoryService _operationDirectoryService;
  private readonly OperationMapper _mapper;
  /// <summary>
  /// Gives, per invoker name, the concrete detail and request types needed to map UI operations
  /// back to core objects.
  /// </summary>
  private readonly IOperationDetailTypeProvider _operationDetailTypeProvider;

  public OperationUiService(OperationService operationService, OperationDirectoryService operationDirectoryService, OperationMapper mapper, IOperationDetailTypeProvider operationDetailTypeProvider)
  {
    _operationService = operationService;
    _mapper = mapper;
    _operationDetailTypeProvider = operationDetailTypeProvider;
    _operationDirectoryService = operationDirectoryService;
  }

  public async Task<OperationDirectory> LoadProjectDirectory()
  {
    var projectDirectory = await _operationDirectoryService.LoadProjectDirectory();
    return _mapper.MapToUiOperationDirectory(projectDirectory);
  }

  public async Task<Operation> LoadOperation(string path)
  {
    var operation = await _operationService.LoadOperation(path);
    return _mapper.MapToUiOperation(operation);
  }

  public async Task<OperationWithDetail> LoadOperationWithDetails(string operationPath)
  {
    var operation = await _operationService.LoadOperationWithDetails(operationPath);
    return _mapper.MapToUiOperationWithDetail(operation);
  }

  public async Task<OperationWithDetail> LoadOperationWithDetailsFromHistoryEntry(int historyEntryId)
  {
    // The details are loaded as recorded in the given history entry, then mapped like a normal
    // detail load.
    var operation = await _operationService.LoadOperationWithDetailsFromHistoryEntry(historyEntryId);
    return _mapper.MapToUiOperationWithDetail(operation);
  }

  public Task UpdateOperation(OperationWithDetail uiOperation)
  {
    // The invoker name selects the concrete detail and request types the mapper uses to rebuild
    // the core operation before it is stored.
    var (detailType, requestType) = _operationDetailTypeProvider.GetOperationTypes(uiOperation.InvokerName);
    var operationWithDetail = _mapper.MapFromUiOperationWithDetail(uiOperation, detailType, requestType);
    return _operationService.StoreOperation(operationWithDetail);
  }

  public Task CreateOperation(CreateOperationModel model)
  {
    // Template and import stream ids come straight from the model and are passed through
    // unchanged.
    return _operationService.CreateOperation(model.InvokerName, model.Path, model.TemplateId, model.ImportStreamId);
  }

  public async Task DuplicateOperations(IEnumerable<DuplicateOperationModel> models)
  {
    // Each duplicate is awaited before the next, so a failure stops the rest while earlier copies
    // remain.
    foreach (var model in models)
    {
      await _operationService.DuplicateOperation(model.SourcePath, model.TargetPath);
    }
  }

  public async Task DuplicateOperationDirectories(IEnumerable<DuplicateOperationModel> models)
  {
    foreach (var model in models)
    {
      await _operationDirectoryService.DuplicateOperationDirectory(model.SourcePath, model.TargetPath);
    }
  }

  public Task<OperationDirectory> CreateOperationDirectory(string path)
  {
    var operationDirectory = _operationDirectoryService.CreateOperationDirectory(path);
    // The directory service call is synchronous here, so the mapped result is wrapped in an
    // already completed task.
    return Task.FromResult(_mapper.MapToUiOperationDirectory(operationDirectory));
  }

  public async Task MoveOperations(IEnumerable<MoveFileNodeModel> models)
  {
    foreach (var model in models)
    {
      // Moves run in order, and a failing move leaves the remaining ones untried.
      await _operationService.MoveOperation(model.OldPath, model.NewPath);
    }
  }

  public async Task MoveOperationDirectories(IEnumerable<MoveFileNodeModel> models)
  {
    foreach (var model in models)
    {
      await _operationDirectoryService.MoveOperationDirectory(model.OldPath, model.NewPath);
    }
  }

  public Task DeleteOperationDirectories(IEnumerable<string> paths)
  {
    // Directory deletion runs synchronously and a completed task is returned, whereas
    // DeleteOperations returns the service's own task.
    _operationDirectoryService.DeleteOperationDirectories(paths);

    return Task.CompletedTask;
  }

  public Task DeleteOperations(IEnumerable<string> paths)
  {
    return _operationService.DeleteOperations(paths);
  }

  public JRaw GetNewRequest(OperationWithDetail uiOperation)
  {
    // This uses the same type lookup and mapping as UpdateOperation. The service then builds a
    // request from the rebuilt operation, and the request is returned as raw JSON for the client.
    var (detailType, requestType) = _operationDetailTypeProvider.GetOperationTypes(uiOperation.InvokerName);
    var operationWithDetail = _mapper.MapFromUiOperationWithDetail(uiOperation, detailType, requestType);
    var newRequest = _operationService.GetNewRequest(operationWithDetail);
    return _mapper.MapObjectToJRaw(newRequest);
  }

  public IEnumerable<OperationTemplate> GetTemplates(string invokerName)
  {
    var operationTemplates = _operationService.GetTemplates(invokerName);
    return _mapper.MapToUiOperationTemplates(operationTemplates);
  }

  public Task ResetOperations(IEnumerable<string> paths)
  {
    return _operationService.ResetOperations(paths);
  }

  public bool OperationExists(string path)
  {
    // Existence checks pass the path through and return the service result synchronously.
    return _operationService.OperationExists(path);
  }

  public bool OperationDirectoryExists(string path)
  {
    return _operationDirectoryService.OperationDirectoryExists(path);
  }
}
