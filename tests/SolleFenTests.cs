using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using BinStructHelperStandard;
using SolleFen;
using TransmitterStandIn;
using Xunit;
using E = SolleFen.ErrorsSelrero.ErrProt;
using M = SolleFen.MelvaVan.TSelreroMode;

public class SolleFenTests
{
    static readonly Encoding W = Encoding.GetEncoding(1252);
    /// <summary>
    /// Fixed GUID that the scan tests register as a supported device or replace with a fresh one.
    /// </summary>
    static readonly Guid G = new Guid("f0f1f2f3-0000-4000-8000-fefdfcfbfaf9");

    class Device : SelreroDevice
    {
        public Device(Stream s, List<SupportedDevice> l) : base("dev", s, l, M.Selrero) { }
    }

    /// <summary>Reaches MelvaVan's protected string and structure writes, as a profile does.</summary>
    class Master : MelvaVan
    {
        public Master(Stream s, M mode) : base(s, 64, W, false, mode) { }
        /// <summary>
        /// Object 0x10 index 1 is an 8-byte slot, so "Größe" (five 1252 bytes) goes out padded with
        /// three NULs.
        /// </summary>
        public ErrorsSelrero SetS(string s) => SetStrF(0x10, 1, s, 8);
        public ErrorsSelrero GetS(out string s) => GetStrF(0x10, 1, out s, 8);
        /// <summary>
        /// The 16 bytes of a T_GUID fill the 16-byte slot at 0x10 index 2.
        /// </summary>
        public ErrorsSelrero SetB(IBinStructConverter c) => SetBinStruct(new MelvaVanmand(0x10, 2, c.ToByteBuff()));
    }

    /// <summary>Spoils one byte of the answer (2); sends one Busy byte ahead of its reply to the first frame that starts with BusyAfter.</summary>
    class Noisy : Transmitter
    {
        /// <summary>
        /// Only the value 2 has an effect: a one-byte read of 0x11 comes back as 0x10.
        /// </summary>
        public int Flip;
        /// <summary>
        /// Cleared on the first match, so only one frame gets a Busy.
        /// </summary>
        public byte BusyAfter;
        bool busy;
        public override void Write(byte[] b, int o, int c) { base.Write(b, o, c); if (c > 0 && b[o] == BusyAfter) { BusyAfter = 0; busy = true; } }
        public override int Read(byte[] b, int o, int c)
        {
            if (busy && Length > 0) { busy = false; b[o] = (byte)MelvaVan.CtrlBytes.Busy; return 1; }
            // Reads of more than one byte pass unchanged, so only an answer byte read on its own
            // is spoiled.
            int n = base.Read(b, o, c); if (Flip == 2 && n == 1 && b[o] == 0x11) b[o] = 0x10; return n;
        }
    }

    /// <summary>
    /// Index 3 holds 0x0011 little-endian. It is the value for the Busy test and the byte Noisy
    /// spoils. Index 0 has 4 bytes, so a 2-byte read of it fails on length.
    /// </summary>
    static Transmitter Objects(Transmitter t)
    {
        t.Set(0x10, 0, new byte[4]);
        t.Set(0x10, 1, new byte[8]);
        t.Set(0x10, 2, new byte[16]);
        t.Set(0x10, 3, new byte[] { 0x11, 0 });
        return t;
    }

