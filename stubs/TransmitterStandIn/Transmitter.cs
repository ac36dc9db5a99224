// Stand-in for the transmitter (a device is not rebuilt here): a Stream that answers MelvaVan's frames
// as a device would, from a table of objects keyed by (opcode, index) that its creator fills with bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BinStructHelperStandard;
using GenericTransmitterProfile;
using SolleFen;
using C = SolleFen.MelvaVan.CtrlBytes;
using E = SolleFen.ErrorsSelrero.ErrProt;

namespace TransmitterStandIn
{
    /// <summary>
    /// Read (Quest) answers the stored bytes, write (Command) stores the sent bytes; a key not in the table
    /// answers opcodeInvalid or indexInvalid, a wrong CRC transmissionError. In the addressed bus mode an
    /// address poll for <see cref="Address"/> gets NoFrame, or the answer to the request sent before it.
    /// </summary>
    public class Transmitter : Stream
    {
        readonly Dictionary<(int, int), byte[]> objects = new Dictionary<(int, int), byte[]>();
        readonly Queue<byte> output = new Queue<byte>();
        ushort? addressCrc; // CRC of the last address frame for this device, the seed of the request after it
        byte[] pending;     // answer waiting for the next address poll

        public Transmitter(string password = null)
        {
            Password = password;
        }

        /// <summary>Bus address (addressed mode).</summary>
        public byte Address { get; } = (byte)MelvaVan.DeviceAddress.ForcedAddr;
        /// <summary>When set, a write of another password to (0x0500, 0x07) answers ERR_Psw.</summary>
        public string Password { get; set; }
        /// <summary>A silent device never answers.</summary>
        public bool Silent { get; set; }

        public void Set(int opcode, int index, byte[] data) { lock (output) objects[(opcode, index)] = data; }

        public byte[] Get(int opcode, int index) { lock (output) return objects.TryGetValue((opcode, index), out var d) ? d : null; }

        /// <summary>Sends an event frame (opcode, index, data), its CRC starting from 0.</summary>
        public void SendEvent(int opcode, int index, byte[] data)
        {
            lock (output) Send(Frame(0, C.Event, new[] { (byte)opcode, (byte)(opcode >> 8), (byte)index }.Concat(data), null));
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var f = new byte[count];
            Array.Copy(buffer, offset, f, 0, count);
            lock (output)
            {
                if (Silent || count == 0) return;
                if (f[0] == (byte)C.TimeSlotV2 && count == 3 && f[1] == Address)
                {
                    ushort crc = 0;
                    CRC.crc_one_byte(ref crc, f[1]);
                    CRC.crc_one_byte(ref crc, f[2]);
                    addressCrc = crc;
                    Send(pending ?? new[] { (byte)C.NoFrame });
                    pending = null;
                }
                else if (f[0] == (byte)C.ClrFrame)
                    Send(new[] { (byte)C.NoFrame });
                else if (f[0] == (byte)C.Quest || f[0] == (byte)C.Command)
                {
                    var answer = Answer(f);
                    if (addressCrc != null) pending = answer; else Send(answer);
                    addressCrc = null;
                }
            }
        }

        byte[] Answer(byte[] f)
        {
            ushort crc = addressCrc ?? 0;
            int end = Array.IndexOf(f, (byte)C.EndOfData);
            for (int i = 0; i <= end; i++) CRC.crc_one_byte(ref crc, f[i]);
            var body = Unescape(f, 1, end);
            var crcIn = Unescape(f, end + 1, f.Length);
            // In the addressed mode the answer CRC continues the request CRC plus the address byte.
            ushort answerCrc = 0;
            if (addressCrc != null) { answerCrc = crc; CRC.crc_one_byte(ref answerCrc, Address); }
            if (end < 0 || body.Length < 3 || crcIn.Length != 2 || crcIn[0] + (crcIn[1] << 8) != crc)
                return Frame(answerCrc, C.Answer, new byte[0], (int)E.transmissionError);
            int op = body[0] + (body[1] << 8), ix = body[2];
            var data = body.Skip(3).ToArray();
            if (!objects.Keys.Any(k => k.Item1 == op))
                return Frame(answerCrc, C.Answer, new byte[0], (int)E.opcodeInvalid);
            if (!objects.ContainsKey((op, ix)))
                return Frame(answerCrc, C.Answer, new byte[0], (int)E.indexInvalid);
            if (f[0] == (byte)C.Quest)
                return Frame(answerCrc, C.Answer, objects[(op, ix)], 0);
            var reply = new byte[0];
            int ee = 0;
            if (op == 0x0500 && ix == 0x00)
            {
                // Serial number check: the answer carries the stored serial.
                reply = Get(0x0300, 0x00) ?? reply;
                if (!reply.SequenceEqual(data)) ee = (int)ErrorsProf.ErrProfile.ERR_SerNum;
            }
            else if (op == 0x0500 && ix == 0x07 && Password != null && data.Any(b => b != 0)
                && !data.SequenceEqual(Encoding.GetEncoding(1252).GetBytes(Password)))
                ee = (int)ErrorsProf.ErrProfile.ERR_Psw;
            if (ee == 0) objects[(op, ix)] = data;
            return Frame(answerCrc, C.Answer, reply, ee);
        }

        static byte[] Unescape(byte[] f, int from, int to)
        {
            var r = new List<byte>();
            for (int i = from; i < to; i++)
                r.Add(f[i] == (byte)C.NextInCtrlRange && i + 1 < to ? (byte)(f[++i] | 0xF0) : f[i]);
            return r.ToArray();
        }

        /// <summary>Start byte, escaped body, EndOfData, error code (answers only), CRC low byte first.</summary>
        static byte[] Frame(ushort crc, C start, IEnumerable<byte> body, int? ee)
        {
            var o = new List<byte>();
            ushort none = 0;
            Put(o, ref crc, (byte)start, false);
            foreach (var b in body) Put(o, ref crc, b, true);
            Put(o, ref crc, (byte)C.EndOfData, false);
            if (ee != null) Put(o, ref crc, (byte)ee, true);
            Put(o, ref none, (byte)crc, true);
            Put(o, ref none, (byte)(crc >> 8), true);
            return o.ToArray();
        }

        static void Put(List<byte> o, ref ushort crc, byte b, bool escape)
        {
            if (escape && b >= (byte)C.NextInCtrlRange && b <= 0xFE)
            {
                Put(o, ref crc, (byte)C.NextInCtrlRange, false);
                b &= 0x0F;
            }
            CRC.crc_one_byte(ref crc, b);
            o.Add(b);
        }

        void Send(byte[] bytes) { foreach (var b in bytes) output.Enqueue(b); }

        /// <summary>Hands out what waits, 0 bytes at once when nothing does (ReadByte then gives -1).</summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (output)
            {
                int n = 0;
                for (; n < count && output.Count > 0; n++) buffer[offset + n] = output.Dequeue();
                return n;
            }
        }

        /// <summary>Drops pending input.</summary>
        public override void Flush() { lock (output) output.Clear(); }

        public override long Length { get { lock (output) return output.Count; } }
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Position { get => 0; set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
