namespace Belvara.Core.Auth.Handler.Static
{
    public partial class StaticAuthHandler : IAuthHandler<StaticAuthOptions, StaticAuthState>
    {
        /// <summary>
        /// Name under which the static provider identifies itself.
        /// </summary>
        public const string ProviderName = "static";
    }
}
