/*
 * Holds a request's OOOO and II values with an optional payload in a MemoryStream, and copies that
 * payload back out as an array.
 */
using System.IO;

namespace SolleFen {
    public class MelvaVanmand {
        public ushort OOOO;
        public byte II;
        public MemoryStream DD;

        /// <summary>
        /// The casts truncate, so OOOO 0x12345 becomes 0x2345 and II 0x1FF becomes 0xFF.
        /// </summary>
        public MelvaVanmand(int OOOO, int II) {
            this.OOOO = (ushort)OOOO;
            this.II = (byte)II;
        }
        public MelvaVanmand(int OOOO, int II, byte[] data) : this(OOOO, II) {
            if (data != null) this.DD = new MemoryStream(data);
        }

        /// <summary>
        /// Returns an empty array, not null, when no payload was given.
        /// </summary>
        public byte[] DD_GetBuff() {
            byte[] _retBuff;
            if (DD != null)  {
                _retBuff =  new byte[DD.Length];
                // Reads from the start, so later calls return the same data.
                DD.Position = 0;
                DD.Read(_retBuff, 0, (int)DD.Length);
            } else
                _retBuff = new byte[0];
            return _retBuff;
        }
    }
}
