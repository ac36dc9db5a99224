// Stand-in for the maker's BinStructHelperStandard library (not available): a date and time.
using System;

namespace BinStructHelperStandard
{
    /// <summary>
    /// A date and time to the second, as 4 bytes: the seconds since 1970-01-01 00:00:00 (UInt32, little-endian),
    /// wall-clock time without a time zone.
    /// </summary>
    public class T_DATIM : IBinStructConverter
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1);
        readonly Numeric<uint> seconds = new Numeric<uint>();

        public T_DATIM() { }

        public T_DATIM(DateTime value)
        {
            Value = value;
        }

        public DateTime Value
        {
            get => Epoch.AddSeconds(seconds.Value);
            set => seconds.Value = (uint)(long)(value - Epoch).TotalSeconds;
        }

        public int ByteBuffSize => seconds.ByteBuffSize;
        public ConvResult FromByteBuff(byte[] buff) => seconds.FromByteBuff(buff);
        public byte[] ToByteBuff() => seconds.ToByteBuff();
    }
}
