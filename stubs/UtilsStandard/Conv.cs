// Stand-in for the maker's UtilsStandard library (not available): conversions.
using System;
using System.Text;

namespace UtilsStandard
{
    public static class Conv
    {
        /// <summary>Upper case hex, zero padded to digits.</summary>
        public static string IntToHexString(int value, int digits) => value.ToString("X" + digits);

        /// <summary>Clamps v to min..max.</summary>
        public static void Begrenzen(ref double v, double max, double min)
        {
            if (v > max) v = max;
            if (v < min) v = min;
        }

        /// <summary>At most maxLen bytes from start, up to the first 0.</summary>
        public static string StringASCIIFromByteArr(byte[] buff, int start, int maxLen, Encoding enc)
        {
            int end = start;
            while (end < buff.Length && end - start < maxLen && buff[end] != 0) end++;
            return enc.GetString(buff, start, end - start);
        }

        public static string StringFromByteArr(byte[] buff, int maxLen, Encoding enc) => StringASCIIFromByteArr(buff, 0, maxLen, enc);

        /// <summary>True for the digits 0..9.</summary>
        public static bool IsNumeric(char c) => c >= '0' && c <= '9';

        /// <summary>True when every character is one of A..Z, a..z, 0..9.</summary>
        public static bool IsAnumeric(this string s)
        {
            foreach (char c in s)
                if (!IsNumeric(c) && (c < 'A' || c > 'Z') && (c < 'a' || c > 'z')) return false;
            return true;
        }
    }
}
