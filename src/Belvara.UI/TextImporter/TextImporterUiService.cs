/*
 * Bridges text import between the UI and the core. CanImport passes a command through and returns
 * the core's strings. Import builds an operation from the request's importer name, text and path,
 * then maps it into the UI operation model, which the Operation alias selects.
 */
using Belvara.Core.TextImporter;
using Belvara.UI.Mapping;
using Belvara.UI.Models.Operations;
using Belvara.UI.Models.TextImporter;
using Operation = Belvara.UI.Models.Operations.Operation;

namespace Belvara.UI.TextImporter;

public class TextImporterUiService
{
    private readonly TextImporterService _textImporterService;
    private readonly OperationMapper _operationMapper;

    public TextImporterUiService(
        TextImporterService textImporterService,
        OperationMapper operationMapper)
    {
        _textImporterService = textImporterService;
        _operationMapper = operationMapper;
    }

    public IEnumerable<string> CanImport(string command)
    {
        return _textImporterService.CanImport(command);
    }

    public async Task<Operation> Import(CreateOperationFromTextRequest request)
    {
        var operation = await _textImporterService.Import(request.ImporterName, request.Text, request.Path);
        return _operationMapper.MapToUiOperation(operation);
    }
}
