/*
 * Converts directory settings entries between data and UI forms; each option is keyed by name.
 * Going to the UI, every option value becomes a raw JSON token. Coming back, a Mapperly-generated
 * method copies the scalar members. Each option's JSON text is then deserialized into the CLR type
 * that the injected type provider returns for its key. Blank or {} options are dropped rather than
 * stored.
 */
using System.Collections.Generic;
using System.Linq;
using Belvara.Common.Utils;
using Belvara.Data.Utils;
using Belvara.UI.Models.DirectorySettings;
using Riok.Mapperly.Abstractions;

namespace Belvara.UI.Mapping
{
    [Mapper]
    public sealed partial class DirectorySettingsMapper : BaseMapper
    {
        /// <summary>
        /// Resolves each option key to the type its JSON text is deserialized into.
        /// </summary>
        private readonly Belvara.Data.Utils.IDirectorySettingsTypeProvider _directorySettingsTypeProvider;

        public DirectorySettingsMapper(Belvara.Data.Utils.IDirectorySettingsTypeProvider directorySettingsTypeProvider)
        {
            _directorySettingsTypeProvider = directorySettingsTypeProvider;
        }

        public DirectorySettingsEntry MapToUiDirectorySettingsEntry(Belvara.Data.Models.DirectorySettingsEntry directorySettingsEntry)
        {
            var entry = new DirectorySettingsEntry();

            // A null Options dictionary is left unset on the UI entry rather than replaced with an
            // empty one.
            if (directorySettingsEntry.Options is not null)
            {
                entry.Options = MapToDictionary(directorySettingsEntry.Options);
            }

            entry.EnvironmentId = directorySettingsEntry.EnvironmentId;
            entry.AuthId = directorySettingsEntry.AuthId;
            entry.ResetAuth = directorySettingsEntry.ResetAuth;
            entry.ClientCertificateId = directorySettingsEntry.ClientCertificateId;
            entry.ResetClientCertificate = directorySettingsEntry.ResetClientCertificate;

            return entry;
        }

        public Belvara.Data.Models.DirectorySettingsEntry MapFromUiDirectorySettingsEntry(DirectorySettingsEntry directorySettingsEntry)
        {
            // A null UI entry maps to a fresh, empty data entry instead of throwing.
            if (directorySettingsEntry is null)
                return new Belvara.Data.Models.DirectorySettingsEntry();

            var entry = MapFromUiDirectorySettingsEntryBase(directorySettingsEntry);

            if (directorySettingsEntry.Options is null)
                return entry;

            // The generated base mapping skips Options, so the dictionary may need creating before
            // options are written into it.
            entry.Options ??= new Dictionary<string, object>();
            foreach (var (key, value) in directorySettingsEntry.Options)
            {
                var type = _directorySettingsTypeProvider.GetDirectorySettingsType(key);
                var rawText = value.Value as string;

                // Example: if key "a" holds whitespace-only text or the {} value, any existing
                // value under "a" is removed. Text {"x":1} is deserialized into the provider's
                // type for "a".
                if (string.IsNullOrWhiteSpace(rawText) || EmptyJRaw.Equals(value))
                {
                    // would otherwise be serialized to {}
                    entry.Options.Remove(key);
                    continue;
                }

                entry.Options[key] = JsonUtil.Deserialize(rawText, type);
            }

            return entry;
        }

        [MapperIgnoreTarget(nameof(Belvara.Data.Models.DirectorySettingsEntry.Options))]
        private partial Belvara.Data.Models.DirectorySettingsEntry MapFromUiDirectorySettingsEntryBase(DirectorySettingsEntry directorySettingsEntry);

        private Dictionary<string, Newtonsoft.Json.Linq.JRaw> MapToDictionary(Dictionary<string, object> source)
        {
            var dictionary = new Dictionary<string, Newtonsoft.Json.Linq.JRaw>(source.Count);

            foreach (var (key, value) in source)
            {
                dictionary[key] = MapObjectToJRaw(value);
            }

            return dictionary;
        }

        /// <summary>
        /// This is the reference value for the empty-object check; Equals compares it with each
        /// option by value, not by identity.
        /// </summary>
        private static readonly Newtonsoft.Json.Linq.JRaw EmptyJRaw = new Newtonsoft.Json.Linq.JRaw("{}");
    }
}
