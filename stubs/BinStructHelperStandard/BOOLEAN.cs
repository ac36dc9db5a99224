// Stand-in for the maker's BinStructHelperStandard library (not available): a truth value.
namespace BinStructHelperStandard
{
    /// <summary>
    /// One byte: 0 is false, anything else true (written as 1).
    /// </summary>
    public class BOOLEAN : Numeric<bool>
    {
    }
}
