/*
 * Holds an answer's byte error code and a data stream with the given initial capacity.
 */
using System.IO;

namespace SolleFen {
    public class SelreroAnswer {
        public byte errorcode;
        public MemoryStream dd;

        public SelreroAnswer(int size) {
            dd = new MemoryStream(size);
        }
    }
}
