/*
 * Implements IWindowStorage by converting between SpiderEye's WindowInformation and the app's data
 * model. Storing maps the name and the info into one record before saving it. Loading fetches by
 * that same name and maps the result back, so the name is the key in both directions.
 */
using Belvara.Core.Utils;
using Belvara.UI.Mapping;
using SpiderEye;
using WindowInformation = SpiderEye.WindowInformation;

namespace Belvara.UI.UiServices;

public class WindowUiStorage : IWindowStorage
{
    private readonly WindowInformationService _windowInformationService;
    private readonly WindowInformationMapping _mapper;

    public WindowUiStorage(WindowInformationService windowInformationService, WindowInformationMapping mapper)
    {
        _windowInformationService = windowInformationService;
        _mapper = mapper;
    }

    public void StoreWindowInformation(string name, WindowInformation windowInformation)
    {
        var info = _mapper.MapToDataWindowInformation(name, windowInformation);
        _windowInformationService.StoreWindowInformation(info);
    }

    public WindowInformation LoadWindowInformation(string name)
    {
        var info = _windowInformationService.GetWindowInformation(name);
        return _mapper.MapFromDataWindowInformation(info);
    }
}
