/*
 * Names the operation whose latest history entry responses are saved, along with the target file
 * name.
 */
namespace Belvara.Grpc.UI.Models;

public class SaveLastResponseToFileModel
{
    public string OperationPath { get; set; } = string.Empty;

    public string FileName { get; set; } = string.Empty;
}
