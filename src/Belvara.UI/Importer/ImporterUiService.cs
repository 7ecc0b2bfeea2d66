/*
 * Exposes import-stream management and importer runs to the UI, translating between UI and core
 * import-stream models through ImporterMapper. Create and update first ask ImporterService for the
 * options type of the named importer, so the mapper can build correctly typed options before the
 * core call. The core result is then mapped back for the caller.
 */
using Belvara.Core.Importer;
using Belvara.UI.Mapping;
using Belvara.UI.Models.ImportStreams;

namespace Belvara.UI.Importer;

public class ImporterUiService
{
  private readonly ImporterService _importerService;
  private readonly ImporterMapper _mapper;

  public ImporterUiService(ImporterService importerService, ImporterMapper mapper)
  {
    _importerService = importerService;
    _mapper = mapper;
  }

  public List<ImportStream> GetImportStreams()
  {
    var importStreams = _importerService.GetImportStreams();
    return _mapper.MapToUiImportStreams(importStreams);
  }

  public ImportStream GetImportStream(Guid id)
  {
    var importStream = _importerService.GetImportStream(id);
    return _mapper.MapToUiImportStream(importStream);
  }

  public async Task<ImportStream> CreateImportStream(CreateImportStreamModel createModel)
  {
    // The importer name selects which options type the mapper builds from the create model.
    var optionsType = _importerService.GetImportStreamOptionsType(createModel.ImporterName);

    var importStream = _mapper.MapFromUiImportStream(createModel, optionsType);

    importStream = await _importerService.CreateImportStream(importStream);

    return _mapper.MapToUiImportStream(importStream);
  }

  public async Task<ImportStream> UpdateImportStream(ImportStream stream)
  {
    var optionsType = _importerService.GetImportStreamOptionsType(stream.ImporterName);

    var importStream = _mapper.MapFromUiImportStream(stream, optionsType);

    // The model returned by the save, not the input, is mapped back, so the caller sees what the
    // service stored.
    var updatedModel = await _importerService.SaveImportStream(importStream);

    return _mapper.MapToUiImportStream(updatedModel);
  }

  /// <summary>
  /// Removal and importer runs are passed straight through and return the service's task.
  /// </summary>
  public Task RemoveImportStream(Guid id)
  {
    return _importerService.RemoveImportStream(id);
  }

  public Task RunImporters(bool allowCache)
  {
    return _importerService.RunImporters(allowCache);
  }

  public Task RunImporter(RunImporterOptions options)
  {
    // Only the id and cache flag are taken from the options.
    return _importerService.RunImporter(options.Id, options.AllowCache);
  }
}
