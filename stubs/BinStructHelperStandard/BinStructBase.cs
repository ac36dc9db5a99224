// Stand-in for the maker's BinStructHelperStandard library (not available): a binary record built from registered children.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BinStructHelperStandard
{
    /// <summary>
    /// Set by values whose element count is taken from the bytes when they are read.
    /// </summary>
    internal interface IFlexCount
    {
        bool FlexCount { get; }
    }

    /// <summary>
    /// A record: its registered children in registration order, with no gaps. A flexible array among them
    /// (directly or in a child record) takes the bytes that the other children leave when the record is read.
    /// </summary>
    public abstract class BinStructBase : IBinStructConverter, INotifyPropertyChanged, IFlexCount
    {
        readonly List<IBinStructConverter> children = new List<IBinStructConverter>();

        protected BinStructBase()
        {
            TypeHelper = new PropertyRegistry(children);
        }

        protected PropertyRegistry TypeHelper { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool IFlexCount.FlexCount => children.Any(IsFlex);

        public int ByteBuffSize => children.Sum(c => c.ByteBuffSize);

        public byte[] ToByteBuff() => Concat(children);

        public ConvResult FromByteBuff(byte[] buff) => FromByteBuff(buff, 0);

        /// <summary>
        /// Reads the children from buff, starting at offset; the bytes from offset to the end must be exactly the record.
        /// </summary>
        public ConvResult FromByteBuff(byte[] buff, int offset) => ReadAll(children, buff, offset, children.FirstOrDefault(IsFlex));

        static bool IsFlex(IBinStructConverter c) => (c as IFlexCount)?.FlexCount == true;

        internal static byte[] Concat(IEnumerable<IBinStructConverter> items) => items.SelectMany(c => c.ToByteBuff()).ToArray();

        /// <summary>
        /// Reads the items one after the other from buff[offset..]; the bytes beyond the items' present sizes
        /// (or missing from them) go to flex. Without flex the length must match exactly.
        /// </summary>
        internal static ConvResult ReadAll(IEnumerable<IBinStructConverter> items, byte[] buff, int offset, IBinStructConverter flex)
        {
            int extra = buff.Length - offset - items.Sum(c => c.ByteBuffSize);
            if (extra != 0 && flex == null) return ConvResult.errAmountData;
            foreach (var item in items)
            {
                int size = item.ByteBuffSize + (item == flex ? extra : 0);
                if (size < 0) return ConvResult.errAmountData;
                var part = new byte[size];
                Buffer.BlockCopy(buff, offset, part, 0, size);
                var result = item.FromByteBuff(part);
                if (result != ConvResult.ok) return result;
                offset += size;
            }
            return ConvResult.ok;
        }

        /// <summary>
        /// Registers the children of a record; the registration order is the byte order.
        /// </summary>
        protected sealed class PropertyRegistry
        {
            readonly List<IBinStructConverter> children;

            internal PropertyRegistry(List<IBinStructConverter> children)
            {
                this.children = children;
            }

            public T RegNewProperty<T>(string name) where T : IBinStructConverter, new() => RegNewProperty(new T(), name);

            public T RegNewProperty<T>(T item, string name) where T : IBinStructConverter
            {
                children.Add(item);
                return item;
            }

            /// <summary>
            /// Puts newItem in the place of the registered oldItem.
            /// </summary>
            public T ReRegProperty<T>(T oldItem, T newItem) where T : IBinStructConverter
            {
                children[children.IndexOf(oldItem)] = newItem;
                return newItem;
            }
        }
    }
}
