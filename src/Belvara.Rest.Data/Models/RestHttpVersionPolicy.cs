/*
 * How strictly the chosen HTTP version is enforced when a request is sent.
 */
namespace Belvara.Rest.Data.Models;

public enum RestHttpVersionPolicy
{
	Exact,
	ExactOrHigher,
	ExactOrLower
}
