/*
 * Checks that each numbered Get and Set of the generic transmitter profile moves exactly the bytes
 * the Transmitter holds under an (opcode, index) pair. A test seeds a slot with Transmitter.Set,
 * calls the profile and compares byte buffers. Reads covers records the device answers, and Stores
 * covers configuration records under opcode 0x0700 that are written and then read back. The
 * remaining tests inspect with Transmitter.Get what a write left behind. Open builds a new
 * Transmitter and profile for every test, so no stored bytes carry over from one test to the next.
 */
using System;
using System.Linq;
using System.Text;
using BinStructHelperStandard;
using GenericTransmitterProfile;
using SolleFen;
using TransmitterStandIn;
using Xunit;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using GTP = GenericTransmitterProfile.GenericTransmitterProfile;
using P = GenericTransmitterProfile.ErrorsProf.ErrProfile;

/// <summary>The transmitter profile on the stand-in, made as 003 makes it (the SupportedDevice's creator).</summary>
public class GenericTransmitterProfileTests
{
    /// <summary>
    /// Code page 1252 maps each character, including the umlauts in "Müller" and "Jörg", to one
    /// byte, so a string's byte count equals its length inside the fixed-width fields.
    /// </summary>
    static readonly Encoding W = Encoding.GetEncoding(1252);
    /// <summary>
    /// The serial as the device holds it: "SN-4711" is 7 bytes, padded with 13 zero bytes to the
    /// 20-byte field; the tests expect the profile to hand it back without the padding.
    /// </summary>
    static readonly byte[] Serial = Fixed("SN-4711", 20);

    /// <summary>
    /// Array.Resize pads with zero bytes when the text is shorter than width and cuts it when it is
    /// longer, so the result is always exactly width bytes.
    /// </summary>
    static byte[] Fixed(string s, int width) { var b = W.GetBytes(s); Array.Resize(ref b, width); return b; }

    static (Transmitter, GTP) Open()
    {
        var t = new Transmitter();
        // The cast reaches the numbered Get_ and Set_ methods of the concrete profile type that
        // Creater returns.
        return (t, (GTP)GTP.Creater(t));
    }

    /// <summary>The stand-in holds held's bytes at (op, ix); the profile's read fills into with the same bytes.</summary>
    static void Reads<T>(Transmitter t, int op, int ix, T held, T into, Func<T, ErrorsSelrero> get) where T : IBinStructConverter
    {
        // The device answers with the held record's own bytes, so the comparison below needs no
        // knowledge of the record's layout.
        t.Set(op, ix, held.ToByteBuff());
        Assert.True(get(into).IsOk);
        // into starts as a fresh record of the same shape, so equal bytes show that every field
        // was decoded, not just the first.
        Assert.Equal(held.ToByteBuff(), into.ToByteBuff());
    }

    /// <summary>A record of integers only, filled with the bytes 1, 2, 3, ...</summary>
    static T Counting<T>(T r) where T : IBinStructConverter
    {
        // The bytes 1, 2, 3, ... give each field a distinct non-zero value, so a field read from
        // the wrong offset shows up as a mismatch; ok also confirms the buffer length equals
        // ByteBuffSize.
        Assert.Equal(ConvResult.ok, r.FromByteBuff(Enumerable.Range(1, r.ByteBuffSize).Select(i => (byte)i).ToArray()));
        return r;
    }

    [Fact]
    public void MeasurementsAndLiveValuesDecodeTheDevicesRecords()
    {
        var (t, p) = Open();
        var all = new T_MSensAll(2);
        // Only sensor 1 is changed, so a read that swapped or dropped array entries would fail the
        // comparison.
        all.MeasValAll[1].Online = true;
        all.MeasValAll[1].Values = new float[] { 1.5f, 2, 3, 4 };
        Reads(t, 0x0100, 0x00, all, new T_MSensAll(2), p.Get_0x0100_0x00);
        Reads(t, 0x0100, 0x0A, new T_MSens { Values = new float[] { 10, 11, 12, 13 } }, new T_MSens(), p.Get_0x0100_0x0A);
        Reads(t, 0x0100, 0x0B, new T_MSens { Online = true, Values = new float[] { 20 } }, new T_MSens(), p.Get_0x0100_0x0B);
        var now = new T_MChnlAll(2);
        now.MeasChannelAll[0].OutVal = 21.5f;
        now.MeasChannelAll[0].Valid = true;
        // last differs from now in channel and value, so reading index 0x80 into the 0x00 record,
        // or the other way round, would be caught.
        var last = new T_MChnlAll(2);
        last.MeasChannelAll[1].OutVal = -3;
        Reads(t, 0x0200, 0x00, now, new T_MChnlAll(2), p.Get_0x0200_0x00);
        Reads(t, 0x0200, 0x80, last, new T_MChnlAll(2), p.Get_0x0200_0x80);
        Reads(t, 0x0210, 0x00, new T_AoutVals(2) { AoutVals = new[] { 4f, 20f } }, new T_AoutVals(2), p.Get_0x0210_0x00);
    }

