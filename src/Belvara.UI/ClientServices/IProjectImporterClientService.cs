/*
 * Client callback asking the UI to show the project import view.
 */
namespace Belvara.UI.ClientServices;

public interface IProjectImporterClientService
{
    Task ShowProjectImport();
}
