/*
 * Client callbacks for a changed active environment, which may be null, and for updated
 * environment lists.
 */
using Belvara.Core;
using Environment = Belvara.UI.Models.Environments.Environment;

namespace Belvara.UI.ClientServices;

public interface IEnvironmentClientService
{
    Task ActiveEnvironmentChanged(DataEventArgs<Environment?> environment);

    Task EnvironmentsChanged(DataEventArgs<List<Environment>> environments);
}
