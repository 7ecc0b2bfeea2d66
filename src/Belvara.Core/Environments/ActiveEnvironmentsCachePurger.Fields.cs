using Belvara.Data;

namespace Belvara.Core.Environments
{
    public partial class ActiveEnvironmentsCachePurger
    {
        /// <summary>
        /// Two separate partial classes each declare their own storage field in this file.
        /// </summary>
        private readonly EnvironmentStorage _storage;
    }

    public partial class UserEnvironmentsCachePurger
    {
        private readonly EnvironmentStorage _storage;
    }
}
