// Stand-in for the maker's BinStructHelperStandard library (not available): conversion to and from bytes.
namespace BinStructHelperStandard
{
    public enum ConvResult
    {
        ok,
        errAmountData,
        errOtherParam,
        format
    }

    /// <summary>
    /// A value that converts to and from its exact byte image.
    /// </summary>
    public interface IBinStructConverter
    {
        int ByteBuffSize { get; }
        ConvResult FromByteBuff(byte[] buff);
        byte[] ToByteBuff();
    }
}
