/*
 * Says whether a command needs a project: none, optional or required.
 */
namespace Belvara.CliGenerator.Abstractions;

public enum BelvaraProjectRequirement
{
    None,
    Optional,
    Required
}
