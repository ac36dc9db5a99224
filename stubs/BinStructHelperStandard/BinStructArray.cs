// Stand-in for the maker's BinStructHelperStandard library (not available): arrays of records and of numbers.
using System;
using System.Linq;

namespace BinStructHelperStandard
{
    /// <summary>
    /// An array of records. A fixed array keeps its count (FromArray copies into it, reading needs its exact size);
    /// a flexible one takes the count of the array given to FromArray, or from the bytes when read.
    /// </summary>
    public class BinStructArray<T> : IBinStructConverter, IFlexCount where T : IBinStructConverter, new()
    {
        T[] items;
        readonly bool fixedCount;

        public BinStructArray(int count, bool fixedCount = false)
        {
            items = Enumerable.Range(0, count).Select(i => new T()).ToArray();
            this.fixedCount = fixedCount;
        }

        bool IFlexCount.FlexCount => !fixedCount;

        public int Length => items.Length;

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        /// <summary>
        /// A new array holding the live elements.
        /// </summary>
        public T[] ToArray() => (T[])items.Clone();

        public void FromArray(T[] value)
        {
            if (fixedCount) Array.Copy(value, items, Math.Min(value.Length, items.Length));
            else items = (T[])value.Clone();
        }

        public int ByteBuffSize => items.Sum(e => e.ByteBuffSize);

        public byte[] ToByteBuff() => BinStructBase.Concat(items.Cast<IBinStructConverter>());

        public ConvResult FromByteBuff(byte[] buff)
        {
            if (!fixedCount)
            {
                int size = new T().ByteBuffSize;
                if (size == 0 || buff.Length % size != 0) return ConvResult.errAmountData;
                int old = items.Length;
                Array.Resize(ref items, buff.Length / size);
                for (int i = old; i < items.Length; i++) items[i] = new T();
            }
            return BinStructBase.ReadAll(items.Cast<IBinStructConverter>(), buff, 0, null);
        }
    }

    /// <summary>
    /// A fixed count of numbers; FromArray copies into it without changing the count.
    /// </summary>
    public class NumericArray<T> : IBinStructConverter
    {
        readonly BinStructArray<Numeric<T>> items;

        public NumericArray(int count)
        {
            items = new BinStructArray<Numeric<T>>(count, true);
        }

        public T[] ToArray() => items.ToArray().Select(n => n.Value).ToArray();

        public void FromArray(T[] value) => items.FromArray(value.Select(v => new Numeric<T> { Value = v }).ToArray());

        public int ByteBuffSize => items.ByteBuffSize;
        public ConvResult FromByteBuff(byte[] buff) => items.FromByteBuff(buff);
        public byte[] ToByteBuff() => items.ToByteBuff();
    }
}
