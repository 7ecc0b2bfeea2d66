/*
 * Theme choices: follow the operating system, or force light or dark.
 */
namespace Belvara.Data.Models;

public enum AppTheme
{
    OsDefault,
    Light,
    Dark
}
