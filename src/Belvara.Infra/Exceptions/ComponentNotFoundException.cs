/*
 * Exception raised when a keyed component lookup finds no match.
 */
using System;

namespace Belvara.Infra.Exceptions;

public class ComponentNotFoundException(string componentName, string name) : Exception(
	$"An {componentName} with the name {name} was not found")
{
}
