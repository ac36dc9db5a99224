// Stand-in for the maker's Utils library (not available): the interpolation, bit and system icon helpers the controls call.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Utils
{
    public static class Calc
    {
        /// <summary>The y on the line through (x1, y1) and (x2, y2) at x.</summary>
        public static double LinApprox(double x, double x1, double y1, double x2, double y2) => y1 + (x - x1) * (y2 - y1) / (x2 - x1);
    }

    public static class BitOps
    {
        public static bool GetBit(this ulong value, int bit) => ((value >> bit) & 1) != 0;
    }

    public static class SystemIconsWpf
    {
        /// <summary>The icon (e.g. one of System.Drawing.SystemIcons) as a WPF Image.</summary>
        public static Image GetSystemInconAsImage(System.Drawing.Icon icon) =>
            new Image() { Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()) };
    }
}
