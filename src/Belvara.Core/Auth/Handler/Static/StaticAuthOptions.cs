namespace Belvara.Core.Auth.Handler.Static
{
    public record StaticAuthOptions
    {
        /// <summary>
        /// Defaults to empty, not null; record equality compares this value.
        /// </summary>
        public string Value { get; set; } = string.Empty;
    }
}
