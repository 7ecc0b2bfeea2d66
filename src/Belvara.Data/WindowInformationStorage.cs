/*
 * Stores window position, size and maximised state by window name in the global database.
 */
using System.Linq;
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;

namespace Belvara.Data;

public class WindowInformationStorage
{
    private readonly GlobalDbContext _context;

    public WindowInformationStorage(GlobalDbContext context)
    {
        _context = context;
    }

    public WindowInformation GetWindowInformation(string name)
    {
        // Returns null when no window with that name is stored.
        return _context.WindowInformations.FirstOrDefault(x => x.Name == name);
    }

    public void StoreWindowInformation(WindowInformation windowInformation)
    {
        // AsTracking makes the context track the loaded row, so the property changes below are
        // written by SaveChanges even if queries are not tracked by default.
        var existingWindow = _context.WindowInformations.AsTracking().FirstOrDefault(x => x.Name == windowInformation.Name);
        if (existingWindow == null)
        {
            _context.WindowInformations.Add(windowInformation);
        }
        else
        {
            // Name is not copied because it is the key the row was found by.
            existingWindow.X = windowInformation.X;
            existingWindow.Y = windowInformation.Y;
            existingWindow.Width = windowInformation.Width;
            existingWindow.Height = windowInformation.Height;
            existingWindow.Maximised = windowInformation.Maximised;
        }

        _context.SaveChanges();
    }
}
