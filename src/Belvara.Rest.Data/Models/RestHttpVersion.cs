/*
 * HTTP versions that can be chosen for a request: 1.1, 2.0 and 3.0.
 */
namespace Belvara.Rest.Data.Models;

public enum RestHttpVersion
{
	Http11,
	Http20,
	Http30
}