    [Fact]
    public void DeviceInformationAndStateDecodeTheDevicesRecords()
    {
        var (t, p) = Open();
        // The integers are seeded with BitConverter in the machine's byte order; the values
        // asserted below show that the profile decodes them the same way.
        t.Set(0x0300, 0x00, Serial);
        t.Set(0x0300, 0x01, new byte[] { 3 });
        t.Set(0x0300, 0x02, new byte[] { 7 });
        t.Set(0x0400, 0x00, new byte[] { 0xA5 });
        t.Set(0x0600, 0x01, BitConverter.GetBytes((ushort)0x1234));
        t.Set(0xF006, 0x00, BitConverter.GetBytes(0xDEADBEEFu));
        t.Set(0xF006, 0x01, BitConverter.GetBytes(0x01020304u));
        byte hw = 0;
        Assert.True(p.Get_0x0300_0x00(out var id).IsOk);
        Assert.True(p.Get_0x0300_0x01(out var sub).IsOk);
        Assert.True(p.Get_0x0300_0x02(ref hw).IsOk);
        Assert.True(p.Get_0x0400_0x00(0x10, out var reg).IsOk);
        Assert.True(p.Get_0x0600_0x01(out var state).IsOk);
        Assert.True(p.Get_0xF006_0x00(out var flash).IsOk);
        Assert.True(p.Get_0xF006_0x01(out var boot).IsOk);
        Assert.Equal(("SN-4711", 3, 7, 0xA5, 0x1234, 0xDEADBEEFu, 0x01020304u), (id, (int)sub, (int)hw, reg, (int)state, flash, boot));

        var sensors = new T_SlaveStatAll(2);
        sensors.SlaveStatAll[1].Serialnumber = "S-2";
        sensors.SlaveStatAll[1].SlaveStatCtrl = new T_SlaveStatCtrl { SensorType = T_SType.st_HT__XX };
        var read = new T_SlaveStatAll(2);
        Reads(t, 0x0600, 0x00, sensors, read, p.Get_0x0600_0x00);
        Assert.Equal(T_SType.st_HT__XX, read.SlaveStatAll[1].SlaveStatCtrl.SensorType);
        Reads(t, 0x0600, 0x02, Counting(new T_DetailedInfo(2, 2)), new T_DetailedInfo(2, 2), p.Get_0x0600_0x02);
        Reads(t, 0x0800, 0x00, Counting(new T_EEPStatus()), new T_EEPStatus(), p.Get_0x0800_0x00);
    }

    /// <summary>Writes and reads back through the same object of the stand-in; the out form of Get reads it too.</summary>
    static void Stores<T>(Transmitter t, int ix, T written, Func<T, ErrorsSelrero> set, T into, Func<T, ErrorsSelrero> get, Func<T> getOut = null) where T : IBinStructConverter
    {
        // The slot is seeded with zeros of the record's size, so the next assertion shows that the
        // write replaced it with exactly the record's bytes.
        t.Set(0x0700, ix, new byte[written.ByteBuffSize]);
        Assert.True(set(written).IsOk);
        Assert.Equal(written.ToByteBuff(), t.Get(0x0700, ix));
        Assert.True(get(into).IsOk);
        Assert.Equal(written.ToByteBuff(), into.ToByteBuff());
        // getOut runs the overload that hands back a new record through out, so both forms of Get
        // are covered; the T_conf call passes none.
        if (getOut != null) Assert.Equal(written.ToByteBuff(), getOut().ToByteBuff());
    }

    [Fact]
    public void ConfigurationAndCalibrationAreStoredAndReadBack()
    {
        var (t, p) = Open();
        // Twenty floats 0.25, 0.5, ..., 5.0, each exact in binary, are placed in different records
        // and sensors so that the fields stay distinguishable.
        float[] f = Enumerable.Range(1, 20).Select(i => i / 4f).ToArray();
        var ana = new T_Ana_Val_StorageAll(2);
        ana.AnaStorage[1].From = f;
        ana.AnaStorage[0].To = f;
        var man = new T_Man_Val_StorageAll(2);
        man.ManStorage[1].ManVal = f;
        var ctrl = new T_Ctrl_Val_StorageAll(2);
        ctrl.CtrlStorage[0].Hyst = f;
        ctrl.CtrlStorage[1].Setpoint = f;
        var conf = new T_conf(2, 2, 2, 2) { RestoredConf = 1, Code = "C-17", UserName = "Müller" };
        // The quantities from DeviceTypeConstants.Default and a count of 8 give the nested
        // quantity array non-default content.
        conf.DeviceQuantities.Quantities = DeviceTypeConstants.Default.DeviceQuantities;
        conf.DeviceQuantities.QuantityCount = 8;
        conf.TimestampConfig = new T_DATIM(new DateTime(2024, 5, 6, 7, 8, 9));
        Stores(t, 0x00, ana, p.Set_0x0700_0x00, new T_Ana_Val_StorageAll(2), p.Get_0x0700_0x00, () => { p.Get_0x0700_0x00(out T_Ana_Val_StorageAll o); return o; });
        Stores(t, 0x01, man, p.Set_0x0700_0x01, new T_Man_Val_StorageAll(2), p.Get_0x0700_0x01, () => { p.Get_0x0700_0x01(out T_Man_Val_StorageAll o); return o; });
        Stores(t, 0x02, ctrl, p.Set_0x0700_0x02, new T_Ctrl_Val_StorageAll(2), p.Get_0x0700_0x02, () => { p.Get_0x0700_0x02(out T_Ctrl_Val_StorageAll o); return o; });
        Stores(t, 0x03, conf, p.Set_0x0700_0x03, new T_conf(2, 2, 2, 2), p.Get_0x0700_0x03);
    }

