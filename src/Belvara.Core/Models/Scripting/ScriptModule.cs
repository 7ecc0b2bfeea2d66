/*
 * Hold script module and type declaration data as immutable values: each property is set once by
 * an internal constructor, so only this assembly creates instances. A module records its location,
 * name, content and where its type declaration is found.
 */
namespace Belvara.Core.Models.Scripting;

public class ScriptModule
{
    internal ScriptModule(Uri location, string name, string typeDeclarationLocation, string content)
    {
        Name = name;
        TypeDeclarationLocation = typeDeclarationLocation;
        Content = content;
        Location = location;
    }

    public Uri Location { get; }

    public string Name { get; }

    public string TypeDeclarationLocation { get; }

    public string Content { get; }
}

public class ScriptTypeDeclaration
{
    internal ScriptTypeDeclaration(Uri location, string name, ScriptTypeDeclarationType type, string content)
    {
        Location = location;
        Name = name;
        Type = type;
        Content = content;
    }

    public Uri Location { get; }

    public string Name { get; }

    public ScriptTypeDeclarationType Type { get; }

    public string Content { get; }
}
