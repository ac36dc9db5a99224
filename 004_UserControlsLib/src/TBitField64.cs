/*
 * A [Flags] enum over ulong with one member per bit, b00 for bit 0 through b63 for bit 63. A
 * 64-bit mask can be built by OR-ing members and tested with HasFlag or bitwise AND.
 */
using System;

namespace UserControlsLib
{
    /// <summary>
    /// Because of [Flags], ToString lists the set members, so (b00 | b03) prints "b00, b03". No
    /// member is zero, so a value of 0 prints "0".
    /// </summary>
    [Flags]
    public enum TBitField64 : ulong
    {
        /// <summary>
        /// Each member equals 1 shifted left by its number, for example b10 = 1 &lt;&lt; 10 =
        /// 0x400.
        /// </summary>
        b00 = 0x1,
        b01 = 0x2,
        b02 = 0x4,
        b03 = 0x8,
        b04 = 0x10,
        b05 = 0x20,
        b06 = 0x40,
        b07 = 0x80,
        b08 = 0x100,
        b09 = 0x200,
        b10 = 0x400,
        b11 = 0x800,
        b12 = 0x1000,
        b13 = 0x2000,
        b14 = 0x4000,
        b15 = 0x8000,
        b16 = 0x10000,
        b17 = 0x20000,
        b18 = 0x40000,
        b19 = 0x80000,
        b20 = 0x100000,
        b21 = 0x200000,
        b22 = 0x400000,
        b23 = 0x800000,
        b24 = 0x1000000,
        b25 = 0x2000000,
        b26 = 0x4000000,
        b27 = 0x8000000,
        b28 = 0x10000000,
        b29 = 0x20000000,
        b30 = 0x40000000,
        b31 = 0x80000000,
        b32 = 0x100000000,
        b33 = 0x200000000,
        b34 = 0x400000000,
        b35 = 0x800000000,
        b36 = 0x1000000000,
        b37 = 0x2000000000,
        b38 = 0x4000000000,
        b39 = 0x8000000000,
        b40 = 0x10000000000,
        b41 = 0x20000000000,
        b42 = 0x40000000000,
        b43 = 0x80000000000,
        b44 = 0x100000000000,
        b45 = 0x200000000000,
        b46 = 0x400000000000,
        b47 = 0x800000000000,
        b48 = 0x1000000000000,
        b49 = 0x2000000000000,
        b50 = 0x4000000000000,
        b51 = 0x8000000000000,
        b52 = 0x10000000000000,
        b53 = 0x20000000000000,
        b54 = 0x40000000000000,
        b55 = 0x80000000000000,
        b56 = 0x100000000000000,
        b57 = 0x200000000000000,
        b58 = 0x400000000000000,
        b59 = 0x800000000000000,
        b60 = 0x1000000000000000,
        b61 = 0x2000000000000000,
        b62 = 0x4000000000000000,
        /// <summary>
        /// The top bit is above the range of long, which is why the underlying type is ulong.
        /// </summary>
        b63 = 0x8000000000000000,
    }
}