    [Theory]
    [InlineData(true, 3, 2, true, Compatibility.Compatible)]
    [InlineData(true, 3, 2, false, Compatibility.Compatible)] // no marketing name: optional, the scan goes on
    [InlineData(false, 3, 2, true, Compatibility.UnknownDevice)]
    [InlineData(true, 4, 2, true, Compatibility.CapabilityToLow)]
    [InlineData(true, 4, 1, true, Compatibility.MasterCapabilityToLow)] // checked before CapabilityToLow
    public void ScanIdentifiesAndDecidesCompatibility(bool knownGuid, int capability, int reqCap, bool named, Compatibility expected)
    {
        var t = new Transmitter();
        // The device id carries its own NUL terminator. Object 2 gives capability 3 and required
        // capability 2.
        t.Set(1, 0, W.GetBytes("NT-100\0"));
        t.Set(1, 1, W.GetBytes("V1.02"));
        t.Set(1, 2, G.ToByteArray());
        if (named) t.Set(1, 3, W.GetBytes("Größe T"));
        t.Set(2, 0, BitConverter.GetBytes((ushort)3));
        t.Set(2, 1, BitConverter.GetBytes((ushort)2));
        // The test expects FlagNoInit to be true after the scan.
        t.Set(4, 0, new byte[] { 1 });
        // The supported entry's capability and required capability are compared with the device's
        // 3 and 2. In the (4, 1) row both are off, and the expected result is
        // MasterCapabilityToLow.
        var d = new Device(t, new List<SupportedDevice> { new SupportedDevice(knownGuid ? G : Guid.NewGuid(), null, capability, reqCap, null) });
        var seen = new List<string>();
        d.SetInitializeEv += (s, e) => seen.Add("init");
        d.SetCompatibleEv += (s, e) => seen.Add("compatible");
        d.SetIncompatibleEv += (s, e) => seen.Add(e.compatibility.ToString());
        d.SetScanForDevice();
        // Runs the scan state once, on the calling thread.
        d.State.Run();
        Assert.Equal(("NT-100", "V1.02", G, named ? "Größe T" : "", 3, 2, true),
            (d.DevId, d.SwVers, d.DevGuid, d.UserFriendlyName, d.ProfileCapability, d.RequiredCapability, d.FlagNoInit));
        // A compatible device raises init and then compatible. Any other result raises only the
        // incompatible event, named by its Compatibility.
        Assert.Equal(expected == Compatibility.Compatible ? new[] { "init", "compatible" } : new[] { expected.ToString() }, seen);
        Assert.Equal(expected == Compatibility.Compatible, d.IsCompatible);
    }

    [Fact]
    public void ScanStopsWhenTheRequiredCapabilityIsNotRead()
    {
        var t = new Noisy { Flip = 2 }; // spoils the answer 0x11 of the required capability
        t.Set(1, 0, W.GetBytes("NT-100\0"));
        t.Set(1, 1, W.GetBytes("V1.02"));
        t.Set(1, 2, G.ToByteArray());
        t.Set(2, 0, BitConverter.GetBytes((ushort)3));
        t.Set(2, 1, new byte[] { 0x11, 0 });
        var d = new Device(t, new List<SupportedDevice> { new SupportedDevice(G, null, 3, 0x11, null) });
        d.SetScanForDevice();
        d.State.Run();
        // A failed read ends the scan with its error and leaves IsCompatible null, undecided.
        Assert.Equal(E.crcAnswerError, d.LasteErr.AsErrProt);
        Assert.Null(d.IsCompatible);
    }

