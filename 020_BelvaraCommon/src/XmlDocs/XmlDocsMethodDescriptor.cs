namespace Belvara.Common.XmlDocs;

public sealed record XmlDocsMethodDescriptor(string Type, string Method, params string[] ParamTypes)
{
    public bool Equals(XmlDocsMethodDescriptor? other)
        => other is not null && Type == other.Type && Method == other.Method && (ParamTypes ?? []).SequenceEqual(other.ParamTypes ?? []);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(Type);
        hash.Add(Method);
        foreach (var paramType in ParamTypes ?? [])
        {
            hash.Add(paramType);
        }

        return hash.ToHashCode();
    }
}
