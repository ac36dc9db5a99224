// Stand-in for the maker's Utils.Ranges library (not available): the value ranges the controls call.
// Ranges sits in the global namespace: the namespace Utils.Ranges takes that name inside Utils.
using System;

public static class Ranges
{
    /// <summary>Clamps value to min..max.</summary>
    public static void Limit(ref double value, double min, double max) => value = Math.Min(Math.Max(value, min), max);
}

namespace Utils.Ranges
{
    public class DoubleRange
    {
        public double Min { get; set; }
        public double Max { get; set; }
    }

    /// <summary>Coerces values into a DoubleRange.</summary>
    public class DoubleRangeCoerce
    {
        readonly DoubleRange Range;

        public DoubleRangeCoerce(DoubleRange range) { Range = range; }
        public double Coerce(double value) { global::Ranges.Limit(ref value, Range.Min, Range.Max); return value; }
    }
}
