namespace Belvara.Core.Auth.Handler.System
{
    public partial class SystemCredentialsHandler
    {
        /// <summary>
        /// Provider name that this handler reports through Name.
        /// </summary>
        public const string ProviderName = "system";
    }
}
