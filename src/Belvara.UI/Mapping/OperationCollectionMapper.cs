/*
 * Translates operation collections between data and UI models. The data-to-UI direction copies the
 * path and naming members and converts each operation detail through a private field-by-field
 * copy. It also copies both sequences into new arrays. The UI-to-data direction sets only the
 * operations, path, name and project-relative path.
 */
using System.Linq;
using Belvara.Data.Api.Models;
using Belvara.UI.Models.Operations;
using Riok.Mapperly.Abstractions;
using OperationCollection = Belvara.Data.Models.OperationCollection;
using OperationCollectionOperation = Belvara.Data.Models.OperationCollectionOperation;
using OperationCollectionWithDetails = Belvara.Data.Models.OperationCollectionWithDetails;

namespace Belvara.UI.Mapping
{
    [Mapper]
    public sealed partial class OperationCollectionMapper : BaseMapper
    {
        public UI.Models.Operations.OperationCollectionWithDetails MapToUiOperationCollection(OperationCollectionWithDetails operationCollection)
        {
            // OperationDetails and Operations must both be non-null, because Select and ToArray
            // are called on them without checks. Each array is a new copy, so later additions or
            // removals in the source sequences do not show in the UI model.
            return new UI.Models.Operations.OperationCollectionWithDetails
            {
                DirectoryPath = operationCollection.DirectoryPath,
                OperationDetails = operationCollection.OperationDetails.Select(x => MapToOperationCollectionOperation(x)).ToArray(),
                Operations = operationCollection.Operations.ToArray(),
                Name = operationCollection.Name,
                Path = operationCollection.Path,
                ProjectRelativePath = operationCollection.ProjectRelativePath,
                ProjectRelativePathWithoutExtension = operationCollection.ProjectRelativePathWithoutExtension,
                Type = operationCollection.Type,
            };
        }

        public OperationCollection MapToOperationCollection(UI.Models.Operations.OperationCollection collection)
        {
            // Only these four members are set, so any other member of the new data collection
            // keeps its default; Operations is copied into a new list.
            return new OperationCollection
            {
                Operations = collection.Operations.ToList(),
                Path = collection.Path,
                Name = collection.Name,
                ProjectRelativePath = collection.ProjectRelativePath,
            };
        }

        /// <summary>
        /// Copies every member one to one, including FailedToLoad, so entries that failed to load
        /// still reach the UI with their path and name.
        /// </summary>
        private UI.Models.Operations.OperationCollectionOperation MapToOperationCollectionOperation(OperationCollectionOperation source)
        {
            return new UI.Models.Operations.OperationCollectionOperation
            {
                CollectionRelativePathWithoutExtension = source.CollectionRelativePathWithoutExtension,
                FailedToLoad = source.FailedToLoad,
                InvokerName = source.InvokerName,
                OperationType = source.OperationType,
                TypeHint = source.TypeHint,
                ImportStreamId = source.ImportStreamId,
                Path = source.Path,
                Name = source.Name,
                ProjectRelativePath = source.ProjectRelativePath,
            };
        }
    }
}
