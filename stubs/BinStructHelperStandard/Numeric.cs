// Stand-in for the maker's BinStructHelperStandard library (not available): a number or enum, little-endian.
using System;
using System.IO;

namespace BinStructHelperStandard
{
    public class Numeric<T> : IBinStructConverter
    {
        public T Value { get; set; }

        ValueRange range;

        /// <summary>
        /// Bounds that callers keep with the value (not applied here); by default the whole range of T.
        /// </summary>
        public ValueRange Range => range ?? (range = new ValueRange());

        public class ValueRange
        {
            public T MinVal { get; set; } = Bound("MinValue");
            public T MaxVal { get; set; } = Bound("MaxValue");

            static T Bound(string name)
            {
                var field = typeof(T).GetField(name);
                return field == null ? default(T) : (T)field.GetValue(null);
            }
        }

        static Type StoredType => typeof(T).IsEnum ? Enum.GetUnderlyingType(typeof(T)) : typeof(T);

        public int ByteBuffSize
        {
            get
            {
                switch (Type.GetTypeCode(StoredType))
                {
                    case TypeCode.Boolean:
                    case TypeCode.Byte:
                    case TypeCode.SByte: return 1;
                    case TypeCode.Int16:
                    case TypeCode.UInt16: return 2;
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Single: return 4;
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Double: return 8;
                    default: throw new NotSupportedException(typeof(T).Name);
                }
            }
        }

        public ConvResult FromByteBuff(byte[] buff)
        {
            if (buff == null || buff.Length != ByteBuffSize) return ConvResult.errAmountData;
            var b = (byte[])buff.Clone();
            if (!BitConverter.IsLittleEndian) Array.Reverse(b);
            object v;
            switch (Type.GetTypeCode(StoredType))
            {
                case TypeCode.Boolean: v = b[0] != 0; break;
                case TypeCode.Byte: v = b[0]; break;
                case TypeCode.SByte: v = (sbyte)b[0]; break;
                case TypeCode.Int16: v = BitConverter.ToInt16(b, 0); break;
                case TypeCode.UInt16: v = BitConverter.ToUInt16(b, 0); break;
                case TypeCode.Int32: v = BitConverter.ToInt32(b, 0); break;
                case TypeCode.UInt32: v = BitConverter.ToUInt32(b, 0); break;
                case TypeCode.Single: v = BitConverter.ToSingle(b, 0); break;
                case TypeCode.Int64: v = BitConverter.ToInt64(b, 0); break;
                case TypeCode.UInt64: v = BitConverter.ToUInt64(b, 0); break;
                case TypeCode.Double: v = BitConverter.ToDouble(b, 0); break;
                default: return ConvResult.errOtherParam;
            }
            Value = typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), v) : (T)v;
            return ConvResult.ok;
        }

        public byte[] ToByteBuff()
        {
            object v = Convert.ChangeType(Value, StoredType);
            byte[] b;
            switch (v)
            {
                case bool x: b = new[] { x ? (byte)1 : (byte)0 }; break;
                case byte x: b = new[] { x }; break;
                case sbyte x: b = new[] { (byte)x }; break;
                case short x: b = BitConverter.GetBytes(x); break;
                case ushort x: b = BitConverter.GetBytes(x); break;
                case int x: b = BitConverter.GetBytes(x); break;
                case uint x: b = BitConverter.GetBytes(x); break;
                case float x: b = BitConverter.GetBytes(x); break;
                case long x: b = BitConverter.GetBytes(x); break;
                case ulong x: b = BitConverter.GetBytes(x); break;
                case double x: b = BitConverter.GetBytes(x); break;
                default: throw new NotSupportedException(typeof(T).Name);
            }
            if (!BitConverter.IsLittleEndian) Array.Reverse(b);
            return b;
        }
    }
}
