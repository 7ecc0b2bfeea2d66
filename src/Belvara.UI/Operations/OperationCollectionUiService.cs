/*
 * Lets the UI load, create, update, move, duplicate, delete and check operation collections. It
 * delegates to OperationCollectionService and maps between core and UI collection models with
 * OperationCollectionMapper.
 */
using Belvara.Core.Operations;
using Belvara.UI.Mapping;
using Belvara.UI.Models.Operations;

namespace Belvara.UI.Operations;

public class OperationCollectionUiService(OperationCollectionMapper mapper, OperationCollectionService operationCollectionService)
{
  private readonly OperationCollectionMapper _mapper = mapper;
  private readonly OperationCollectionService _operationCollectionService = operationCollectionService;

  public async Task<OperationCollection> Load(string path)
  {
    var loaded = await _operationCollectionService.Load(path);
    return _mapper.MapToUiOperationCollection(loaded);
  }

  public async Task<OperationCollection> LoadTemporaryDirectoryCollection(string directoryPath)
  {
    // Works like Load, but for a directory loaded as a temporary collection; the result is mapped
    // the same way.
    var loaded = await _operationCollectionService.LoadTemporaryDirectoryCollection(directoryPath);
    return _mapper.MapToUiOperationCollection(loaded);
  }

  public async Task Create(string path)
  {
    await _operationCollectionService.Create(path);
  }

  public async Task Update(OperationCollection collection)
  {
    // The UI collection is converted to the core model before the service stores it.
    var operationCollection = _mapper.MapToOperationCollection(collection);
    await _operationCollectionService.Update(operationCollection);
  }

  public async Task Move(IEnumerable<MoveFileNodeModel> models)
  {
    // Moves run one after another in the given order. If one throws, the remaining moves are not
    // attempted, and earlier moves stay done.
    foreach (var model in models)
    {
      await _operationCollectionService.Move(model.OldPath, model.NewPath);
    }
  }

  public void Delete(IEnumerable<string> paths)
  {
    // Unlike move and duplicate, the whole path list goes to the service in one synchronous call.
    _operationCollectionService.Delete(paths);
  }

  public async Task Duplicate(IEnumerable<DuplicateOperationModel> models)
  {
    // Duplicates also run sequentially and stop at the first failure.
    foreach (var model in models)
    {
      await _operationCollectionService.Duplicate(model.SourcePath, model.TargetPath);
    }
  }

  public bool CollectionExists(string path)
  {
    return _operationCollectionService.CollectionExists(path);
  }
}
