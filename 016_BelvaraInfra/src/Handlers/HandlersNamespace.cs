namespace Belvara.Infra.Handlers;

internal static class HandlersNamespace;
