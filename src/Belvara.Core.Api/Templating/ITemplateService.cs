namespace Belvara.Core.Api.Templating;

/// <summary>
/// Interface used for accessing Belvara core templating and example values.
/// Use this to create a template context to process Belvara templates like {{ now }}.
/// </summary>
public interface ITemplateService
{
    /// <summary>
    /// Creates a template context that can be used to render templates.
    /// </summary>
    /// <returns>A new template context.</returns>
    ITemplateContext NewContext();
}

/// <summary>
/// Context that holds template state and allows processing templates.
/// When using the context in a block, be sure to dispose it when done.
/// </summary>
public interface ITemplateContext : IDisposable
{
    /// <summary>
    /// Renders the input but will return null if input is null.
    /// </summary>
    /// <param name="input">Input to render.</param>
    /// <returns>The rendered output, or null.</returns>
    Task<string?> RenderIfNotNull(string? input);

    /// <summary>
    /// Renders the input.
    /// </summary>
    /// <param name="input">Input to render.</param>
    /// <returns>The rendered output.</returns>
    Task<string> Render(string input);
}
