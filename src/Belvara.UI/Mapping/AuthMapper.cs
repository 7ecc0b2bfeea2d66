/*
 * Declares Mapperly-generated conversions between data and UI auth configurations, from the create
 * model, and from operation auth state to its UI form. One hand-written helper handles the
 * auth-state payload.
 */
using System.Collections.Generic;
using System.Text.Json;
using Belvara.Core.Api.Auth;
using Belvara.UI.Models.Auth;
using Riok.Mapperly.Abstractions;
using AuthConfig = Belvara.UI.Models.Auth.AuthConfig;

namespace Belvara.UI.Mapping
{
    [Mapper]
    public sealed partial class AuthMapper : BaseMapper
    {
        public partial AuthConfig MapToUiAuthConfig(Data.Models.AuthConfig authConfig);

        public partial List<AuthConfig> MapToUiAuthConfigs(List<Data.Models.AuthConfig> authConfigs);

        public partial Data.Models.AuthConfig MapFromUiAuthConfig(AuthConfig authConfig);

        public partial Data.Models.AuthConfig MapFromUiAuthConfig(CreateAuthConfigModel authConfig);

        public partial OperationAuthState MapToUiOperationAuthState(IOperationAuthState authState);

        /// <summary>
        /// Serializes the state into a raw JSON token; a null state gives a null token.
        /// </summary>
        private Newtonsoft.Json.Linq.JRaw MapAuthStateToJRaw(IAuthState authState)
            => MapObjectToOptionalJRaw(authState);
    }
}
