/*
 * Defines the contract that AddUiEvents registers event services under.
 */
namespace Belvara.UI.Api.UiServices;

#pragma warning disable CA1711

public interface IUiEventService
{
    void Register();
}
