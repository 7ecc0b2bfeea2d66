/*
 * Converts environments between data and UI models. Going to the UI, the global, user and merged
 * JSON contents are serialized to strings. Coming back, those strings are parsed into
 * JsonElements, and the other members are copied directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Belvara.Common.Utils;
using Belvara.UI.Models.Environments;
using Riok.Mapperly.Abstractions;
using Environment = Belvara.UI.Models.Environments.Environment;

namespace Belvara.UI.Mapping
{
    using Data = Belvara.Data.Models;

    [Mapper]
    public sealed partial class EnvironmentMapper : BaseMapper
    {
        public Environment MapToUiEnvironment(Data.Environment environment)
        {
            // Each content element is serialized with JsonUtil, so the UI text is whatever
            // JsonUtil.Serialize produces, which may differ in layout from the element's original
            // text.
            return new Environment
            {
                Id = environment.Id,
                Name = environment.Name,
                Color = environment.Color,
                GlobalContent = MapJsonElementToFormattedString(environment.GlobalContent),
                UserContent = MapJsonElementToFormattedString(environment.UserContent),
                MergedContent = MapJsonElementToFormattedString(environment.MergedContent),
            };
        }

        public List<Environment> MapToUiEnvironments(List<Data.Environment> environments)
        {
            return environments.Select(x => MapToUiEnvironment(x)).ToList();
        }

        /// <summary>
        /// All three strings are parsed with the non-optional helper, so each must hold JSON that
        /// JsonUtil can read.
        /// </summary>
        public Data.Environment MapFromUiEnvironment(Environment environment)
        {
            return new Data.Environment
            {
                Id = environment.Id,
                Name = environment.Name,
                Color = environment.Color,
                GlobalContent = MapStringToJsonElement(environment.GlobalContent),
                UserContent = MapStringToJsonElement(environment.UserContent),
                MergedContent = MapStringToJsonElement(environment.MergedContent),
            };
        }

        /// <summary>
        /// The create model carries no Id or merged content, so both stay at their defaults on the
        /// new data environment.
        /// </summary>
        public Data.Environment MapFromUiEnvironment(CreateEnvironmentModel environment)
        {
            return new Data.Environment
            {
                Name = environment.Name,
                Color = environment.Color,
                GlobalContent = MapStringToJsonElement(environment.GlobalContent),
                UserContent = MapStringToJsonElement(environment.UserContent),
            };
        }
    }
}
