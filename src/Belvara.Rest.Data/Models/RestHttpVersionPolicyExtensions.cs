/*
 * Converts the stored policy into the HttpVersionPolicy used by .NET HTTP requests, mapping each
 * member to one member. An undefined value, for example (RestHttpVersionPolicy)7, throws
 * ArgumentOutOfRangeException instead of falling back to a default.
 */
namespace Belvara.Rest.Data.Models;

public static class RestHttpVersionPolicyExtensions
{
	public static HttpVersionPolicy ToPolicy(this RestHttpVersionPolicy policy)
	{
		return policy switch
		{
			RestHttpVersionPolicy.Exact => HttpVersionPolicy.RequestVersionExact,
			RestHttpVersionPolicy.ExactOrHigher => HttpVersionPolicy.RequestVersionOrHigher,
			RestHttpVersionPolicy.ExactOrLower => HttpVersionPolicy.RequestVersionOrLower,
			_ => throw new ArgumentOutOfRangeException(nameof(policy), policy, null)
		};
	}
}
