// Stand-in for the maker's BinStructHelperStandard library (not available): a GUID in its 16-byte form.
using System;

namespace BinStructHelperStandard
{
    public class T_GUID : IBinStructConverter
    {
        public Guid GUID { get; set; }
        public int ByteBuffSize => 16;

        public ConvResult FromByteBuff(byte[] buff)
        {
            if (buff == null || buff.Length != 16) return ConvResult.errAmountData;
            GUID = new Guid(buff);
            return ConvResult.ok;
        }

        public byte[] ToByteBuff() => GUID.ToByteArray();
    }
}
