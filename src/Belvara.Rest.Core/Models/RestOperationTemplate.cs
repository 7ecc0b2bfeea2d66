/*
 * Exposes an imported REST operation as a generic operation template: Id is the import key,
 * Details holds method and path, and ImportStreamId records which import it came from.
 */
using Belvara.Data.Api.Models;
using System;

namespace Belvara.Rest.Core.Models;

public class RestOperationTemplate : IOperationTemplate
{
    internal RestOperationTemplate(ImportedRestOperation importedOperation, Guid importStreamId)
    {
        Id = importedOperation.ImportId;
        Details = new RestOperationTemplateDetails(importedOperation.HttpMethod, importedOperation.HttpPath);
        ImportStreamId = importStreamId;
    }

    public string Id { get; }

    public object Details { get; }

    public Guid ImportStreamId { get; }
}
