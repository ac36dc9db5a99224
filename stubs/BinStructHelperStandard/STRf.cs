// Stand-in for the maker's BinStructHelperStandard library (not available): a fixed-width string field.
using System;
using System.Text;

namespace BinStructHelperStandard
{
    /// <summary>
    /// A string of exactly Length bytes in the given encoding, zero padded; reading stops at the first 0.
    /// </summary>
    public class STRf : IBinStructConverter
    {
        readonly Encoding encoding;

        public STRf(int length, Encoding encoding)
        {
            Length = length;
            this.encoding = encoding;
            Value = string.Empty;
        }

        readonly int Length;
        public string Value { get; set; }
        public int ByteBuffSize => Length;

        public ConvResult FromByteBuff(byte[] buff)
        {
            if (buff == null || buff.Length != Length) return ConvResult.errAmountData;
            int end = Array.IndexOf(buff, (byte)0);
            Value = encoding.GetString(buff, 0, end < 0 ? buff.Length : end);
            return ConvResult.ok;
        }

        public byte[] ToByteBuff()
        {
            var b = encoding.GetBytes(Value ?? string.Empty);
            Array.Resize(ref b, Length);
            return b;
        }
    }
}
