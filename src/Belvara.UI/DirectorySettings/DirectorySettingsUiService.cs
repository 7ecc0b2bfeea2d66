/*
 * Serves directory settings to the UI. It resolves effective settings for an operation's
 * directory, reads a directory's own settings alongside inherited ones, and saves edits through
 * the mapper.
 */
using Belvara.Common.Utils;
using Belvara.UI.Models.DirectorySettings;
using Belvara.UI.Mapping;

namespace Belvara.UI.DirectorySettings;

public class DirectorySettingsUiService
{
    private readonly Core.DirectorySettings.DirectorySettingsService _directorySettingsService;
    private readonly DirectorySettingsMapper _mapper;

    public DirectorySettingsUiService(
        Core.DirectorySettings.DirectorySettingsService directorySettingsService,
        DirectorySettingsMapper mapper)
    {
        _directorySettingsService = directorySettingsService;
        _mapper = mapper;
    }

    public async Task<DirectorySettingsEntry> ResolveSettings(string operationPath)
    {
        // Settings are resolved for the directory derived from the operation path, not for the
        // operation path itself.
        var directoryPath = PathUtils.GetDirectoryNameOrThrow(operationPath);
        var entry = await _directorySettingsService.ResolveSettings(directoryPath);
        return _mapper.MapToUiDirectorySettingsEntry(entry);
    }

    public async Task<InheritedDirectorySettings> GetSettings(GetDirectorySettingsRequest request)
    {
        // Own and inherited settings are fetched in two sequential calls and returned together,
        // each mapped on its own.
        var settings = await _directorySettingsService.GetSettings(request.Path, request.EnvironmentId);
        var inherited = await _directorySettingsService.ResolveInheritedSettings(request.Path, request.EnvironmentId);
        return new InheritedDirectorySettings()
        {
            Settings = _mapper.MapToUiDirectorySettingsEntry(settings),
            InheritedSettings = _mapper.MapToUiDirectorySettingsEntry(inherited),
        };
    }

    public Task Save(SaveDirectorySettingsRequest request)
    {
        // Only the settings are mapped, and the path goes to the core unchanged.
        return _directorySettingsService.SaveSettings(request.Path, _mapper.MapFromUiDirectorySettingsEntry(request.DirectorySettings));
    }
}
