/*
 * Acts as the requesting side of a byte-framed protocol over a Stream. Each request is built in a
 * buffer from a start control byte, escaped payload bytes, EndOfData and a two-byte CRC, then
 * written in one call. Replies are read back byte by byte, the echo of the request is skipped, and
 * the ParseData state machine decodes them into FromSlave frames. SendReqCmd drives every
 * exchange: in the direct mode it sends once and reads until an answer, an error or the answer
 * timeout, while in the addressed pseudo mode it walks an address, clear and request sequence that
 * ParseData also advances. DoParse routes each finished frame to lastAnswer or to the event queue,
 * and in direct mode with event support a background thread calls it in a loop. The threadSafe
 * lock guards the stream, queue and timeouts, so event parsing and a running request never read
 * the stream at the same time.
 */
using BinStructHelperStandard;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UtilsStandard;
using UtilsStandard.Timers;

namespace SolleFen
{
    public class MelvaVan : IDisposable
    {
        /// <summary>
        /// Milliseconds the event thread sleeps after each parse attempt, so an idle line is polled
        /// about ten times a second.
        /// </summary>
        private const int PARSETIMERINTERVAL = 100;

        Thread _eventParseThread = null;
        /// <summary>
        /// Set only by Dispose and read by the event thread without the lock, hence volatile so the
        /// loop sees the change.
        /// </summary>
        volatile bool eventParseStop;
        private Thread eventParseThread
        {
            get => _eventParseThread;
            set => _eventParseThread = value;
        }

        /// <summary>
        /// Timeouts in milliseconds. The direct mode uses the first pair, the addressed mode the
        /// SelreroB pair. ReadByteWithTimeout raises any inter-char timeout below 50 to 50, so the
        /// 5 ms addressed default in effect waits about 50 ms per byte.
        /// </summary>
        public const int AnswerTimeout_Def = 10000;
        public const int AnswerTimeoutSelreroB_Def = 1000;
        public const int InterCharTimeout_Def = 1000;
        public const int InterCharTimeoutSelreroB_Def = 5;

        protected Stream iostream;
        /// <summary>
        /// Replaced by SendBufferInit for each frame, so a whole frame is written to the stream in
        /// one WriteTo call.
        /// </summary>
        MemoryStream sendBuffer;
        /// <summary>
        /// Data length expected in event frames; ParseData also uses its negative as the length
        /// bound while an event is parsed.
        /// </summary>
        int fMaxdata;
        int fAnswerTimeout;
        int fInterCharTimeout;

        /// <summary>
        /// Filled by DoParse with event frames that parsed without error and drained by EventGet,
        /// EventGetThrowExcept and EventClearAll, all under threadSafe.
        /// </summary>
        private Queue<FromSlave> SelreroEventFifo;
        /// <summary>
        /// Set by DoParse when an answer frame ends with a code of 255 or below; SendReqCmd clears
        /// it before each request and polls it after every parse step.
        /// </summary>
        private FromSlave lastAnswer;
        /// <summary>
        /// Outcome of the most recent DoParse call, read by SendReqCmd after each step.
        /// </summary>
        private ErrorsSelrero lastParseError;
        protected Encoding fEncoding;
        /// <summary>
        /// One lock for the stream, the event queue, the timeouts and the overrides; DoParse also
        /// holds it while it reads a whole frame.
        /// </summary>
        protected object threadSafe = new object();

        /// <summary>
        /// Passed into the ErrorsSelrero that SendReqCmd returns.
        /// </summary>
        private Type _ErrorProfileEnumType = null;

        /// <summary>
        /// One-shot overrides: SendReqCmd applies them for a single call and clears both in its
        /// finally block.
        /// </summary>
        private int? _InterCharTimeoutOverride;
        private int? _AnswerTimeoutOverride;
        /// <summary>
        /// interCharTimeOutSw restarts for every byte read, while answerTimeOutSw restarts once per
        /// request and bounds the whole exchange, including every addressing round.
        /// </summary>
        ObservingStopWatch interCharTimeOutSw;
        ObservingStopWatch answerTimeOutSw;
        /// <summary>
        /// Gate for the event thread: while reset, the thread blocks in WaitOne. Its initial state
        /// is the constructor's eventSupport flag.
        /// </summary>
        private ManualResetEvent _EventReceiveOn;
        /// <summary>
        /// Bytes that can only come from the device. The first one seen marks the end of the echoed
        /// request bytes; in direct mode Busy and NoFrame are passed over instead.
        /// </summary>
        public static readonly System.Collections.ObjectModel.ReadOnlyCollection<CtrlBytes> NoEchoBytes = new System.Collections.ObjectModel.ReadOnlyCollection<CtrlBytes>(new CtrlBytes[] {
            CtrlBytes.Answer,
            CtrlBytes.Event,
            CtrlBytes.NoFrame,
            CtrlBytes.Busy
        });

        /// <summary>
        /// Sent to SendReqCmdExecuted subscribers after every SendReqCmd call. It carries the
        /// request, the answer (null when none was accepted) and the error as it stood before any
        /// internalFailure substitution.
        /// </summary>
        public class SendReqCmdExecutedEventArgs : EventArgs
        {
            /// <summary>
            /// Only command is checked for null; answer may be null.
            /// </summary>
            public SendReqCmdExecutedEventArgs(MelvaVanmand command, bool set, FromSlave answer, int sizeIn, ErrorsSelrero err, int interCharTimeOut)
            {
                this.command = command ?? throw new ArgumentNullException(nameof(command));
                this.set = set;
                this.answer = answer;
                this.sizeIn = sizeIn;
                this.err = err;
                InterCharTimeOut = interCharTimeOut;
            }
            public MelvaVanmand command { get; private set; }
            public bool set { get; private set; }
            public FromSlave answer { get; private set; }
            public int sizeIn { get; private set; }
            public ErrorsSelrero err { get; private set; }
            public int InterCharTimeOut { get; private set; }
        }

        /// <summary>
        /// States of ParseData. The order is relied on: ParseData compares states with &lt; and
        /// advances with state++. Event frames go OPCODE_0, OPCODE_1, INDEX_0, DATA_X, CRC_0,
        /// CRC_1, END; answer frames enter at DATA_X and go on through ERRCODE_0, CRC_0, CRC_1,
        /// END. START and END come first, so both count as below CRC_0 in the CRC and read-ahead
        /// tests.
        /// </summary>
        private enum NprEntryStat
        {
            NPR_DS_START,
            NPR_DS_END,
            NPR_DS_OPCODE_0,
            NPR_DS_OPCODE_1,
            NPR_DS_INDEX_0,
            NPR_DS_DATA_X,
            NPR_DS_ERRCODE_0,
            NPR_DS_CRC_0,
            NPR_DS_CRC_1
        };

        /// <summary>
        /// Progress of one addressed-mode exchange, changed by SendReqCmd when it sends and by
        /// ParseData when bytes come back. Typical path: Idle, address sent (Adressing), a reply
        /// frame (AdressingAnswer), ClrFrame sent, NoFrame (AdressedAndReady), request and address
        /// sent (CmdRequestTransmitted), answer (CmdRequestAnswerReceived), ClrFrame sent, NoFrame
        /// (EndOfTransmission), which ends the loop.
        /// </summary>
        private enum TSelreroBPseudoStat
        {
            Idle = 0,
            Adressing = 1,
            AdressingAnswer = 2,
            AdressedAndReady = 3,
            CmdRequestTransmitted = 4,
            CmdRequestAnswerReceived = 5,
            EndOfTransmission = 6
        };
        /// <summary>
        /// Selrero sends each request directly and parses events in a thread. SelreroB_V2_Pseudo
        /// wraps each request in the addressing exchange, where Busy and NoFrame arrive as one-byte
        /// frames.
        /// </summary>
        public enum TSelreroMode
        {
            Selrero,
            SelreroB_V2_Pseudo
        }

