/*
 * Translates certificates between data and UI shapes. Going to the UI, the options object is
 * serialized into a raw JSON token. Coming back, a Mapperly-generated copy fills every member
 * except the options. The options text is then deserialized into the caller-supplied type, and
 * BaseMapper wraps the copy in the matching closed Data.Certificate generic type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvara.UI.Models;
using Belvara.UI.Models.Certificates;
using Riok.Mapperly.Abstractions;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using Belvara.Common.Utils;

namespace Belvara.UI.Mapping
{
    using Data = Belvara.Data.Models;

    [Mapper]
    public sealed partial class CertificateMapper : BaseMapper
    {
        [MapProperty(
            nameof(Data.Certificate.RawOptions),
            nameof(Certificate.Options))]
        public Certificate MapToUiCertificate(Data.Certificate certificate)
        {
            // RawOptions go through MapObjectToOptionalJRaw, so missing options become a null
            // token rather than serialized text.
            return new Certificate
            {
                Name = certificate.Name,
                Type = certificate.Type,
                Id = certificate.Id,
                Options = MapObjectToOptionalJRaw(certificate.RawOptions),
            };
        }

        public List<Certificate> MapToUiCertificates(List<Data.Certificate> certificates)
        {
            return certificates.Select(x => MapToUiCertificate(x)).ToList();
        }

        public Data.Certificate MapFromUiCertificate(Certificate certificate, Type optionsType)
        {
            Data.Certificate nonGenericCertificate = MapNonGenericFromUiCertificate(certificate);
            // A missing options token, or one holding a non-string value, gives null here, and the
            // generic certificate is then built with null options.
            string optionsAsString = certificate.Options?.Value as string;
            return CreateGenericCertificate(nonGenericCertificate, optionsType, optionsAsString);
        }

        public Data.Certificate MapFromUiCertificate(CreateCertificateModel certificate, Type optionsType)
        {
            Data.Certificate nonGenericCertificate = MapNonGenericFromUiCertificate(certificate);
            string optionsAsString = certificate.Options?.Value as string;
            return CreateGenericCertificate(nonGenericCertificate, optionsType, optionsAsString);
        }

        /// <summary>
        /// RawOptions is skipped because CreateGenericCertificate supplies the typed options
        /// afterwards.
        /// </summary>
        [MapperIgnoreTarget(nameof(Data.Certificate.RawOptions))]
        private partial Data.Certificate MapNonGenericFromUiCertificate(Certificate certificate);

        /// <summary>
        /// Id is skipped as well because the create model does not supply one, so it stays at its
        /// default.
        /// </summary>
        [MapperIgnoreTarget(nameof(Data.Certificate.Id))]
        [MapperIgnoreTarget(nameof(Data.Certificate.RawOptions))]
        private partial Data.Certificate MapNonGenericFromUiCertificate(CreateCertificateModel certificate);

        private Data.Certificate CreateGenericCertificate(Data.Certificate nonGenericCertificate, Type optionsType, string optionsAsString) => this.CreateGenericInstanceWithOptions(nonGenericCertificate, typeof(Data.Certificate<>), optionsType, optionsAsString);
    }
}
