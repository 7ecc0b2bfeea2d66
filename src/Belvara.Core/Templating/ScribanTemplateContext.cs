/*
 * Represents one rendering session. It wraps a Scriban TemplateContext together with a
 * dependency-injection scope whose provider is attached to the context and supplies the parser.
 * Disposing the context disposes that scope.
 */
using Belvara.Core.Api.Templating;
using Belvara.Core.Exceptions;
using Belvara.Core.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Scriban;
using Scriban.Syntax;

namespace Belvara.Core.Templating;

internal sealed class ScribanTemplateContext : ITemplateContext, IDisposable
{
	private readonly TemplateContext _context;
	private readonly ScribanTemplateParser _parser;
	private readonly IServiceScope _scope;

	internal ScribanTemplateContext(TemplateContext context, IServiceScopeFactory scopeFactory)
	{
		this._context = context;

		this._scope = scopeFactory.CreateScope();
		this._parser = this._scope.ServiceProvider.GetRequiredService<ScribanTemplateParser>();

		this._context.SetServiceProvider(this._scope.ServiceProvider);
	}

	public void Dispose()
	{
		this._scope.Dispose();
	}

	public async Task<string?> RenderIfNotNull(string? input)
	{
		// Null, empty and whitespace-only input is returned as-is, without parsing.
		if (string.IsNullOrWhiteSpace(input))
		{
			return input;
		}

		return await this.Render(input);
	}

	public async Task<string> Render(string input)
	{
		var template = this._parser.Parse(input);

		// Parse errors surface as TemplateParserException before rendering. Runtime script errors
		// are wrapped in TemplateRenderException, and other exceptions pass through.
		if (template.HasErrors)
		{
			throw new TemplateParserException(template.Messages);
		}

		try
		{
			return await template.RenderAsync(this._context);
		}
		catch (ScriptRuntimeException ex) // e.g. indexing errors
		{
			throw new TemplateRenderException(ex);
		}
	}
}
