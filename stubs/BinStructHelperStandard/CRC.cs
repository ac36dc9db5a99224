// Stand-in for the maker's BinStructHelperStandard library (not available): the frame CRC.
namespace BinStructHelperStandard
{
    /// <summary>
    /// 16-bit CRC (polynomial 0x8005 reflected, 0xA001), updated one byte at a time from the seed the caller holds.
    /// </summary>
    public static class CRC
    {
        public static void crc_one_byte(ref ushort crc, byte b)
        {
            crc ^= b;
            for (int i = 0; i < 8; i++)
                crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
        }
    }
}
