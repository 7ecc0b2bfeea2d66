/*
 * Converts import streams between data and UI models. Going to the UI, the copy includes the
 * importer name, the missing-operation and directory-prefix settings, and the options object as a
 * raw JSON token. Coming back, a generated copy fills everything but the options. The options text
 * is then deserialized into the caller's options type, and the result is built as the closed
 * Data.ImportStream generic for that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Belvara.UI.Models.ImportStreams;
using Riok.Mapperly.Abstractions;

namespace Belvara.UI.Mapping
{
    using Data = Belvara.Data.Models;

    [Mapper]
    public sealed partial class ImporterMapper : BaseMapper
    {
        [MapProperty(
            nameof(Data.ImportStream.RawOptions),
            nameof(ImportStream.Options))]
        public ImportStream MapToUiImportStream(Data.ImportStream importStream)
        {
            // A null RawOptions gives a null Options token rather than serialized text.
            return new ImportStream
            {
                Id = importStream.Id,
                Name = importStream.Name,
                ImporterName = importStream.ImporterName,
                CreateMissingOperations = importStream.CreateMissingOperations,
                CreateMissingOperationsDirectory = importStream.CreateMissingOperationsDirectory,
                TrimOperationsDirectoryPrefix = importStream.TrimOperationsDirectoryPrefix,
                Options = MapObjectToOptionalJRaw(importStream.RawOptions),
            };
        }

        public List<ImportStream> MapToUiImportStreams(List<Data.ImportStream> importStreams)
        {
            return importStreams.Select(x => MapToUiImportStream(x)).ToList();
        }

        /// <summary>
        /// Example: optionsType T with Options text {"a":1} produces a Data.ImportStream&lt;T&gt;
        /// whose options are that text deserialized as T. With no Options token, or a non-string
        /// value, the options argument is null.
        /// </summary>
        public Data.ImportStream MapFromUiImportStream(ImportStream importStream, Type optionsType)
        {
            Data.ImportStream nonGenericImportStream = MapNonGenericFromUiImportStream(importStream);
            string optionsAsString = importStream.Options?.Value as string;
            return CreateGenericImportStream(nonGenericImportStream, optionsType, optionsAsString);
        }

        public Data.ImportStream MapFromUiImportStream(CreateImportStreamModel importStream, Type optionsType)
        {
            Data.ImportStream nonGenericImportStream = MapNonGenericFromUiImportStream(importStream);
            string optionsAsString = importStream.Options?.Value as string;
            return CreateGenericImportStream(nonGenericImportStream, optionsType, optionsAsString);
        }

        /// <summary>
        /// Options are left out of the generated copy because they can only be typed once the
        /// generic wrapper is chosen.
        /// </summary>
        [MapperIgnoreTarget(nameof(Data.ImportStream.RawOptions))]
        private partial Data.ImportStream MapNonGenericFromUiImportStream(ImportStream importStream);

        /// <summary>
        /// The create model omits Id, so Id is skipped here as well and stays at its default.
        /// </summary>
        [MapperIgnoreTarget(nameof(Data.ImportStream.Id))]
        [MapperIgnoreTarget(nameof(Data.ImportStream.RawOptions))]
        private partial Data.ImportStream MapNonGenericFromUiImportStream(CreateImportStreamModel importStream);

        private Data.ImportStream CreateGenericImportStream(Data.ImportStream nonGenericImportStream, Type optionsType, string optionsAsString) => this.CreateGenericInstanceWithOptions(nonGenericImportStream, typeof(Data.ImportStream<>), optionsType, optionsAsString);
    }
}