        volatile TSelreroMode selreroMode;
        /// <summary>
        /// Sent after the address in every address frame, counting 0 to 0x7F and then wrapping to
        /// 0, so it is never escaped.
        /// </summary>
        volatile byte selreroBTransactionNr;
        /// <summary>
        /// Chooses the timeout pair for the current mode. The constructor calls it; the one-shot
        /// overrides are left unchanged.
        /// </summary>
        public void TimeoutsSetToDefaults()
        {
            lock (threadSafe)
            {
                if (selreroMode == TSelreroMode.Selrero)
                {
                    AnswerTimeout = AnswerTimeout_Def;
                    InterCharTimeout = InterCharTimeout_Def;
                }
                else //selreroBPseudo
                {
                    AnswerTimeout = AnswerTimeoutSelreroB_Def;
                    InterCharTimeout = InterCharTimeoutSelreroB_Def;
                }
            }
        }


        /// <summary>
        /// In the addressed mode the value becomes the one-shot answer timeout override for the
        /// next SendReqCmd. In the direct mode it is written into InterCharTimeout itself and stays
        /// until changed.
        /// </summary>
        public void TimeoutSetAnswertimeoutOverride(int timeout)
        {
            lock (threadSafe)
            {
                if (this.selreroMode == TSelreroMode.SelreroB_V2_Pseudo)
                    AnswerTimeoutOverride = timeout;
                else
                    InterCharTimeout = timeout;
            }
        }

        /// <summary>
        /// Background so the thread cannot keep the process alive, and below normal priority since
        /// it only polls.
        /// </summary>
        void StartEventParsingThread()
        {
            eventParseThread = new Thread(EventParseThread);
            eventParseThread.IsBackground = true;
            eventParseThread.Priority = ThreadPriority.BelowNormal;
            eventParseThread.Start();
        }

        /// <summary>
        /// Rejects any stream whose runtime type name is SerialStream. ReadByteWithTimeout treats a
        /// negative ReadByte result as "nothing yet" and polls again, so the stream is expected to
        /// return rather than block when no data is there.
        /// </summary>
        public MelvaVan(Stream ioStream, int maxdata, Encoding encoding, bool eventSupport, TSelreroMode selreroMode)
        {
            lock (threadSafe)
            {
                this._EventReceiveOn = new ManualResetEvent(eventSupport);
                this.selreroMode = selreroMode;
                if (ioStream.GetType().Name == "SerialStream")
                {
                    throw new ArgumentException("Please use TNoTimeoutReadStream (DLL 005947 Utils.Standard");
                }
                else
                {
                    iostream = ioStream;
                }
                interCharTimeOutSw = new ObservingStopWatch();
                answerTimeOutSw = new ObservingStopWatch();

                SelreroEventFifo = new Queue<FromSlave>();
                fMaxdata = maxdata;
                fEncoding = encoding;
                TimeoutsSetToDefaults();
                // The event thread is started only in the direct mode with event support; in the
                // addressed mode the flag only sets the gate's initial state.
                if ((this.selreroMode == TSelreroMode.Selrero) && eventSupport) StartEventParsingThread();
            }
        }

        /// <summary>
        /// The shorter overloads default to the direct mode, no event support and, when no encoding
        /// is given, code page 1252.
        /// </summary>
        public MelvaVan(Stream ioStream, int maxdata, Encoding encoding, bool eventSupport)
            : this(ioStream, maxdata, encoding, eventSupport, TSelreroMode.Selrero)
        {
        }

        public MelvaVan(Stream ioStream, int maxdata)
            : this(ioStream, maxdata, Encoding.GetEncoding(1252), false)
        {
        }

        public MelvaVan(Stream ioStream, int maxdata, Encoding encoding)
            : this(ioStream, maxdata, encoding, false)
        {
        }

