namespace Belvara.Core.Scripting
{
    public partial class CoreScriptApiProvider
    {
        /// <summary>
        /// Readonly, so one service provider serves this instance for its whole lifetime.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
    }
}
