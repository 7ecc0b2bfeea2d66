namespace Belvara.Importer.Postman.Models;

/// <summary>
/// Auth types a collection can name; read and written by AuthTypeConverter.
/// </summary>
internal enum AuthType { Apikey, Awsv4, Basic, Bearer, Digest, Edgegrid, Hawk, Noauth, Ntlm, Oauth1, Oauth2 };
