/*
 * Converts operations, directories, collections and scripts between core or data models and UI
 * models, mostly by copying properties one by one. Directory mapping recurses through
 * subdirectories and maps each contained operation and collection. Details and requests go out to
 * the UI as JRaw JSON through the base helpers. They come back by deserialising that JSON into
 * types chosen at runtime, on a generic Data.Models.OperationWithDetail<,> created by reflection.
 * Scalar fields are copied first, then the script, details and requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvara.Common.Utils;
using Belvara.Core.Models;
using Belvara.Core.Operations;
using Belvara.Data.Api.Models;
using Belvara.UI.Models;
using Belvara.UI.Models.Operations;
using Newtonsoft.Json.Linq;
using Riok.Mapperly.Abstractions;

namespace Belvara.UI.Mapping;

/// <summary>
/// Mapper for <see cref="Operation"/>s.
/// </summary>
[Mapper]
public sealed partial class OperationMapper : BaseMapper
{
    /// <summary>
    /// Map to UI operation template.
    /// </summary>
    /// <param name="operationTemplate">The operation template to map.</param>
    /// <returns>The mapped operation template.</returns>
    public Models.Operations.OperationTemplate MapToUiOperationTemplate(IOperationTemplate operationTemplate) => new()
    {
        Details = operationTemplate.Details is not null ? MapObjectToJRaw(operationTemplate.Details) : null,
        Id = operationTemplate.Id,
        ImportStreamId = operationTemplate.ImportStreamId
    };

    /// <summary>
    /// Map to UI operation templates.
    /// </summary>
    /// <param name="operationTemplates">The operation templates to map.</param>
    /// <returns>The mapped operation templates.</returns>
    public List<Models.Operations.OperationTemplate> MapToUiOperationTemplates(
        IEnumerable<IOperationTemplate> operationTemplates) => operationTemplates.Select(x => MapToUiOperationTemplate(x)).ToList();

    /// <summary>
    /// Map to UI operation directory.
    /// </summary>
    /// <param name="operationDirectory">The directory to map.</param>
    /// <returns>The mapped directory.</returns>
    public OperationDirectory MapToUiOperationDirectory(Data.Models.OperationDirectory operationDirectory) => new()
    {
        Directories = operationDirectory.Directories.Select(x => MapToUiOperationDirectory(x)).ToList(),
        Operations = operationDirectory.Operations.Select(x => MapToUiOperation(x)).ToList(),
        OperationCollections = operationDirectory.OperationCollections.Select(x => MapToUiOperationCollection(x)).ToList(),
        Name = operationDirectory.Name,
        Path = operationDirectory.Path,
        ProjectRelativePath = operationDirectory.ProjectRelativePath,
        ProjectRelativePathWithoutExtension = operationDirectory.ProjectRelativePathWithoutExtension,
        Type = operationDirectory.Type,
    };

    /// <summary>
    /// Map to UI operation.
    /// </summary>
    /// <param name="operation">The operation to map.</param>
    /// <returns>The mapped operation.</returns>
    public Models.Operations.Operation MapToUiOperation(Data.Models.Operation operation) => new()
    {
        InvokerName = operation.InvokerName,
        OperationType = operation.OperationType,
        TypeHint = operation.TypeHint,
        ImportStreamId = operation.ImportStreamId,
        Path = operation.Path,
        Name = operation.Name,
        ProjectRelativePath = operation.ProjectRelativePath
    };

    /// <summary>
    /// Map to UI operation.
    /// </summary>
    /// <param name="operation">The operation to map.</param>
    /// <returns>The mapped operation.</returns>
    public Models.Operations.Operation MapToUiOperation(IOperation operation) => new()
    {
        InvokerName = operation.InvokerName,
        OperationType = operation.OperationType,
        TypeHint = operation.TypeHint,
        ImportStreamId = operation.ImportStreamId,
        Path = operation.Path,
        Name = operation.Name,
        ProjectRelativePath = operation.ProjectRelativePath
    };

    /// <summary>
    /// Map to UI operation with detail.
    /// </summary>
    /// <param name="operation">The operation to map.</param>
    /// <returns>The mapped operation.</returns>
    public OperationWithDetail MapToUiOperationWithDetail(IOperationWithDetail operation)
    {
        // The base mapping leaves Script null when the source has none.
        var to = MapToUiOperationWithDetailBase(operation);
        // This line replaces a null Script with an empty OperationScript, so callers of the public
        // method always get a script object.
        to.Script ??= new OperationScript();

        return to;
    }

    /// <summary>
    /// Map to UI operations.
    /// </summary>
    /// <param name="operations">The operations to map.</param>
    /// <returns>The mapped operations.</returns>
    public List<Models.Operations.Operation> MapToUiOperations(IEnumerable<IOperation> operations) =>
        operations.Select(x => MapToUiOperation(x)).ToList();

    /// <summary>
    /// Details goes through MapObjectToOptionalJRaw, but each request goes through MapObjectToJRaw.
    /// Script is mapped only when present, otherwise it stays null for the caller to fill.
    /// </summary>
    private OperationWithDetail MapToUiOperationWithDetailBase(IOperationWithDetail operation)
    {
        return new OperationWithDetail
        {
            Script = operation.Script is not null ? MapToOperationScript(operation.Script) : null,
            Requests = operation.Requests.Select(x => MapObjectToJRaw(x)).ToList(),
            Details = MapObjectToOptionalJRaw(operation.Details),
            AuthId = operation.AuthId,
            ResetAuth = operation.ResetAuth,
            ClientCertificateId = operation.ClientCertificateId,
            ResetClientCertificate = operation.ResetClientCertificate,
            InvokerName = operation.InvokerName,
            OperationType = operation.OperationType,
            TypeHint = operation.TypeHint,
            ImportStreamId = operation.ImportStreamId,
            Path = operation.Path,
            Name = operation.Name,
            ProjectRelativePath = operation.ProjectRelativePath
        };
    }

    /// <summary>
    /// The two Type arguments pick the concrete generic target, so detailsType Foo with requestType
    /// Bar yields an OperationWithDetail&lt;Foo, Bar&gt; whose Details and requests are
    /// deserialised as Foo and Bar.
    /// </summary>
    public IOperationWithDetail MapFromUiOperationWithDetail(OperationWithDetail operation, Type detailsType, Type requestType)
    {
        // Activator.CreateInstance needs a parameterless constructor on the closed generic type.
        // The cast assumes that type implements IOperationWithDetail and throws if it does not.
        var target = (IOperationWithDetail)Activator.CreateInstance(typeof(Data.Models.OperationWithDetail<,>)
           .MakeGenericType(detailsType, requestType));

        // Scalar properties are copied before any JSON work, so even the early return below yields
        // a target with ids, names and paths set.
        MapNonGenericFromUiOperationWithDetail(operation, target);

        // A target script is created only when the UI sent one; otherwise Script keeps whatever
        // the constructed target already holds.
        if (operation.Script is not null)
        {
            target.Script = new Data.Models.OperationScript();
            MapFromUiOperationScript(operation.Script, target.Script);
        }

        // When Details is null or its raw value is not a string, the method returns here. The
        // request loop is then skipped too, so requests are mapped only when details JSON is
        // present.
        if (operation.Details?.Value is not string jsonDetails)
        {
            return target;
        }
        // The JSON text is deserialised into an instance of detailsType and stored as an object.
        target.Details = JsonUtil.Deserialize(jsonDetails, detailsType);

        // Each entry is treated as JRaw. Null entries and entries whose value is not a string are
        // skipped, and the rest are added in their original order.
        foreach (JRaw rawRequest in operation.Requests)
        {
            if (rawRequest?.Value is string jsonRequest)
            {
                target.AddRequest(JsonUtil.Deserialize(jsonRequest, requestType));
            }
        }

        return target;
    }

    /// <summary>
    /// The ignore attributes name the three members this method leaves untouched, because
    /// MapFromUiOperationWithDetail fills Details, Requests and Script itself after the
    /// type-specific target exists.
    /// </summary>
    [MapperIgnoreTarget(nameof(IOperationWithDetail.Details))]
    [MapperIgnoreTarget(nameof(IOperationWithDetail.Requests))]
    [MapperIgnoreTarget(nameof(IOperationWithDetail.Script))]
    private void MapNonGenericFromUiOperationWithDetail(OperationWithDetail source, IOperationWithDetail target)
    {
        // This copies eleven scalar and flag properties from the UI model onto the target in
        // place; the target instance is not replaced.
        target.AuthId = source.AuthId;
        target.ResetAuth = source.ResetAuth;
        target.ClientCertificateId = source.ClientCertificateId;
        target.ResetClientCertificate = source.ResetClientCertificate;
        target.InvokerName = source.InvokerName;
        target.OperationType = source.OperationType;
        target.ProjectRelativePath = source.ProjectRelativePath;
        target.TypeHint = source.TypeHint;
        target.ImportStreamId = source.ImportStreamId;
        target.Path = source.Path;
        target.Name = source.Name;
    }

    /// <summary>
    /// Map to UI operation script.
    /// </summary>
    /// <param name="operationScript">The operation script.</param>
    /// <returns>The mapped operation script.</returns>
    public OperationScript MapToUiOperationScript(Data.Models.OperationScript operationScript) => new()
    {
        Content = operationScript.Content,
    };

    /// <summary>
    /// Map from UI operation script.
    /// </summary>
    /// <param name="operationScript">The operation script.</param>
    /// <param name="script">The script to map into.</param>
    public void MapFromUiOperationScript(OperationScript operationScript, IOperationScript script) => script.Content = operationScript.Content;

    /// <summary>
    /// Map to UI move information.
    /// </summary>
    /// <param name="moveInformation">The move information.</param>
    /// <returns>The mapped move information.</returns>
    public MoveInformationModel MapToUiMoveInformation(MoveInformation moveInformation) => new()
    {
        OldProjectRelativePath = moveInformation.OldProjectRelativePath,
        NewProjectRelativePath = moveInformation.NewProjectRelativePath,
        OldPath = moveInformation.OldPath,
        NewPath = moveInformation.NewPath
    };

    /// <summary>
    /// Operations is copied into a new array without per-element mapping, so the UI collection
    /// holds the same elements as the data collection. MapToUiOperationDirectory calls this for
    /// every collection in a directory.
    /// </summary>
    public OperationCollection MapToUiOperationCollection(Data.Models.OperationCollection operationCollection) => new()
    {
        Operations = operationCollection.Operations.ToArray(),
        Name = operationCollection.Name,
        Path = operationCollection.Path,
        ProjectRelativePath = operationCollection.ProjectRelativePath,
        ProjectRelativePathWithoutExtension = operationCollection.ProjectRelativePathWithoutExtension,
        Type = operationCollection.Type
    };

    /// <summary>
    /// This takes the IOperationScript interface that IOperationWithDetail exposes, and the private
    /// base mapping uses it for Script. It copies only Content, like MapToUiOperationScript.
    /// </summary>
    private OperationScript MapToOperationScript(IOperationScript source) => new()
    {
        Content = source.Content
    };
}
