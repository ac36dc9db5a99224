// Stand-in for the maker's UtilsStandard library (not available): the empty Utils class that callers import.
namespace UtilsStandard
{
    public static class Utils
    {
    }
}
