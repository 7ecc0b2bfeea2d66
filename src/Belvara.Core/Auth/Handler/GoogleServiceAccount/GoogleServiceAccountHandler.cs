/*
 * Authenticates as a Google service account by reading its JSON key file and handing the result to
 * the JWT profile handler. The file path goes through the path provider and then the active
 * project's ToAbsPath, is checked to exist, is parsed, and must have type "service_account".
 * Either failed check raises a precondition exception with a localized message. The key's private
 * key id, private key and client email become the JWT key id, signing key and issuer. Its token
 * URI is both the audience and the token endpoint, so the JWT handler makes no discovery request.
 * The JWT handler fills the shared TokenAuthState.
 */
using Belvara.Core.Auth.Handler.Common;
using Belvara.Core.Auth.Handler.JwtProfile;
using Belvara.Core.Exceptions;
using Belvara.Core.Projects;
using Belvara.Core.Resources;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;

namespace Belvara.Core.Auth.Handler.GoogleServiceAccount;

public partial class GoogleServiceAccountHandler
{
    private const string TypeServiceAccount = "service_account";

    private readonly JwtProfileHandler _jwtProfileHandler;
    private readonly IFileService _fileService;
    private readonly ProjectAccessor _projectAccessor;
    private readonly IPathProvider _pathProvider;

    public GoogleServiceAccountHandler(
        JwtProfileHandler jwtProfileHandler,
        IFileService fileService,
        ProjectAccessor projectAccessor,
        IPathProvider pathProvider)
    {
        _jwtProfileHandler = jwtProfileHandler;
        _fileService = fileService;
        _projectAccessor = projectAccessor;
        _pathProvider = pathProvider;
    }

    public string Name => ProviderName;

    public async Task HandleAuth(Guid id, GoogleServiceAccountOptions options, TokenAuthState state)
    {
        // A missing File option becomes an empty path instead of passing null into path
        // resolution.
        var keyFile = await ReadKeyFile(options.File ?? string.Empty);
        var profileOptions = new JwtProfileOptions
        {
            KeyId = keyFile.PrivateKeyId,
            SigningKey = keyFile.PrivateKey,
            Audience = keyFile.TokenUri,
            Issuer = keyFile.ClientEmail,
            Scope = options.Scope,
            TokenEndpoint = keyFile.TokenUri,
        };

        await _jwtProfileHandler.HandleAuth(id, profileOptions, state);
    }

    private async Task<GoogleServiceAccountFileContent> ReadKeyFile(string keyFilePath)
    {
        keyFilePath = _pathProvider.ExpandPath(keyFilePath);
        keyFilePath = _projectAccessor.ActiveProject.ToAbsPath(keyFilePath);

        if (!_fileService.Exists(keyFilePath))
        {
            throw new GoogleServiceAccountAuthPreconditionFailedException(
                $"Google service account key file not found {keyFilePath}.",
                Strings.Exceptions_Auth_GoogleServiceAccount_KeyFileNotFound,
                keyFilePath);
        }

        var keyFile = await _fileService.ReadJson<GoogleServiceAccountFileContent>(keyFilePath);

        // The ordinal comparison makes the type check case-sensitive, and a null Type fails it.
        if (!TypeServiceAccount.Equals(keyFile.Type, StringComparison.Ordinal))
        {
            throw new GoogleServiceAccountAuthPreconditionFailedException(
                $"Google service account type {keyFile.Type} is not a {TypeServiceAccount}.",
                Strings.Exceptions_Auth_GoogleServiceAccount_TypeMismatch,
                keyFile.Type,
                TypeServiceAccount);
        }

        return keyFile;
    }
}
