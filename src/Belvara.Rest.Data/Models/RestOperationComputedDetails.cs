namespace Belvara.Rest.Data.Models;

public class RestOperationComputedDetails
{
	/// <summary>
	///     This value must be computed when loading the operation.
	///     No user input is allowed.
	/// </summary>
	public bool? OperationImported { get; set; }

	/// <summary>
	/// A computed value like OperationImported, not user input.
	/// </summary>
	public string? JsonSchema { get; set; }
}
