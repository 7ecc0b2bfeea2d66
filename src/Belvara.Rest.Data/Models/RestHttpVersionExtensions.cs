/*
 * Maps RestHttpVersion to the System.Net HttpVersion constants. Any value outside the three
 * members, such as an out-of-range cast integer, throws ArgumentOutOfRangeException.
 */
using System.Net;

namespace Belvara.Rest.Data.Models;

public static class RestHttpVersionExtensions
{
	public static Version ToVersion(this RestHttpVersion version)
	{
		return version switch
		{
			RestHttpVersion.Http11 => HttpVersion.Version11,
			RestHttpVersion.Http20 => HttpVersion.Version20,
			RestHttpVersion.Http30 => HttpVersion.Version30,
			_ => throw new ArgumentOutOfRangeException(nameof(version), version, null)
		};
	}
}