    [Theory]
    [InlineData(M.Selrero)]
    [InlineData(M.SelreroB_V2_Pseudo)]
    public void ExchangeNumbersStringsStructuresErrorsAndTimeout(M mode)
    {
        var t = Objects(new Transmitter());
        var m = new Master(t, mode);
        // bytes of 0xF0 and above go escaped both ways
        Assert.True(m.SetNumeric(0x10, 0, 0xF0F5F6FFu).IsOk);
        // The value is stored little-endian, and each byte of it is 0xF0 or above.
        Assert.Equal(new byte[] { 0xFF, 0xF6, 0xF5, 0xF0 }, t.Get(0x10, 0));
        Assert.True(m.GetNumeric(0x10, 0, out uint u).IsOk);
        Assert.Equal(0xF0F5F6FFu, u);
        // a command sent again carries its data again
        var c = new MelvaVanmand(0x10, 0, new byte[] { 1, 2, 3, 4 });
        Assert.True(m.SendReqCmd(c, true).IsOk);
        Assert.True(m.SendReqCmd(c, true).IsOk);
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, t.Get(0x10, 0));
        Assert.True(m.SetS("Größe").IsOk);
        // The string goes out NUL-padded to the slot's 8 bytes.
        Assert.Equal(W.GetBytes("Größe\0\0\0"), t.Get(0x10, 1));
        Assert.True(m.GetS(out var s).IsOk);
        Assert.Equal("Größe", s);
        Assert.True(m.SetB(new T_GUID { GUID = G }).IsOk);
        Assert.True(m.GetBinStruct(new MelvaVanmand(0x10, 2), out T_GUID g).IsOk);
        Assert.Equal(G, g.GUID);
        // a device error code comes back as the result
        var r = m.GetNumeric(0x10, 9, out uint _);
        // An unset index comes back as the device's error and counts as object not available.
        Assert.Equal(E.indexInvalid, r.AsErrProt);
        Assert.True(r.IsObjectNotAvailable);
        // a silent device
        t.Silent = true;
        // Short timeouts keep the silent-device case fast.
        m.AnswerTimeout = 20;
        m.InterCharTimeout = 100;
        Assert.Equal(E.timeout, m.GetNumeric(0x10, 0, out uint _).AsErrProt);
    }

    [Theory]
    [InlineData(2, 3, E.crcAnswerError)]    // the master finds a wrong answer CRC
    [InlineData(0, 0, E.recDataLengthWrong)] // 4 bytes where 2 are expected
    public void FramingErrors(int flip, int index, E expected)
    {
        var t = (Noisy)Objects(new Noisy());
        var m = new MelvaVan(t, 64);
        t.Flip = flip;
        var r = m.GetNumeric(0x10, index, out ushort _);
        Assert.Equal(expected, r.AsErrProt);
        // Framing errors do not count as a missing object, unlike indexInvalid.
        Assert.False(r.IsObjectNotAvailable);
    }

    [Theory]
    [InlineData(M.Selrero, 0xF1)]            // direct mode: a Busy ahead of the answer is passed over
    [InlineData(M.SelreroB_V2_Pseudo, 0xFD)] // addressed mode: a Busy while the answer is cleared asks for another clear
    public void BusyByteIsPassedOver(M mode, int after)
    {
        var t = (Noisy)Objects(new Noisy { BusyAfter = (byte)after });
        // The longer answer timeout leaves room for the extra Busy round.
        var m = new Master(t, mode) { AnswerTimeout = 500 };
        Assert.True(m.GetNumeric(0x10, 3, out ushort v).IsOk);
        Assert.Equal(0x11, v);
    }

    [Fact]
    public void EventIsReceivedAndDisposeEndsTheEventThread()
    {
        var t = new Transmitter();
        // The fourth argument is true here and false in Master, and this is the only instance
        // whose events the tests read.
        var m = new MelvaVan(t, 8, W, true);
        var got = new ManualResetEventSlim();
        FromSlave asyncEvent = null;
        m.AsyncEventReceived += (s, e) => { asyncEvent = ((MelvaVan.EventEventArgs)e).lastEvent; got.Set(); };
        // The event's number, index and data hold bytes of 0xF0 and above.
        t.SendEvent(0x06F1, 0xF2, new byte[] { 0xF5, 1 });
        Assert.True(got.Wait(3000));
        Assert.Equal(1, m.EventGetCount());
        Assert.True(m.EventGet(out var ev).IsOk);
        // The object handed to the handler is the one kept in the event buffer.
        Assert.Same(asyncEvent, ev);
        Assert.Equal((0x06F1, 0xF2), ((int)ev.oooo, (int)ev.ii));
        Assert.Equal(new byte[] { 0xF5, 1 }, ev.dd.ToArray());
        // After the one event is taken, the buffer is empty.
        Assert.Equal(E.eventBuffEmpty, m.EventGet(out _).AsErrProt);
        // The private thread is fetched first, because the test expects it to have ended by the
        // time Dispose returns.
        var thread = (Thread)typeof(MelvaVan).GetField("_eventParseThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
        m.Dispose();
        Assert.False(thread.IsAlive);
    }
}