        /// <summary>
        /// The finalizer stops and joins the event thread, so the thread does not outlive this
        /// object.
        /// </summary>
        ~MelvaVan()
        {
            lock (threadSafe)
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// The stop flag is set first and then the gate is opened, so a thread blocked in WaitOne
        /// wakes, finishes its current round and sees the flag. Join then waits up to one DoParse
        /// plus one PARSETIMERINTERVAL. When no thread was started, only the flag and gate change.
        /// </summary>
        public void Dispose()
        {
            eventParseStop = true;
            _EventReceiveOn.Set();
            eventParseThread?.Join();
        }

        public Type ErrorProfileEnumType { get { lock (threadSafe) { return _ErrorProfileEnumType; } } set { lock (threadSafe) { _ErrorProfileEnumType = value; } } }

        /// <summary>
        /// In milliseconds, with no range check here; ReadByteWithTimeout floors it at 50.
        /// </summary>
        public int InterCharTimeout
        {
            get
            {
                lock (threadSafe)
                {
                    return fInterCharTimeout;
                }
            }
            set
            {
                lock (threadSafe)
                {
                    fInterCharTimeout = value;
                }
            }
        }
        public int? InterCharTimeoutOverride { get { lock (threadSafe) { return _InterCharTimeoutOverride; } } set { lock (threadSafe) { _InterCharTimeoutOverride = value; } } }

        public int? AnswerTimeoutOverride { get { lock (threadSafe) { return _AnswerTimeoutOverride; } } set { lock (threadSafe) { _AnswerTimeoutOverride = value; } } }
        /// <summary>
        /// Negative values are refused. Only the event thread passes -1 to ParseData, which then
        /// skips the answer deadline.
        /// </summary>
        public int AnswerTimeout
        {
            get
            {
                lock (threadSafe)
                {
                    return fAnswerTimeout;
                }
            }
            set
            {
                lock (threadSafe)
                {
                    if (value < 0)
                    {
                        throw new ArgumentException("Wrong value");
                    }
                    else
                    {
                        fAnswerTimeout = value;
                    }
                }
            }
        }

        /// <summary>
        /// The override wins when set: with a base of 1000 and an override of 3000, the exchange
        /// gets 3000 ms.
        /// </summary>
        private int AnswerTimeoutGetActVal()
        {
            lock (threadSafe)
            {
                return _AnswerTimeoutOverride == null ? fAnswerTimeout : _AnswerTimeoutOverride.Value;
            }
        }

        /// <summary>
        /// Polls ReadByte every 10 ms until a byte arrives or more than timeout ms have passed
        /// since the restart, and returns the byte or the negative value. A byte read after the
        /// deadline is still returned, because a successful read ends the loop before the timeout
        /// flag matters. Example: timeout 5 is raised to 50, so about five empty polls pass before
        /// giving up.
        /// </summary>
        static int ReadByteWithTimeout(ObservingStopWatch sw, Stream str, int timeout)
        {
            sw.Restart();
            if (timeout < 50) timeout = 50;
            int result;
            bool ok, timeOut;


            do
            {
                ok = false;
                result = str.ReadByte();
                ok = result >= 0;
                long elapsed = sw.ElapsedMilliseconds;
                timeOut = elapsed > timeout;
                if (timeOut) DebugHelper.WriteLine("ReadByteWithTimeout elapsed: " + elapsed.ToString());
                if (!ok && !timeOut)
                    Thread.Sleep(10);
            } while (!ok && !timeOut);

            return result;
        }

        /// <summary>
        /// Read by ParseData after every byte to enforce the overall answer deadline.
        /// </summary>
        long GetAnswerTimeOutTs()
        {
            lock (answerTimeOutSw)
            {
                return answerTimeOutSw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Reads one byte, waiting up to the inter-char timeout for a request or trying once for
        /// the event thread, and hands it to ParseData, which reads the rest of the frame. It
        /// returns true when that first byte was read, whatever the parse result. The outcome is
        /// published through lastParseError, lastAnswer or the event queue, and selreroBStat may be
        /// advanced on the way.
        /// </summary>
        bool DoParse(ref TSelreroBPseudoStat selreroBStat, int answerTimeout, int sizeIn, bool eventParse, ushort? crcStartValPreset)
        {
            bool result = false;
            byte rcvByte = 0;
            bool ok = false;
            lock (threadSafe)
            {
                int tmpResult;

                if (!eventParse)
                {
                    tmpResult = ReadByteWithTimeout(this.interCharTimeOutSw, iostream, this.fInterCharTimeout);
                }
                else
                {
                    // The event thread tries once; a negative result is treated like an inter-byte
                    // timeout below.
                    tmpResult = this.iostream.ReadByte();
                }
                ok = tmpResult >= 0;
                rcvByte = (byte)tmpResult;


                if (ok)
                {
                    result = true;

                    FromSlave fs;
                    lastParseError = ParseData(rcvByte, out fs, answerTimeout, sizeIn, ref selreroBStat, crcStartValPreset);

                    // Codes above 255 are local protocol errors, and a lone Busy brings no frame.
                    // Frames that arrive in the middle of an addressing exchange are not published
                    // as events or as answers.
                    if (fs == null || (lastParseError.ErrorCodeAsInt > 255) || (selreroBStat != TSelreroBPseudoStat.Idle && selreroBStat != TSelreroBPseudoStat.CmdRequestAnswerReceived))
                    {
                        //do nothing
                    }
                    else
                    {
                        // Only event frames without error are queued, and AsyncEventReceived is
                        // raised here while threadSafe is held. Handlers run on the thread that
                        // parsed the frame, which may be the event thread or a thread inside
                        // SendReqCmd.
                        if (fs.startchar == (byte)CtrlBytes.Event)
                        {
                            if (lastParseError.IsOk)
                            {
                                SelreroEventFifo.Enqueue(fs);
                                if (AsyncEventReceived != null)
                                    AsyncEventReceived(this, new EventEventArgs(fs, SelreroEventFifo));
                            }
                        }
                        else if (fs.startchar == (byte)CtrlBytes.Answer)
                        {
                            // Answers carrying a device code of 255 or below are still stored, so
                            // SendReqCmd can hand over the frame and turn its code into the
                            // result.
                            lastAnswer = fs;

                        }
                    }
                }
                else
                {
                    DebugHelper.WriteLine(DateTime.Now + " DoParse: interByteTimeout");
                    lastParseError = new ErrorsSelrero(ErrorsSelrero.ErrProt.interByteTimeout);

                }
            }
            return result;
        }

        /// <summary>
        /// Used by the event thread: Idle status and no CRC preset. sizeIn 0 does not matter there,
        /// because event frames replace it with the negative of fMaxdata.
        /// </summary>
        bool DoParse(int answerTimeout, int sizeIn, bool eventParse)
        {
            var dummyVar = TSelreroBPseudoStat.Idle;
            return DoParse(ref dummyVar, answerTimeout, sizeIn, eventParse, null);
        }

        /// <summary>
        /// The MemoryStream grows as needed; the constructor argument only presizes it.
        /// </summary>
        void SendBufferInit()
        {
            sendBuffer = null;
            sendBuffer = new MemoryStream(AnswerTimeout_Def);
        }

        /// <summary>
        /// Escapes one byte and adds it to the CRC. When replaceInCtrl is set, a value from 0xF0 to
        /// 0xFE is sent as the prefix 0xF0 followed by its low nibble, and both sent bytes enter
        /// the CRC. Examples: 0xF3 becomes F0 03, 0xF0 becomes F0 00, 0xFE becomes F0 0E; 0xFF and
        /// values below 0xF0 are sent unchanged. ParseData reverses this by adding 0xF0 to the byte
        /// after a prefix.
        /// </summary>
        void SendBufferAdBytesWithCRC(ref ushort crc, byte b, bool replaceInCtrl)
        {
            byte b1;

            if (replaceInCtrl && (b >= (byte)CtrlBytes.NextInCtrlRange) && (b <= 0xFE))
            {
                b1 = (byte)CtrlBytes.NextInCtrlRange;
                CRC.crc_one_byte(ref crc, b1);
                this.sendBuffer.WriteByte(b1);
                b = (byte)(b & 0x0F);
            }
            CRC.crc_one_byte(ref crc, b);
            this.sendBuffer.WriteByte(b);
        }

        /// <summary>
        /// Control bytes are never escaped, so they stay recognisable on the line.
        /// </summary>
        void SendBufferAdBytesWithCRC(ref ushort crc, CtrlBytes ctrl)
        {
            SendBufferAdBytesWithCRC(ref crc, (byte)ctrl, false);
        }

        /// <summary>
        /// Every data byte goes through the escaping path.
        /// </summary>
        void SendBufferAdBytesWithCRC(ref ushort crc, byte[] buff)
        {
            foreach (byte b in buff)
            {
                SendBufferAdBytesWithCRC(ref crc, b, true);
            }
        }

        /// <summary>
        /// Frame layout: Command when set, else Quest, then the low and high byte of OOOO, the II
        /// byte, the DD_GetBuff bytes, EndOfData, then the CRC low and high byte. crc continues
        /// from the caller's value, which the addressed mode seeds with the address frame and
        /// extends later. The CRC bytes are escaped through the separate crcI, so crc stays the
        /// value that was sent.
        /// </summary>
        ErrorsSelrero SendToSlave(ref ushort crc, MelvaVanmand command, bool set)
        {
            ushort crcI = 0;
            ErrorsSelrero result = new ErrorsSelrero();

            if (iostream != null)
            {
                SendBufferInit();
                SendBufferAdBytesWithCRC(ref crc, set ? CtrlBytes.Command : CtrlBytes.Quest);
                SendBufferAdBytesWithCRC(ref crc, (byte)(command.OOOO), true);
                SendBufferAdBytesWithCRC(ref crc, (byte)(command.OOOO >> 8), true);
                SendBufferAdBytesWithCRC(ref crc, command.II, true);
                SendBufferAdBytesWithCRC(ref crc, command.DD_GetBuff());
                SendBufferAdBytesWithCRC(ref crc, CtrlBytes.EndOfData);
                SendBufferAdBytesWithCRC(ref crcI, (byte)(crc), true);
                SendBufferAdBytesWithCRC(ref crcI, (byte)(crc >> 8), true);
                // Write errors are caught in SendBufferSend, so result here reports only a missing
                // stream.
                SendBufferSend();

            }
            else
            {
                result = new ErrorsSelrero(ErrorsSelrero.ErrProt.noStream);
            }

            return new ErrorsSelrero(result.AsErrProt, new ErrorsSelrero.SelreroObjectInfo(MethodBase.GetCurrentMethod().Name, command.OOOO, command.II));
        }

        /// <summary>
        /// One WriteTo call per frame. Any exception is discarded, so a failed write is not
        /// reported here.
        /// </summary>
        void SendBufferSend()
        {
            try
            {
                this.sendBuffer.WriteTo(this.iostream);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// WaitOne(0) tests the gate without blocking. Setting false pauses the event thread at its
        /// next wait, not in the middle of a parse.
        /// </summary>
        public bool EventReceiveOn
        {
            get
            {
                return _EventReceiveOn.WaitOne(0);
            }
            set
            {
                if (value)
                    _EventReceiveOn.Set();
                else
                    _EventReceiveOn.Reset();
            }
        }

        /// <summary>
        /// Each round waits on the gate, makes one event parse attempt and sleeps. DoParse takes
        /// threadSafe, so a round waits while a request is running. A ThreadAbortException ends the
        /// thread quietly.
        /// </summary>
        private void EventParseThread()
        {
            try
            {
                while (!eventParseStop)
                {
                    _EventReceiveOn.WaitOne();
                    DoParse(-1, 0, true);
                    Thread.Sleep(PARSETIMERINTERVAL);
                }
            }
            catch (ThreadAbortException)
            {
            }
        }

        /// <summary>
        /// An empty queue gives a null frame and eventBuffEmpty. The catch covers a Dequeue on an
        /// empty queue as well.
        /// </summary>
        public ErrorsSelrero EventGet(out FromSlave result)
        {
            ErrorsSelrero err = new ErrorsSelrero();

            lock (threadSafe)
            {
                try
                {
                    if (SelreroEventFifo.Count > 0)
                    {
                        result = SelreroEventFifo.Dequeue();
                    }
                    else
                    {
                        result = null;
                        err = new ErrorsSelrero(ErrorsSelrero.ErrProt.eventBuffEmpty);
                    }
                }
                catch (InvalidOperationException)
                {
                    result = null;
                    err = new ErrorsSelrero(ErrorsSelrero.ErrProt.eventBuffEmpty);
                }

            }
            return err;
        }

        /// <summary>
        /// Queue.Dequeue throws InvalidOperationException on an empty queue, and that exception
        /// reaches the caller; otherwise the returned error is always the default one.
        /// </summary>
        public ErrorsSelrero EventGetThrowExcept(out FromSlave result)
        {
            ErrorsSelrero err = new ErrorsSelrero();
            lock (threadSafe)
            {
                result = SelreroEventFifo.Dequeue();
            }
            return err;
        }

        public int EventGetCount()
        {
            lock (threadSafe)
            { return SelreroEventFifo.Count; }
        }

        public void EventClearAll()
        {
            lock (threadSafe)
            {
                SelreroEventFifo.Clear();
            }
        }

        public event EventHandler<SendReqCmdExecutedEventArgs> SendReqCmdExecuted;

        /// <summary>
        /// Address frame: TimeSlotV2, the address, the transaction number. TimeSlotV2 goes into the
        /// discarded crcI, while the address and transaction number go into the caller's crc, so in
        /// SendReqCmd they seed the CRC of the following request. Addresses above 0x7F throw before
        /// the lock is taken. After a successful send the thread sleeps 5 ms while still holding
        /// the lock.
        /// </summary>
        ErrorsSelrero SendSelreroBAddress(int address, ref ushort crc)
        {
            ushort crcI = 0;
            ErrorsSelrero result = new ErrorsSelrero();
            if (address > 0x7F)
            {
                throw new ArgumentException("Not allowed!", nameof(address));
            }
            lock (threadSafe)
            {
                if (iostream != null)
                {
                    SendBufferInit();
                    SendBufferAdBytesWithCRC(ref crcI, (byte)CtrlBytes.TimeSlotV2, false);
                    SendBufferAdBytesWithCRC(ref crc, (byte)address, true);
                    SendBufferAdBytesWithCRC(ref crc, selreroBTransactionNr, true);
                    SendBufferSend();

                    // Counts 0..0x7F and wraps: after 0x7F the next frame carries 0.
                    if (selreroBTransactionNr < 0x7F)
                        selreroBTransactionNr++;
                    else selreroBTransactionNr = 0;
                }
                else
                {
                    result = new ErrorsSelrero(ErrorsSelrero.ErrProt.noStream);
                }
                if (result.IsOk)
                    Thread.Sleep(5);
            }
            return new ErrorsSelrero(result.AsErrProt, new ErrorsSelrero.SelreroObjectInfo(MethodBase.GetCurrentMethod().Name));
        }


        /// <summary>
        /// Sends one unescaped control byte; its CRC is computed locally and not used.
        /// </summary>
        ErrorsSelrero SendCtrlByte(CtrlBytes ctrlByte)
        {
            ushort crc = 0;
            ErrorsSelrero result = new ErrorsSelrero();
            byte b = (byte)(ctrlByte);
            lock (threadSafe)
            {
                if (iostream != null)
                {
                    SendBufferInit();
                    SendBufferAdBytesWithCRC(ref crc, b, false);
                    SendBufferSend();

                }
                else
                {
                    result = new ErrorsSelrero(ErrorsSelrero.ErrProt.noStream);
                }

            }
            return new ErrorsSelrero(result.AsErrProt, new ErrorsSelrero.SelreroObjectInfo(MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Runs one request and returns the device or protocol result. answer is set only when an
        /// answer frame was accepted, and an OK result always comes with a non-null answer whose dd
        /// is at least an empty stream. sizeIn of 0 or more demands exactly that many data bytes; a
        /// negative value allows up to its absolute value. The whole call holds threadSafe, so the
        /// event thread and other callers wait until it returns.
        /// </summary>
        public ErrorsSelrero SendReqCmd(MelvaVanmand command, bool set, out FromSlave answer, int sizeIn)
        {
            ushort crc = 0;
            ErrorsSelrero result, resultErr;

            lock (threadSafe)
            {
                answer = null;
                // Read once, override included, so every addressing round shares one deadline,
                // measured from the restart after the request is sent.
                int LastAnswerTimeout = AnswerTimeoutGetActVal();
                Iostream?.Flush();

                TSelreroBPseudoStat selreroBStatus = TSelreroBPseudoStat.Idle;

                int? oldInterCharTimeOut = null;
                ushort? crcStartValue = null;

                // The inter-char override applies to this call only; the finally block restores
                // the old value.
                if (InterCharTimeoutOverride != null)
                {
                    oldInterCharTimeOut = InterCharTimeout;
                    this.InterCharTimeout = InterCharTimeoutOverride.Value;
                }

                result = new ErrorsSelrero();
                try
                {
                    // Cleared so an answer or error left by the event thread or a previous request
                    // is not taken for this one.
                    lastAnswer = null;
                    lastParseError = new ErrorsSelrero();
                    // In the direct mode the request goes out before the loop; in the addressed
                    // mode it is sent inside the loop once the device reports it is ready.
                    if (selreroMode == TSelreroMode.Selrero)
                        result = SendToSlave(ref crc, command, set);
                    answerTimeOutSw.Restart();
                    if (result.IsOk)
                    {
                        do
                        {
                            if (selreroMode == TSelreroMode.SelreroB_V2_Pseudo)
                            {
                                // A reply during addressing is acknowledged with ClrFrame; the
                                // NoFrame that follows moves the status to AdressedAndReady.
                                if (selreroBStatus == TSelreroBPseudoStat.AdressingAnswer)
                                {
                                    result = SendCtrlByte(CtrlBytes.ClrFrame);
                                }
                                else if (selreroBStatus == TSelreroBPseudoStat.AdressedAndReady)
                                {
                                    // crc still holds the address and transaction number of the
                                    // last Idle-branch address frame, so the request CRC continues
                                    // from them. The status changes even when sending failed; the
                                    // failed result then ends the loop.
                                    result = SendToSlave(ref crc, command, set);
                                    selreroBStatus = TSelreroBPseudoStat.CmdRequestTransmitted;
                                    if (result.IsOk)
                                    {
                                        ushort crcT = 0;
                                        // The request CRC extended by the address byte becomes the
                                        // preset that ParseData starts from when it checks the
                                        // answer's CRC. The address frame that follows uses a
                                        // throwaway crcT.
                                        CRC.crc_one_byte(ref crc, (byte)(SelreroBAddress));
                                        crcStartValue = crc;
                                        result = SendSelreroBAddress(SelreroBAddress, ref crcT);
                                    }
                                }
                                else if (selreroBStatus == TSelreroBPseudoStat.CmdRequestTransmitted)
                                {
                                    // Repeats the address frame after the request, for example
                                    // when the device sent Busy, which leaves the status
                                    // unchanged.
                                    ushort crcT = 0;
                                    result = SendSelreroBAddress(SelreroBAddress, ref crcT);
                                }
                                else if (selreroBStatus == TSelreroBPseudoStat.CmdRequestAnswerReceived)
                                {
                                    result = SendCtrlByte(CtrlBytes.ClrFrame);
                                }

                                else
                                {
                                    // Idle, Adressing and any other status restart addressing with
                                    // a fresh CRC, so a Busy during Adressing makes the next round
                                    // send the address again.
                                    crc = 0;
                                    result = SendSelreroBAddress(SelreroBAddress, ref crc);
                                    selreroBStatus = TSelreroBPseudoStat.Adressing;
                                }
                            }
                            if (result.IsOk)
                            {
                                // false means no first byte came within the inter-char timeout; a
                                // 50 ms pause follows before the next round.
                                if (!DoParse(ref selreroBStatus, LastAnswerTimeout, sizeIn, false, crcStartValue))
                                {
                                    Thread.Sleep(50);
                                }
                                // Outside the two addressing states lastParseError always becomes
                                // the result. Inside them any code except 260 does, so 260 leaves
                                // result OK and the loop goes on.
                                if ((selreroBStatus != TSelreroBPseudoStat.Adressing && selreroBStatus != TSelreroBPseudoStat.AdressingAnswer) || lastParseError.ErrorCodeAsInt != 260)
                                {
                                    result = lastParseError;
                                }
                            }
                            if (lastAnswer != null)
                            {
                                answer = lastAnswer;
                                // Codes of 256 and above drop the answer; otherwise a value in the
                                // answer's ee field is turned into the result.
                                if (result.ErrorCodeAsInt >= 256)
                                {
                                    answer = null;
                                }
                                else if (lastAnswer.ee != null)
                                {
                                    result = new ErrorsSelrero((ErrorsSelrero.ErrProt)lastAnswer.ee.Value);
                                }
                            }
                            // The deadline applies only while no answer is held, so an exchange
                            // that already has its answer does not fail on time alone.
                            if ((answer == null) && (answerTimeOutSw.ElapsedMilliseconds > LastAnswerTimeout))
                            {
                                result = new ErrorsSelrero(ErrorsSelrero.ErrProt.timeout);
                            }
                            // In the direct mode the status stays Idle, so the first accepted
                            // answer ends the loop. In the addressed mode the answer is kept and
                            // the loop goes on sending ClrFrame until NoFrame sets
                            // EndOfTransmission.
                            if ((answer != null) && (selreroBStatus != TSelreroBPseudoStat.Adressing && selreroBStatus != TSelreroBPseudoStat.AdressingAnswer && selreroBStatus != TSelreroBPseudoStat.CmdRequestAnswerReceived))
                                break;
                        } while (result.IsOk && selreroBStatus != TSelreroBPseudoStat.EndOfTransmission);
                    }
                }
                finally
                {
                    // The answer override is always cleared. oldInterCharTimeOut ends up holding
                    // the non-override inter-char timeout in both branches, which the event args
                    // below rely on.
                    AnswerTimeoutOverride = null;
                    if (oldInterCharTimeOut != null)
                    {
                        this.InterCharTimeout = oldInterCharTimeOut.Value;
                        InterCharTimeoutOverride = null;
                    }
                    else oldInterCharTimeOut = InterCharTimeout;
                }

                resultErr = new ErrorsSelrero(result.AsErrProt, new ErrorsSelrero.SelreroObjectInfo(MethodBase.GetCurrentMethod().Name, command.OOOO, command.II), this.ErrorProfileEnumType);
                // Answers without data get an empty stream, so callers can call dd.ToArray()
                // without a null check.
                if(answer != null && answer.dd == null)
                {
                    answer.dd = new MemoryStream(new byte[] { });
                }
                // Raised inside the lock and before the internalFailure substitution below, so
                // subscribers see the result as the loop left it.
                SendReqCmdExecuted?.Invoke(this, new SendReqCmdExecutedEventArgs(command, set, answer, sizeIn, resultErr, oldInterCharTimeOut.Value));

                // An OK loop result without an accepted answer, for example after a Busy or
                // NoFrame-only round, is reported as internalFailure.
                if (resultErr.IsOk && answer == null)
                {
                    //answer not completed with Adressing!!!
                    resultErr = new ErrorsSelrero(ErrorsSelrero.ErrProt.internalFailure);
                }
                return resultErr;
            }
        }

        /// <summary>
        /// Sends a Quest frame with the given data and copies the answer data on success; on error
        /// datain is null.
        /// </summary>
        public ErrorsSelrero SendRequest(int opcode, int index, byte[] dataOut, out byte[] datain, int sizein)
        {
            FromSlave fs;
            ErrorsSelrero result = SendReqCmd(new MelvaVanmand(opcode, index, dataOut), false, out fs, sizein);
            if (result.IsOk)
            {
                datain = fs.dd.ToArray();
                return result;
            }
            else
            {
                datain = null;
                return result;
            }
        }

        /// <summary>
        /// sizeIn 0 means the answer must carry no data bytes.
        /// </summary>
        public ErrorsSelrero SendReqCmd(MelvaVanmand command, bool set)
        {
            FromSlave ans;
            return SendReqCmd(command, set, out ans, 0);
        }

        /// <summary>
        /// Decodes one frame, starting with firstByte, which DoParse has already read. Each round
        /// reads the next byte before handling the current one. Bytes before the first no-echo byte
        /// count as echo and are skipped. The CRC runs over the raw bytes from the start byte
        /// through the error code, and escape prefixes are decoded before storing. The loop ends at
        /// the second CRC byte, at Busy or NoFrame in the addressed mode, or at the first error.
        /// </summary>
        ErrorsSelrero ParseData(byte firstByte, out FromSlave fs, int answerTimeout, int sizeIn, ref TSelreroBPseudoStat selreroBStat, ushort? crcStartValPreset)
        {
            bool parseData = true;
            ErrorsSelrero e = new ErrorsSelrero();
            fs = null;
            NprEntryStat state = NprEntryStat.NPR_DS_START;
            byte b = 0;
            byte bIn = firstByte;
            bool done = false;
            bool ctrlSet = false;
            ushort crcCalc = 0;
            bool eventAnswer = false;

            while (e.IsOk && !done)
            {
                try
                {
                    b = bIn;
                    // Reads the next byte ahead, while still processing the current one. This
                    // look-ahead stops at the last CRC byte unless that byte is an escape prefix,
                    // so the read never blocks for a byte that will not come. In the addressed mode
                    // Busy and NoFrame are single-byte frames and also end the read-ahead.
                    if (state < NprEntryStat.NPR_DS_CRC_1 || b == (byte)CtrlBytes.NextInCtrlRange)
                    {
                        switch (b)
                        {
                            case (byte)CtrlBytes.Busy:
                            case (byte)CtrlBytes.NoFrame:
                                {
                                    if (selreroMode == TSelreroMode.Selrero) goto default;
                                }
                                break;
                            default:
                                {
                                    // A negative read throws TimeoutException, which the catch
                                    // below turns into interByteTimeout and so ends the loop.
                                    int result = ReadByteWithTimeout(this.interCharTimeOutSw, iostream, fInterCharTimeout);
                                    if (result < 0)
                                    {
                                        throw new TimeoutException();
                                    }
                                    else
                                    {
                                        bIn = (byte)result;
                                    }
                                }
                                break;
                        }
                    }
                    // parseData turns false here at most once per call, on the first no-echo byte,
                    // and stays false for the rest of the frame.
                    if (parseData && NoEchoBytes.Contains((CtrlBytes)b) && !(selreroMode == TSelreroMode.Selrero && (b == (byte)CtrlBytes.Busy || b == (byte)CtrlBytes.NoFrame)))
                    {   //no Echo
                        parseData = false;
                        // The first no-echo byte marks where the device's own frame starts; bytes
                        // seen before it are treated as the echo of what was sent and are not
                        // parsed, and in direct mode so are Busy and NoFrame. Answers in the
                        // addressed mode start their CRC from the preset value, while events
                        // always start from zero.
                        if (crcStartValPreset != null && b != (byte)CtrlBytes.Event)
                            crcCalc = crcStartValPreset.Value;
                    }
                    // The start byte is included, since parseData has just turned false while the
                    // state is still START. Escape prefixes are hashed as received, matching
                    // SendBufferAdBytesWithCRC. CRC bytes and anything after END are excluded.
                    if (state < NprEntryStat.NPR_DS_CRC_0 && state != NprEntryStat.NPR_DS_END && !parseData)
                    {
                        CRC.crc_one_byte(ref crcCalc, b);
                    }

                }
                catch (TimeoutException)
                {
                    DebugHelper.WriteLine("ParseData: interByteTimeout");
                    e = new ErrorsSelrero(ErrorsSelrero.ErrProt.interByteTimeout);
                }
                catch (InvalidOperationException)
                {
                    e = new ErrorsSelrero(ErrorsSelrero.ErrProt.noStream);
                }
                // Checked after every byte, so a steady stream of echo or unrelated bytes still
                // ends at the overall deadline. A negative answerTimeout, as passed by the event
                // thread, disables the check.
                if ((answerTimeout >= 0) && (GetAnswerTimeOutTs() > answerTimeout))
                {
                    e = new ErrorsSelrero(ErrorsSelrero.ErrProt.timeout);
                }
                if (e.IsOk && !parseData)
                {
                    switch (b)
                    {
                        // The escaped value follows; the default branch decodes it.
                        case (byte)CtrlBytes.NextInCtrlRange:
                            {
                                ctrlSet = true;
                            }
                            break;
                        case (byte)CtrlBytes.Answer:
                        case (byte)CtrlBytes.Event:
                            {
                                // A second start byte inside a frame replaces fs with a fresh
                                // frame.
                                ctrlSet = false;
                                eventAnswer = (byte)CtrlBytes.Event == b;
                                if (eventAnswer)
                                {
                                    // Event frames take the negative of fMaxdata as their bound.
                                    // Example: fMaxdata 8 gives sizeIn -8, so up to 8 data bytes
                                    // are accepted.
                                    sizeIn = -Math.Abs(fMaxdata);
                                }
                                fs = new FromSlave();
                                fs.startchar = (byte)b;
                                // Event frames carry opcode and index before their data and have
                                // no error code byte; answers go straight to data.
                                if (eventAnswer)
                                {
                                    state = NprEntryStat.NPR_DS_OPCODE_0;
                                }
                                else
                                {
                                    state = NprEntryStat.NPR_DS_DATA_X;
                                }
                                // In the addressed mode a frame after the request marks the
                                // answer; any frame before it is only an addressing reply.
                                if (selreroBStat != TSelreroBPseudoStat.Idle)
                                {
                                    if (selreroBStat == TSelreroBPseudoStat.CmdRequestTransmitted ||
                                        selreroBStat == TSelreroBPseudoStat.CmdRequestAnswerReceived)
                                    {
                                        selreroBStat = TSelreroBPseudoStat.CmdRequestAnswerReceived;
                                    }
                                    else
                                    {
                                        selreroBStat = TSelreroBPseudoStat.AdressingAnswer;
                                    }
                                }
                            }
                            break;
                        case (byte)CtrlBytes.EndOfData:
                            {
                                // EndOfData is valid only in DATA_X. Answers may therefore be
                                // empty, but an event that ends before its opcode and index gives
                                // dataLengthWrong.
                                if (state != NprEntryStat.NPR_DS_END)
                                {
                                    ctrlSet = false;
                                    if (state != NprEntryStat.NPR_DS_DATA_X)
                                    {
                                        e = new ErrorsSelrero(ErrorsSelrero.ErrProt.dataLengthWrong);
                                    }
                                    else
                                    {
                                        if (eventAnswer)
                                        {
                                            state = NprEntryStat.NPR_DS_CRC_0;
                                        }
                                        else
                                        {
                                            state = NprEntryStat.NPR_DS_ERRCODE_0;
                                        }
                                    }
                                }
                            }
                            break;
                        case (byte)CtrlBytes.NoFrame:
                            {
                                // NoFrame ends the parse without a frame. After the answer it
                                // closes the exchange; at any other point it means the device is
                                // ready for the request. In the direct mode the byte is passed
                                // over.
                                if (selreroMode != TSelreroMode.Selrero)
                                {
                                    if (selreroBStat == TSelreroBPseudoStat.CmdRequestAnswerReceived)
                                    {
                                        selreroBStat = TSelreroBPseudoStat.EndOfTransmission;
                                    }
                                    else
                                    {
                                        selreroBStat = TSelreroBPseudoStat.AdressedAndReady;
                                    }
                                    done = true;
                                }
                            }
                            break;
                        case (byte)CtrlBytes.Busy:
                            {
                                // Busy ends the parse and leaves the status unchanged, so
                                // SendReqCmd repeats its current step.
                                if (selreroMode != TSelreroMode.Selrero)
                                {
                                    done = true;
                                }
                            }
                            break;
                        // These control bytes, like any other value from 0xF0 to 0xFE not handled
                        // above, fail the range test in default and are dropped inside a frame.
                        case (byte)CtrlBytes.ClrFrame:
                        case (byte)CtrlBytes.Quest:
                        case (byte)CtrlBytes.Command:
                        case (byte)CtrlBytes.TimeSlot:
                            {
                                goto default;
                            }

                        default:
                            {
                                // Nothing is stored before the start byte or after END.
                                if (state != NprEntryStat.NPR_DS_END && state != NprEntryStat.NPR_DS_START)
                                {
                                    if (b < (byte)CtrlBytes.NextInCtrlRange || b == 0xFF)
                                    {
                                        // After a prefix, 0x00..0x0E becomes 0xF0..0xFE (03
                                        // becomes 0xF3); any other value after a prefix gives
                                        // ctrlCharInvalid.
                                        if (ctrlSet)
                                        {
                                            if (b <= 0x0E)
                                            {
                                                b = (byte)(b + 0xF0);
                                                ctrlSet = false;
                                            }
                                            else
                                            {
                                                e = new ErrorsSelrero(ErrorsSelrero.ErrProt.ctrlCharInvalid);
                                            }
                                        }

                                        if (e.IsOk)
                                        {

                                            switch (state)
                                            {
                                                case NprEntryStat.NPR_DS_OPCODE_0:
                                                    {
                                                        fs.oooo = b;
                                                        state++;
                                                    }
                                                    break;
                                                case NprEntryStat.NPR_DS_OPCODE_1:
                                                    {
                                                        // Adds the high byte: bytes 0x34 then 0x12 give
                                                        // 0x1234.
                                                        fs.oooo = (ushort?)((fs.oooo) + ((b << 8) & 0xFF00));
                                                        state++;
                                                    }
                                                    break;
                                                case NprEntryStat.NPR_DS_INDEX_0:
                                                    {
                                                        fs.ii = b;
                                                        state++;
                                                    }
                                                    break;
                                                case NprEntryStat.NPR_DS_DATA_X:
                                                    {
                                                        if (fs.dd == null)
                                                        { fs.dd = new MemoryStream(1024); }
                                                        fs.dd.WriteByte(b);
                                                        // The length bound applies only to Idle or
                                                        // CmdRequestAnswerReceived, so addressing replies
                                                        // are not size-checked. With sizeIn -21, a 22nd data
                                                        // byte fails here.
                                                        if ((selreroBStat == TSelreroBPseudoStat.Idle || selreroBStat == TSelreroBPseudoStat.CmdRequestAnswerReceived) && fs.dd.Length > Math.Abs(sizeIn))
                                                        {
                                                            e = new ErrorsSelrero(ErrorsSelrero.ErrProt.recDataLengthWrong);
                                                        }
                                                    }
                                                    break;
                                                case NprEntryStat.NPR_DS_ERRCODE_0:
                                                    {
                                                        fs.ee = b;
                                                        state++;
                                                    }
                                                    break;
                                                case NprEntryStat.NPR_DS_CRC_0:
                                                    {
                                                        fs.cccc = b;
                                                        state++;
                                                    }
                                                    break;
                                                case NprEntryStat.NPR_DS_CRC_1:
                                                    {
                                                        fs.cccc = (ushort)((fs.cccc) + ((b << 8) & 0xFF00));
                                                        state = NprEntryStat.NPR_DS_END;
                                                        // Compared with the value accumulated from zero, or
                                                        // from the preset for addressed-mode answers.
                                                        if (crcCalc != fs.cccc)
                                                        {
                                                            e = new ErrorsSelrero(ErrorsSelrero.ErrProt.crcAnswerError);
                                                        }
                                                        done = true;
                                                        // With a good CRC, the device's error code becomes
                                                        // the parse result.
                                                        if ((fs.ee != null) && (e.IsOk) && fs.ee <= 0xFF)
                                                        {
                                                            e = new ErrorsSelrero((ErrorsSelrero.ErrProt)fs.ee.Value);
                                                        }
                                                    }
                                                    break;
                                                default:
                                                    e = new ErrorsSelrero(ErrorsSelrero.ErrProt.unknownError);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }

                }
            }
            // sizeIn of 0 or more needs an exact data length: sizeIn 4 with 3 received bytes gives
            // recDataLengthWrong. For events sizeIn was made negative, so unless fMaxdata is 0
            // this check is skipped for them and only the DATA_X bound applies.
            if (e.IsOk && fs != null)
            {
                if (selreroBStat == TSelreroBPseudoStat.Idle || selreroBStat == TSelreroBPseudoStat.CmdRequestAnswerReceived)
                {
                    if (sizeIn >= 0 && (fs.dd?.Length ?? 0) != (eventAnswer ? fMaxdata : sizeIn))
                    {
                        e = new ErrorsSelrero(ErrorsSelrero.ErrProt.recDataLengthWrong);
                    }
                }
            }
            return e;

        }

        /// <summary>
        /// The converter's ByteBuffSize is the exact expected data length. On success fs and its dd
        /// are non-null, as SendReqCmd guarantees.
        /// </summary>
        public ErrorsSelrero GetBinStruct(MelvaVanmand command, IBinStructConverter data)
        {
            ErrorsSelrero ersult = SendReqCmd(command, false, out var fs, data.ByteBuffSize); ;
            if (ersult.IsOk)
            {
                ersult = ErrorsSelrero.ConvResultToErrorsSelrero(data.FromByteBuff(fs.dd.ToArray()));
            }
            return ersult;
        }
        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on T. On any error
        /// data is reset to default.
        /// </summary>
        public ErrorsSelrero GetBinStruct<T>(MelvaVanmand command, out T data) where T : IBinStructConverter
        {

            data = (T)Activator.CreateInstance(typeof(T));
            var ersult = this.GetBinStruct(command, data);
            if (!ersult.IsOk) data = default(T);
            return ersult;
        }

        [Obsolete("Do not use")]
        public ErrorsSelrero GetBinStruct(MelvaVanmand melvaVanmand, ref IBinStructConverter data)
        {
            return GetBinStruct(melvaVanmand, data);
        }
        /// <summary>
        /// Sends a Command frame. The answer data is decoded only when the result code is in
        /// readReturnDataEc, and a failed decode replaces the result. An empty list never decodes.
        /// </summary>
        protected ErrorsSelrero SetBinStruct(MelvaVanmand command, IBinStructConverter answerData, int[] readReturnDataEc)
        {
            var size = answerData?.ByteBuffSize ?? 0;
            var ersult = SendReqCmd(command, true, out var fs, size); ;
            if (readReturnDataEc.Contains(ersult.ErrorCodeAsInt))
            {
                if (answerData != null && fs != null)
                {
                    var convResult = ErrorsSelrero.ConvResultToErrorsSelrero(answerData.FromByteBuff(fs.dd.ToArray()));
                    if (!convResult.IsOk) ersult = convResult;
                }
            }
            return ersult;
        }
        public ErrorsSelrero SetBinStruct<TAnswer>(MelvaVanmand command, out TAnswer answerData) where TAnswer : IBinStructConverter
        {
            answerData = (TAnswer)Activator.CreateInstance(typeof(TAnswer));
            // Decodes the answer only when the code is 0.
            var ersult = SetBinStruct(command, answerData, new int[] { 0 });
            if (!ersult.IsOk) answerData = default(TAnswer);
            return ersult;
        }
        /// <summary>
        /// No answer object, so sizeIn is 0 and the answer must carry no data.
        /// </summary>
        protected ErrorsSelrero SetBinStruct(MelvaVanmand command)
        {
            return SetBinStruct(command, null, new int[0]);
        }

        /// <summary>
        /// val is taken from num even when the request failed, so it then holds whatever Numeric
        /// has by default.
        /// </summary>
        public ErrorsSelrero GetNumeric<outType>(MelvaVanmand command, out outType val)
        {
            Numeric<outType> num = new Numeric<outType>();
            ErrorsSelrero ersult = SendReqCmd(command, false, out var fs, num.ByteBuffSize);
            if (ersult.IsOk)
            {
                ersult = ErrorsSelrero.ConvResultToErrorsSelrero(num.FromByteBuff(fs.dd.ToArray()));
            }
            val = num.Value;
            return ersult;
        }

        public ErrorsSelrero GetNumeric<outType>(int opcode, int index, out outType val)
        {
            return GetNumeric<outType>(new MelvaVanmand(opcode, index), out val);
        }

        /// <summary>
        /// Enums are built with Enum.ToObject, other types with Convert.ChangeType. The conversion
        /// runs even on failure.
        /// </summary>
        public ErrorsSelrero GetNumeric<readType, outType>(int opcode, int index, out outType val)
        {
            readType valN;
            ErrorsSelrero ersult = GetNumeric<readType>(opcode, index, out valN);
            if (typeof(outType).IsEnum)
            {
                val = (outType)Enum.ToObject(typeof(outType), valN);
                return ersult;
            }
            else
            {
                val = (outType)Convert.ChangeType(valN, typeof(outType));
                return ersult;
            }
        }

        /// <summary>
        /// Example: a raw 1234 with divisor 10 gives 123.4.
        /// </summary>
        public ErrorsSelrero GetNumeric<readType>(int opcode, int index, out double val, double divisor)
        {
            readType tmp;
            var ersult = GetNumeric<readType>(opcode, index, out tmp);
            var tmpdouble = (double)Convert.ChangeType(tmp, typeof(double));
            val = tmpdouble / divisor;
            return ersult;
        }


        /// <summary>
        /// The command's DD is replaced with the encoded value, so the passed command object is
        /// changed.
        /// </summary>
        public ErrorsSelrero SetNumeric<T>(MelvaVanmand command, T val, out FromSlave answer, int sizeIn)
        {
            Numeric<T> num = new Numeric<T>();
            num.Value = val;
            command.DD = new System.IO.MemoryStream(num.ToByteBuff());
            return SendReqCmd(command, true, out answer, sizeIn);
        }

        public ErrorsSelrero SetNumeric<T>(MelvaVanmand command, T val)
        {

            return SetNumeric<T>(command, val, out var dummyFs, 0);
        }

        public ErrorsSelrero SetNumeric<T>(int opcode, int index, T val)
        {
            return SetNumeric<T>(new MelvaVanmand(opcode, index), val);
        }

        /// <summary>
        /// Scales val, then passes it with writeType's MaxValue and MinValue, read by reflection,
        /// to Conv.Begrenzen before conversion. Types without public static fields of those names
        /// make these lines throw. Convert.ChangeType from double to an integer type rounds to
        /// nearest, with halves going to the even value: 2.5 becomes 2.
        /// </summary>
        public ErrorsSelrero SetNumeric<writeType>(int opcode, int index, double val, double multiplier, out FromSlave answer, int sizeIn)
        {
            val *= multiplier;
            writeType skalVal;
            var max = (double)Convert.ChangeType(typeof(writeType).GetField("MaxValue", BindingFlags.Static | BindingFlags.Public).GetValue(null), typeof(double));
            var min = (double)Convert.ChangeType(typeof(writeType).GetField("MinValue", BindingFlags.Static | BindingFlags.Public).GetValue(null), typeof(double));
            Conv.Begrenzen(ref val, max, min);
            skalVal = (writeType)Convert.ChangeType(val, typeof(writeType));
            return SetNumeric<writeType>(new MelvaVanmand(opcode, index), skalVal, out answer, sizeIn);
        }

        /// <summary>
        /// Converts val to T first and then writes it as a T.
        /// </summary>
        public ErrorsSelrero SetNumeric<T, inType>(int opcode, int index, inType val)
        {
            T valC = (T)Convert.ChangeType(val, typeof(T));
            return SetNumeric<T>(opcode, index, valC);
        }

        /// <summary>
        /// With length 0 or more the encoded bytes are cut or zero-padded to length and the last
        /// byte is forced to 0. Examples: "ABC" with length 5 gives 41 42 43 00 00, "ABCDEF" with
        /// length 4 gives 41 42 43 00. A negative length sends the bytes unchanged.
        /// </summary>
        protected ErrorsSelrero SetStrF(int opcode, int index, string str, int length)
        {
            var buff = fEncoding.GetBytes(str);
            if (length >= 0)
            {
                Array.Resize(ref buff, length);
                if (length > 0)
                    buff[length - 1] = 0;
            }
            return SendReqCmd(new MelvaVanmand(opcode, index, buff), true, out var dummyFs, 0);
        }

        /// <summary>
        /// STRf sets the exact expected length from length and the encoding.
        /// </summary>
        protected ErrorsSelrero GetStrF(int opcode, int index, out string str, int length)
        {
            STRf strf = new STRf(length, fEncoding);
            ErrorsSelrero ersult = SendReqCmd(new MelvaVanmand(opcode, index), false, out var fs, strf.ByteBuffSize);
            if (ersult.IsOk)
            {
                ersult = ErrorsSelrero.ConvResultToErrorsSelrero(strf.FromByteBuff(fs.dd.ToArray()));
            }
            str = strf.Value;
            return ersult;
        }

        /// <summary>
        /// sizeIn of -maxLenght-1 accepts up to maxLenght+1 bytes without an exact check: 20 allows
        /// 21. Any exception while converting becomes a format error.
        /// </summary>
        protected ErrorsSelrero GetStr(int opcode, int index, out string str, int maxLenght)
        {
            str = string.Empty;
            ErrorsSelrero ersult = SendReqCmd(new MelvaVanmand(opcode, index), false, out var fs, -maxLenght - 1);
            if (ersult.IsOk)
            {
                try
                {
                    str = Conv.StringASCIIFromByteArr(fs.dd.ToArray(), 0, maxLenght, fEncoding);
                }
                catch
                {
                    ersult = ErrorsSelrero.ConvResultToErrorsSelrero(ConvResult.format);
                }
            }
            return ersult;
        }

        /// <summary>
        /// The device helpers below read or write fixed opcode and index pairs through the generic
        /// helpers.
        /// </summary>
        public ErrorsSelrero GetReqMCap(out ushort capability)
        {
            return GetNumeric<ushort>(2, 1, out capability);
        }

        /// <summary>
        /// Any nonzero byte reads as true. When the read fails the out value stays true.
        /// </summary>
        public ErrorsSelrero GetFlagNoInit(out bool notYetInitialized)
        {
            byte flag;
            bool val = true;
            var ersult = GetNumeric<byte>(4, 0, out flag);
            if (ersult.IsOk)
            {
                val = flag != 0;
            }
            notYetInitialized = val;
            return ersult;
        }

        public ErrorsSelrero SetFlagNoInit(bool notYetInitialized)
        {
            byte flag = notYetInitialized ? (byte)1 : (byte)0;
            return SetNumeric<byte>(4, 0, flag);
        }

        public ErrorsSelrero GetDevSWVers(out string swvers)
        {
            return GetStr(1, 1, out swvers, 20);
        }

        public ErrorsSelrero GetProfilCap(out ushort capability)
        {
            return GetNumeric<ushort>(2, 0, out capability);

        }

        public ErrorsSelrero GetDevId(out string devid)
        {
            return GetStr(1, 0, out devid, 21);
        }

        public ErrorsSelrero GetMarketingName(out string devid)
        {
            var ersult = GetStr(1, 3, out devid, 21);
            return ersult;

        }

        public ErrorsSelrero GetDevGuid(out T_GUID guid)
        {
            guid = new T_GUID();

            ErrorsSelrero ersult = SendReqCmd(new MelvaVanmand(1, 2), false, out var fs, guid.ByteBuffSize);
            if (ersult.IsOk)
            {
                ersult = ErrorsSelrero.ConvResultToErrorsSelrero(guid.FromByteBuff(fs.dd.ToArray()));
            }

            return ersult;
        }


        public void ClrInBuff()
        {
            Iostream?.Flush();
        }

        /// <summary>
        /// Sends a Command frame for opcode 0, index 0, accepts up to 6 answer bytes, and reports
        /// answerWrong unless the decoded text equals the fixed string.
        /// </summary>
        public ErrorsSelrero ClearDevOutBuff()
        {
            ErrorsSelrero ersult = new ErrorsSelrero();
            ersult = SendReqCmd(new MelvaVanmand(0, 0), true, out var fs, -6);
            if (ersult.IsOk && Conv.StringFromByteArr(fs.dd.ToArray(), 0xFF, fEncoding).CompareTo("95168") != 0)
            {
                ersult = new ErrorsSelrero(ErrorsSelrero.ErrProt.answerWrong);
            }
            return ersult;
        }

        /// <summary>
        /// Raised from DoParse while threadSafe is held, on whichever thread parsed the event.
        /// </summary>
        public event EventReceivedEventHandler AsyncEventReceived;
        public delegate void EventReceivedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// eventFifo is the instance's own queue, not a copy.
        /// </summary>
        public class EventEventArgs : EventArgs
        {
            public FromSlave lastEvent;
            public Queue<FromSlave> eventFifo;
            public EventEventArgs(FromSlave lastEvent, Queue<FromSlave> eventFifo)
            {
                this.eventFifo = eventFifo;
                this.lastEvent = lastEvent;
            }


        }


        /// <summary>
        /// Stream.Length may throw NotSupportedException on streams without a length.
        /// </summary>
        public int BytesToRead
        {
            get
            {
                lock (threadSafe)
                {
                    return (int)iostream.Length;
                }
            }
        }

        /// <summary>
        /// Any data byte from 0xF0 to 0xFE is escaped when sent, so these values appear raw only as
        /// control bytes. 0xFF is not a control value and travels unchanged.
        /// </summary>
        public enum CtrlBytes
        {
            NextInCtrlRange = 0xF0,
            Quest = 0xF1, 
            Command = 0xF2, 
            Answer = 0xF3, 
            Event = 0xF5,
            EndOfData = 0xF6,
            TimeSlot = 0xF7,
            NoFrame = 0xF8,
            TimeSlotV2 = 0xF9,
            GuidSearch = 0xFA,
            Busy = 0xFB,

            ClrFrame = 0xFD,
        }
       

        /// <summary>
        /// ForcedAddr is the default SelreroBAddress. NotSet is above 0x7F and would be refused by
        /// SendSelreroBAddress.
        /// </summary>
        public enum DeviceAddress
        {
            ForcedAddr = 125,
            StillBoradcast = 126,
            Broadcast = 127,
            NotSet = 255
        }

        public delegate bool CheckResultDelegate(ErrorsSelrero result);
        /// <summary>
        /// Message appends the error text when Error is set.
        /// </summary>
        public class ErrorsSelreroException : Exception
        {
            public ErrorsSelreroException(ErrorsSelrero Error) { this.Error = Error; }
            public ErrorsSelrero Error { get; private set; }
            public override string Message
            {
                get
                {
                    if (Error != null)
                        return base.Message + Environment.NewLine + Error.ToString();
                    else
                        return base.Message;
                }
            }
        }
        /// <summary>
        /// Without a delegate it throws when the result is not OK. With one, the delegate decides,
        /// so a caller can accept specific error codes as success.
        /// </summary>
        public static void CheckResult(ErrorsSelrero result, CheckResultDelegate checkDelegate)
        {
            if (checkDelegate == null)
            {
                if (!result.IsOk)
                {
                    throw new ErrorsSelreroException(result);
                }
            }
            else
            {
                if (!checkDelegate(result))
                {
                    throw new ErrorsSelreroException(result);
                }
            }
        }
        public static void CheckResult(ErrorsSelrero result)
        {
            CheckResult(result, null);
        }

        /// <summary>
        /// Don't use, for debugging purpose only!
        /// </summary>
        public Stream Iostream => this.iostream;
        /// <summary>
        /// Used in every address frame and CRC preset; values above 0x7F make the addressed
        /// exchange throw. Only the setter takes the lock.
        /// </summary>
        public int SelreroBAddress { get => _SelreroBAddress; set { lock (threadSafe) { _SelreroBAddress = value; } } }

        private int _SelreroBAddress = (int)DeviceAddress.ForcedAddr;
    }
}