    [Theory]
    [InlineData("SN-4711", 0)]
    [InlineData("SN-4712", (int)P.ERR_SerNum)]
    public void SerialCheckAnswersTheDevicesSerial(string expected, int error)
    {
        var (t, p) = Open();
        t.Set(0x0300, 0x00, Serial);
        t.Set(0x0500, 0x00, new byte[20]);
        // Row one asks for the device's own serial and gets error 0; row two asks for another
        // serial and gets ERR_SerNum.
        Assert.Equal(error, p.Set_0x0500_0x00(expected, out var actual).ErrorCodeAsInt);
        // In both rows the out parameter reports the serial the device holds at 0x0300/0x00.
        Assert.Equal("SN-4711", actual);
    }

    [Fact]
    public void AdministrationWritesSendTheirRecords()
    {
        var (t, p) = Open();
        // Each write target starts empty, so the later Get shows only what the write sent.
        foreach (var ix in new[] { 0x01, 0x02, 0x03, 0x06, 0x08 }) t.Set(0x0500, ix, new byte[0]);
        var when = new DateTime(2025, 1, 2, 3, 4, 5);
        Assert.True(p.Set_0x0500_0x01(new T_DATIM(when), "Jörg").IsOk);
        // The record is the T_DATIM bytes followed by the user name, zero-padded to 32 bytes.
        Assert.Equal(new T_DATIM(when).ToByteBuff().Concat(Fixed("Jörg", 32)), t.Get(0x0500, 0x01));

        var states = new T_SlaveStatAll(3);
        states.SlaveStatAll[1].SlaveStatCtrl.Assigned = true;
        states.SlaveStatAll[1].SlaveStatCtrl.SensorType = T_SType.st_T___XX;
        states.SlaveStatAll[1].Serialnumber = "S-2";
        states.SlaveStatAll[1].UniqueGuid = "G-2";
        states.SlaveStatAll[2].Serialnumber = "not assigned";
        Assert.True(p.Set_0x0500_0x02(states).IsOk);
        var conf = new T_SensConfAll(3);
        Assert.Equal(ConvResult.ok, conf.FromByteBuff(t.Get(0x0500, 0x02)));
        var c = conf.SensConfAll;
        // Only the assigned sensor 1 gets an entry: address 2 with its serial, guid and type. The
        // unassigned sensors 0 and 2 get address 0 and an empty serial, even though sensor 2
        // carries the text "not assigned".
        Assert.Equal((0, "", 2, "S-2", "G-2", T_SType.st_T___XX, 0, ""),
            (c[0].Address, c[0].Serialnum, c[1].Address, c[1].Serialnum, c[1].AddressingGuid, c[1].SensType, c[2].Address, c[2].Serialnum));

        Assert.True(p.Set_0x0500_0x03(true).IsOk);
        // true goes out as the single byte 1.
        Assert.Equal(new byte[] { 1 }, t.Get(0x0500, 0x03));

        var psws = new T_PswChng { NewPsw = "new1", OldPsw = "old1" };
        Assert.True(p.Set_0x0500_0x06(psws).IsOk);
        // Two zero-padded 13-byte fields, the new password first and then the old one.
        Assert.Equal(Fixed("new1", 13).Concat(Fixed("old1", 13)), t.Get(0x0500, 0x06));

        Assert.True(p.Set_0x0500_0x08(T_ManValMode.MV_YESTimeOut).IsOk);
        Assert.True(p.Get_0x0500_0x08(out var mode).IsOk);
        Assert.Equal(T_ManValMode.MV_YESTimeOut, mode);
    }

    [Fact]
    public void PasswordUnlocksAndLockSendsZero()
    {
        var (t, p) = Open();
        t.Set(0x0500, 0x07, new byte[0]);
        Assert.True(p.Set_0x0500_0x07("1234").IsOk);
        // The password goes out as its bare four bytes, with no padding.
        Assert.Equal(W.GetBytes("1234"), t.Get(0x0500, 0x07));
        Assert.True(p.Set_0x0500_0x07().IsOk);
        // The overload without a password sends two zero bytes.
        Assert.Equal(new byte[2], t.Get(0x0500, 0x07));
    }
}
