/*
 * Parses Scriban template text through a memory cache keyed by the text itself, so repeated inputs
 * share one parsed Template. Helpers return the AST body or the node at a given position.
 */
using System.Diagnostics.CodeAnalysis;
using Belvara.Core.Extensions;
using Belvara.Core.Models;
using Belvara.Infra;
using Microsoft.Extensions.Caching.Memory;
using Scriban;
using Scriban.Parsing;
using Scriban.Syntax;

namespace Belvara.Core.Templating;

public class ScribanTemplateParser
{
	private readonly IMemoryCache<string, Template> _cache;

	public ScribanTemplateParser(IMemoryCache<string, Template> cache)
	{
		this._cache = cache;
	}

	[return: NotNullIfNotNull(nameof(template))]
	internal Template? Parse(string? template)
	{
		// Each entry's size is the template text length, so a size-limited cache charges longer
		// templates more. Null input returns null without touching the cache.
		return template is null
			? null
			: this._cache.GetOrCreate(
				template,
				static t => Template.Parse(t),
				static (t, _) => new MemoryCacheEntryOptions { Size = t.Length }
			);
	}

	internal ScriptBlockStatement? ParseToAst(string input)
	{
		return this.Parse(input)?.Page.Body;
	}

	/// <summary>
	/// Finds the most specific node matching the given zero-based <see cref="SourcePosition"/>.
	/// </summary>
	/// <returns>The node or null.</returns>
	internal ScriptNode? ParseToAstAndFindMostSpecific(string input, SourcePosition position)
	{
		var template = this.Parse(input);
		if (template is null)
		{
			return null;
		}

		return template.Page.Body.FindMostSpecific(position);
	}
}
