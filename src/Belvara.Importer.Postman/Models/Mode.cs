namespace Belvara.Importer.Postman.Models;

/// <summary>
/// How a body is given; read and written by ModeConverter.
/// </summary>
internal enum Mode { File, Formdata, Graphql, Raw, Urlencoded };
