// Stand-in for the maker's UtilsStandard library (not available): debug output.
namespace UtilsStandard
{
    public static class DebugHelper
    {
        public static void WriteLine(string text) => System.Diagnostics.Debug.WriteLine(text);
    }
}
