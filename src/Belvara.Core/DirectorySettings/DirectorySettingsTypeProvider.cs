using Belvara.Core.Api.DirectorySettings;
using Belvara.Data.Utils;
using Belvara.Infra.Adapters;

namespace Belvara.Core.DirectorySettings
{
    /// <summary>
    /// Each invoker's settings type is the options type of its directory settings provider.
    /// </summary>
    public class DirectorySettingsTypeProvider(AdapterProvider<string, IDirectorySettingsProviderAdapter> providers) : IDirectorySettingsTypeProvider
    {
        public Type GetDirectorySettingsType(string invokerName)
        {
            return providers.GetRequiredAdapter(invokerName).OptionsType;
        }
    }
}
