namespace Belvara.Core.Auth.Handler.Static
{
    public partial class StaticAuthState
    {
        public string NonPrefixedAuthValue { get; set; } = string.Empty;

        /// <summary>
        /// False by default, because an empty value alone cannot show whether initialisation ran.
        /// </summary>
        public bool IsInitialized { get; set; }
    }
}
