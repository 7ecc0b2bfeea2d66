/*
 * Process exit codes for CLI failures. The values start at 1, so none of them equals 0.
 */
namespace Belvara.Common;

public enum ExitCodes
{
    UnknownError = 1,
    InitializationFailed = 2,
    CouldNotFindProject = 3,
    ProjectNotFound = 4,
    EnvironmentNotFound = 5,
    Cancelled = 6,
    ProcessCancelled = 7,
    CliUserInputIncorrect = 8,
    CollectionWithGlobNotFound = 9,
    OperationInvocationFailed = 10,
}
