/*
 * Client callback asking the UI to start the tour.
 */
namespace Belvara.UI.ClientServices;

public interface ITourClientService
{
    Task StartTour();
}
