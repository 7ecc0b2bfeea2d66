/*
 * Formats byte counts with binary units up to TB: 1536 becomes "1.5 KB", 1023 stays "1023 B", and
 * larger values remain in TB.
 */
using System.Globalization;

namespace Belvara.Common.Utils;

public static class NumberFormatUtil
{
    private static readonly string[] SizeUnits = ["B", "KB", "MB", "GB", "TB"];

    public static string FormatSize(long sizeInBytes)
    {
        double size = sizeInBytes;
        var unit = 0;
        while (Math.Abs(size) >= 1024 && unit < SizeUnits.Length - 1)
        {
            size /= 1024;
            unit++;
        }

        return unit == 0
            ? $"{sizeInBytes} {SizeUnits[0]}"
            : size.ToString("0.##", CultureInfo.InvariantCulture) + " " + SizeUnits[unit];
    }
}
