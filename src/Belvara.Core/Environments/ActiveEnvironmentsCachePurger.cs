/*
 * Two cache purgers over EnvironmentStorage, one for active environments and one for user
 * environments. Both return false for EnabledByDefault and simply return the storage's purge task.
 */
using System.Threading.Tasks;
using Belvara.Core.Api.Cache;
using Belvara.Data;

namespace Belvara.Core.Environments
{
    public partial class ActiveEnvironmentsCachePurger : ICachePurger
    {
        public ActiveEnvironmentsCachePurger(EnvironmentStorage storage)
        {
            _storage = storage;
        }

        public bool EnabledByDefault => false;

        public Task Purge()
        {
            return _storage.PurgeActiveEnvironments();
        }
    }

    public partial class UserEnvironmentsCachePurger : ICachePurger
    {
        public UserEnvironmentsCachePurger(EnvironmentStorage storage)
        {
            _storage = storage;
        }

        public bool EnabledByDefault => false;

        public Task Purge()
        {
            return _storage.PurgeUserEnvironments();
        }
    }
}
