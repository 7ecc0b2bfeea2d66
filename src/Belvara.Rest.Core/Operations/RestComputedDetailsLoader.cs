/*
 * Fills in the computed details of a REST operation when it is loaded. It first normalizes the
 * imported operation id, then looks that id up in the registry of imported operations, and finally
 * copies back whether it was found along with a JSON schema for the request body. The id split has
 * to run first, because the lookup uses both the rewritten id and the stream id that the split
 * sets. LoadComputedDetails is public and can also be called on its own with any id, content type
 * and stream id.
 */
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Extensions;
using Belvara.Rest.Core.Importer;
using Belvara.Rest.Core.Validation;
using Belvara.Rest.Data;
using Belvara.Rest.Data.Extensions;
using Belvara.Rest.Data.Models;
using Microsoft.OpenApi.Models;
using System;
using System.Text.RegularExpressions;

namespace Belvara.Rest.Core.Operations
{
    public class RestComputedDetailsLoader : IRestOperationLoadedHook
    {
        /// <summary>
        /// Matches an id of the form name, space, then a lowercase hyphenated GUID in parentheses.
        /// For example, "listUsers (1b4e28ba-2fa1-11d2-883f-0016d3cca427)" gives group 1
        /// "listUsers" and group 2 the GUID. Uppercase hex digits do not match, so such ids are
        /// left untouched.
        /// </summary>
        private static readonly Regex LegacyImportedOperationIdRegex = new("^(.*) \\(([0-9a-f]{8}-(?:[0-9a-f]{4}-){3}[0-9a-f]{12})\\)$", RegexOptions.Compiled);

        private readonly RestJsonSchemaGenerator _generator;
        private readonly RestRegistryAccessor _registryAccessor;

        public RestComputedDetailsLoader(RestJsonSchemaGenerator generator, RestRegistryAccessor registryAccessor)
        {
            _generator = generator;
            _registryAccessor = registryAccessor;
        }

        public void OperationLoaded(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
        {
            if (operation.Details.ImportedOperationId is { } importedOperationId)
            {
                var possibleMigratedImportedOperationMatch = LegacyImportedOperationIdRegex.Match(importedOperationId);
                if (possibleMigratedImportedOperationMatch.Success)
                {
                    operation.Details.ImportedOperationId = possibleMigratedImportedOperationMatch.Groups[1].Value;
                    // The regex only accepts a well-formed GUID, so Guid.Parse cannot fail here.
                    operation.ImportStreamId = Guid.Parse(possibleMigratedImportedOperationMatch.Groups[2].Value);
                }
            }

            var request = operation.GetSingleRequest();

            // The id and stream id passed here are the values after any rewrite above.
            var loadedDetails = LoadComputedDetails(operation.Details.ImportedOperationId, request.ContentType, operation.ImportStreamId);

            // Both fields are overwritten on every load. When no imported operation is found,
            // JsonSchema takes whatever the result object leaves unset.
            operation.Details.OperationImported = loadedDetails.OperationImported;
            operation.Details.JsonSchema = loadedDetails.JsonSchema;
        }

        public RestOperationComputedDetails LoadComputedDetails(string importedOperationId, RestRequestContentType requestContentType, Guid? importStreamId)
        {
            var importedOperation = _registryAccessor.GetOperationById(importedOperationId, importStreamId);
            if (importedOperation == null)
            {
                return new RestOperationComputedDetails
                {
                    OperationImported = false,
                };
            }

            // A schema is produced only when the OpenAPI operation declares one for this content
            // type. Otherwise the operation still counts as imported, but JsonSchema is null.
            var schemaForContentType = importedOperation.OpenApiOperation.TryGetSchemaForContentType(requestContentType, out var openApiSchema)
                ? _generator.GenerateJsonSchema(openApiSchema)
                : null;

            return new RestOperationComputedDetails
            {
                OperationImported = true,
                JsonSchema = schemaForContentType,
            };
        }
    }
}
