// Stand-in for the maker's UtilsStandard library (not available): range and bit helpers.
namespace UtilsStandard
{
    public static class Ranges
    {
        /// <summary>Clamps value to min..max.</summary>
        public static int Limit(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static double Limit(double value, double min, double max) => value < min ? min : value > max ? max : value;
    }

    public static class BitOps
    {
        /// <summary>True when bit (0 = least significant) is set.</summary>
        public static bool GetBit(uint value, int bit) => (value >> bit & 1) != 0;
    }
}
