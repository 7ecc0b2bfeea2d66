/*
 * Client callback that reports text detected as importable as an operation.
 */
using Belvara.UI.Models.TextImporter;

namespace Belvara.UI.ClientServices;

public interface ITextImporterClientService
{
    void DetectedImportableText(OperationTextImportOpportunity opportunity);
}
