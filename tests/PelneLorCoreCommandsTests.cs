// The device commands of PelneLor.Core, each run as the view runs it (AppData.VM.Commands.X.Execute)
// on the example's online nLink-Analog stand-in, the popup answers queued in the example's popup service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BinStructHelperStandard;
using CommonResources.Resx;
using Example;
using PelneLor.Core;
using PelneLor.Core.ViewModel;
using SolleFen;
using Xunit;
using static GenericTransmitterProfile.GenericTransmitterTypes;

/// <summary>
/// Being in the same "ViewModel" collection as the offline tests makes xUnit run the two classes
/// one after the other rather than in parallel.
/// </summary>
[Collection("ViewModel")]
public class PelneLorCoreCommandsTests : ViewModelTests
{
    /// <summary>
    /// Flag sets for the device state word seeded at 0x0600/1: Started alone, PswSet adds
    /// devicePasswordSet, and Locked adds deviceLocked on top of that.
    /// </summary>
    const T_DeviceStateEnum Started = T_DeviceStateEnum.sensorPowered | T_DeviceStateEnum.SensorStartupFinished,
        PswSet = Started | T_DeviceStateEnum.devicePasswordSet, Locked = PswSet | T_DeviceStateEnum.deviceLocked;
    Failing t;
    ViewModel vm;
    /// <summary>
    /// Holds the names of the target's state types in the order they were entered; every access
    /// locks the list, because both the handler and the waits use it.
    /// </summary>
    List<string> states = new List<string>();

    ConsolePopupService Popups => host.Popups;
    Commands Commands => vm.Commands;

    void StartOnline(T_DeviceStateEnum flags = Started, string password = null)
    {
        t = new Failing { Password = password };
        // The flags are seeded before Start, so the very first read of the device state already
        // sees them.
        t.Set(0x0600, 1, BitConverter.GetBytes((ushort)flags));
        vm = Start(("USB-1", t));
        Assert.True(host.WaitOnline(Timeout));
        // The handler is attached only after the device is online, so states records the changes a
        // command causes and not those of connecting.
        vm.Target.StateChanged += (s, e) => { lock (states) states.Add(e.NewState.GetType().Name); };
    }

    /// <summary>
    /// Fails the test if done is still false after Timeout.
    /// </summary>
    void Until(Func<bool> done) => Assert.True(SpinWait.SpinUntil(done, Timeout));
    /// <summary>Online again after a rescan: polled, initialized (no-init flag cleared by the read).</summary>
    bool Settled => host.WaitOnline(0) && !t.NoInit;
    int CountShown(string text) { lock (Popups.Shown) return Popups.Shown.Count(s => s.Contains(text)); }
    static float[] Floats(float v) => Enumerable.Repeat(v, 20).ToArray();
    /// <summary>Runs the command as the view does: only when it can execute.</summary>
    static void Run(CommandBase command, object parameter = null)
    {
        // A disabled command fails the test here instead of being run anyway.
        Assert.True(command.CanExecute(parameter));
        command.Execute(parameter);
    }
    static T_PswChng Psw(byte[] b) { var p = new T_PswChng(); p.FromByteBuff(b); return p; }
    /// <summary>
    /// Looks the command property up by name, so InlineData can name a command with nameof.
    /// </summary>
    CommandBase Command(string name) => (CommandBase)typeof(Commands).GetProperty(name).GetValue(Commands);

    /// <summary>
    /// The stand-in on an adapter that fails: reading the answer to a request for <see cref="Throw"/> throws, and a
    /// request that holds <see cref="Spoil"/> arrives with a wrong CRC (the device answers transmissionError).
    /// </summary>
    class Failing : NLinkAnalogStandIn
    {
        /// <summary>
        /// (-1, -1) matches no request, so by default no read throws.
        /// </summary>
        public (int, int) Throw = (-1, -1);
        public string Spoil;
        bool throwing;

        public override void Write(byte[] b, int o, int c)
        {
            var f = b.Skip(o).Take(c).ToArray();
            // The opcode is read little-endian from bytes 1 and 2 and the index from byte 3: for
            // opcode 0x0500, index 7 that is f[1] = 0x00, f[2] = 0x05, f[3] = 7. throwing is
            // recomputed on every write, so only the answer to the matching request fails.
            throwing = c > 3 && (f[1] | f[2] << 8, (int)f[3]) == Throw;
            // The low bit is flipped in the copy, so the caller's buffer stays unchanged.
            if (Spoil != null && Encoding.ASCII.GetString(f).Contains(Spoil)) f[c - 1] ^= 1;
            base.Write(f, 0, c);
        }

        public override int Read(byte[] b, int o, int c) => throwing ? throw new IOException("The adapter is gone.") : base.Read(b, o, c);
    }

    [Theory]
    [InlineData(false, Buttons.BtnYes, false, false)] // AutoRead, Yes: the device's data are taken over
    [InlineData(false, Buttons.BtnNo, true, false)]   // AutoRead, No: the local data are kept (and a note shown)
    [InlineData(true, Buttons.BtnYes, true, true)]    // AutoWrite, Yes: the local data are written to the device
    [InlineData(true, Buttons.BtnNo, true, false)]    // AutoWrite, No: the local data are kept, nothing written
    public void ReadOfAnotherDeviceAsksAndTheAnswerLeads(bool autoWrite, Buttons answer, bool localKept, bool written)
    {
        StartOnline();
        vm.AutoWrite = autoWrite;
        // Popups left over from the first connection are cleared, so the counts below cover only
        // the device change.
        lock (Popups.Shown) Popups.Shown.Clear();
        // The value 7 marks the local configuration: it survives only if the local data are kept,
        // and it reaches 0x0700/3 only if they are written.
        vm.Device.LocalData.Conf.RestoredConf = 7;
        Popups.Answer(answer);
        // A new serial number makes the next poll see another device.
        t.SetSerialNumber("NA-20118");
        Until(() => vm.Device.ReadData.SerialNumber == "NA-20118" && Settled);
        Assert.Equal(1, CountShown(autoWrite ? TextRes.TbWriteWarning : TextRes.TbReadWarning));
        Assert.Equal(autoWrite || answer == Buttons.BtnYes ? 0 : 1, CountShown(TextRes.TbReadNote));
        // Worked case AutoWrite, Yes: the tuple is (true, true), because RestoredConf is still 7
        // locally and byte 0 of the configuration slot holds 7.
        Assert.Equal((localKept, written), (vm.Device.LocalData.Conf.RestoredConf == 7, t.Get(0x0700, 3)[0] == 7));
    }

    [Fact]
    public void WriteSendsTheLocalDataAndTheRereadClearsNoInit()
    {
        StartOnline();
        var local = vm.Device.LocalData;
        local.Conf.RestoredConf = 7;
        local.AnaValStorage.AnaStorage[1].To = Floats(2.5f);
        local.ManValStorage.ManStorage[0].ManVal = Floats(3.5f);
        // The expected bytes are taken before the write, in the order Conf, AnaValStorage,
        // ManValStorage.
        var expected = new BinStructBase[] { local.Conf, local.AnaValStorage, local.ManValStorage }.Select(r => r.ToByteBuff()).ToArray();
        Run(Commands.WriteDeviceData);
        // The write ends in a ScanForDevice state and a reread, and Settled waits for both.
        Until(() => { lock (states) return states.Contains(nameof(ScanForDevice)) && Settled; });
        // The three records land at indexes 3, 0 and 1 of opcode 0x0700.
        Assert.Equal(expected, new[] { t.Get(0x0700, 3), t.Get(0x0700, 0), t.Get(0x0700, 1) });
        Assert.Equal(new T_SensConfAll(local.SlaveStatesAll.SlaveStatAll.Length).ByteBuffSize, t.Get(0x0500, 2).Length);
        var timeAndUser = t.Get(0x0500, 1);
        // The last 32 bytes of the time-and-user record hold host.Hal.Id, padded with zeros.
        Assert.Equal(host.Hal.Id, Encoding.ASCII.GetString(timeAndUser, timeAndUser.Length - 32, 32).TrimEnd('\0'));
        // The reread brings the written 7 into ReadData.
        Assert.Equal((byte)7, vm.Device.ReadData.Conf.RestoredConf);
    }

    [Theory]
    [InlineData(PswSet, new string[0], "\0\0", 0)]             // unlocked: locks, no password asked
    [InlineData(Locked, new[] { "wrong", "abc12" }, "abc12", 2)] // locked: a wrong password asks again, the right one is sent
    [InlineData(Locked, new[] { "wrong" }, "", 2)]              // locked: cancelling the second dialog stops
    public void LockUnlock(T_DeviceStateEnum flags, string[] passwords, string sent, int dialogs)
    {
        StartOnline(flags, "abc12");
        Popups.Answer(passwords);
        Run(Commands.LockUnlock);
        // Waits until the dialog count, the bytes at 0x0500/7 and the online state all match the
        // row.
        Until(() => CountShown(TextRes.TbPasswordProt) == dialogs && Encoding.ASCII.GetString(t.Get(0x0500, 7)) == sent
            && host.WaitOnline(0));
        // The pause lets any extra dialog appear before the counts are checked again.
        Thread.Sleep(500);
        Assert.Equal(dialogs, CountShown(TextRes.TbPasswordProt));
        // In both locked rows the refused "wrong" brings exactly one wrong-password note; the
        // unlocked row sends two zero bytes without any dialog.
        Assert.Equal(dialogs == 2 ? 1 : 0, CountShown(TextRes.TbWrongPassword));
    }

    [Theory]
    [InlineData(Started, "", "abc12", "abc12", "abc12", "The password has been set.")]
    [InlineData(PswSet, "abc12", "", null, "", "The password has been cleared.")]
    [InlineData(Started, "", "ab-12", "ab-12", null, "Please use only the characters")]
    [InlineData(Started, "", "abc12", "abc13", null, "The passwords do not match.")]
    public void SetChangeClearPassword(T_DeviceStateEnum flags, string oldPsw, string newPsw, string retyped, string sent, string shown)
    {
        StartOnline(flags);
        // The first answer fills the change dialog, and the second is the retyped new password.
        Popups.Answer(new T_PswChng { OldPsw = oldPsw, NewPsw = newPsw }, retyped);
        Run(Commands.ChangePassword);
        Until(() => CountShown(shown) == 1 && !Commands.ChangePassword.ChangingPassword);
        var change = t.Get(0x0500, 6);
        // A change is compared as "old>new", and "" means nothing reached 0x0500/6. Clearing sends
        // "abc12>" with an empty new password, while a rejected character or a mismatched retype
        // writes nothing.
        Assert.Equal(sent == null ? "" : $"{oldPsw}>{sent}", change.Length == 0 ? "" : $"{Psw(change).OldPsw}>{Psw(change).NewPsw}");
    }

    [Theory]
    [InlineData(Buttons.BtnOk)]
    [InlineData(Buttons.BtnCancel)]
    public void SearchSensorsIsSentAndTheDataReadAgainOnlyWhenConfirmed(Buttons answer)
    {
        StartOnline();
        // OK leads to a reread that replaces vm.Device, so the kept reference shows whether that
        // happened.
        var device = vm.Device;
        Popups.Answer(answer);
        Run(Commands.SearchSensors);
        if (answer == Buttons.BtnOk)
            Until(() => vm.Device != device && host.WaitOnline(0));
        Assert.Equal(1, CountShown(TextRes.TbSearchExecute));
        // OK sends a BOOLEAN true to 0x0500/3, while Cancel leaves the slot empty.
        Assert.Equal(answer == Buttons.BtnOk ? new BOOLEAN { Value = true }.ToByteBuff() : new byte[0], t.Get(0x0500, 3));
        Assert.Equal(answer == Buttons.BtnCancel, vm.Device == device);
    }

    [Theory]
    [InlineData(T_ManValMode.MV_YES, new[] { Buttons.BtnOk, Buttons.BtnOk }, 2, true)]
    [InlineData(T_ManValMode.MV_YESTimeOut, new[] { Buttons.BtnOk }, 1, true)]
    [InlineData(T_ManValMode.MV_YES, new[] { Buttons.BtnOk, Buttons.BtnCancel }, 2, false)]
    [InlineData(T_ManValMode.MV_YES, new[] { Buttons.BtnCancel }, 1, false)]
    public void ManualValueModeAsksThenWritesAndPollsItBack(T_ManValMode mode, Buttons[] answers, int questions, bool set)
    {
        StartOnline();
        vm.Device.LocalData.ManValMode = mode;
        Popups.Answer(answers.Cast<object>().ToArray());
        Run(Commands.SetManVal);
        if (set)
            Until(() => vm.Device.ReadData.ManValMode == mode);
        // MV_YES asks twice and MV_YESTimeOut once; a Cancel ends the questions, so the last row
        // asks only once.
        Assert.Equal(questions, CountShown("Warning: "));
        Assert.Equal(set ? mode : T_ManValMode.MV_NO, (T_ManValMode)t.Get(0x0500, 8)[0]);
        Assert.Equal(set ? mode : T_ManValMode.MV_NO, vm.Device.ReadData.ManValMode);
    }

    [Fact]
    public void TestErrorShowsItsErrorAndUpdateItsNote()
    {
        StartOnline();
        Run(Commands.TestError);
        Until(() => CountShown("Error: NoProtocol") == 1 && host.WaitOnline(0));
        Run(Commands.Update);
        Assert.Equal(1, CountShown("This function is not implemented yet."));
    }

    [Theory]
    [InlineData(nameof(Commands.LockUnlock), 0x0500, 7, 1)]
    [InlineData(nameof(Commands.ChangePassword), 0x0500, 6, 1)]
    [InlineData(nameof(Commands.WriteDeviceData), 0x0500, 0, 1)]
    [InlineData(nameof(Commands.SearchSensors), 0x0500, 3, 1)]
    [InlineData(nameof(Commands.SetManVal), 0x0500, 0, 1)]
    [InlineData(nameof(Commands.ReadDeviceData), 0x0700, 3, 0)] // a failed read shows nothing and keeps the model
    public void CommunicationFailureEndsTheCommand(string name, int opcode, int index, int shown)
    {
        // With a password set, abc12 and abc13 answer the dialogs, so each command gets as far as
        // its device requests.
        StartOnline(PswSet, "abc12");
        var device = vm.Device;
        // Only the answer to this request throws an IOException. For SetManVal and WriteDeviceData
        // it is 0x0500/0, the slot the profile's Set_0x0500_0x00 serial check writes.
        t.Throw = (opcode, index);
        if (name == nameof(Commands.SearchSensors)) Popups.Answer(Buttons.BtnOk);
        else Popups.Answer(new T_PswChng { OldPsw = "abc12", NewPsw = "abc13" }, "abc13");
        var command = Command(name);
        Assert.True(command.CanExecute(null));
        // Posting to the view's context runs Execute on the view's thread rather than on the test
        // thread.
        host.Hal.ViewContext.Post(_ => command.Execute(null), null); // as the view runs it, on its thread
        // Busy must have been entered and left, the device must be online again, and the error
        // must have been shown the row's number of times.
        Until(() => { lock (states) return states.Contains("Busy") && host.WaitOnline(0) && !vm.IsBusy && CountShown("The adapter is gone.") == shown; });
        // Every command's in-progress flag is back to false after the failure.
        Assert.Equal((false, false, false, false), (Commands.ReadDeviceData.ReadingDeviceData, Commands.WriteDeviceData.WritingDeviceData,
            Commands.ChangePassword.ChangingPassword, Commands.SearchSensors.SearchingSensors));
        Assert.Same(device, vm.Device);
    }

    [Theory]
    [InlineData(nameof(Commands.SetManVal))]
    [InlineData(nameof(Commands.WriteDeviceData))]
    public void RetriedPasswordRefusedForAnotherReasonEndsTheRetries(string name)
    {
        StartOnline(Locked, "abc12");
        // Every request holding "abc12" reaches the device with a broken checksum, so the retried
        // password is refused for a reason other than the password.
        t.Spoil = "abc12";
        Popups.Answer("abc12");
        // The command starts with the wrong password: SetManVal takes it as a string,
        // WriteDeviceData inside a list.
        Run(Command(name), name == nameof(Commands.SetManVal) ? "wrong" : new List<object> { "wrong" });
        Until(() => CountShown("Error: ") > 0);
        Thread.Sleep(500);
        // Turning the checksum spoiling off lets the device come back online before the counts are
        // checked.
        t.Spoil = null;
        Until(() => host.WaitOnline(0));
        // One error and one password dialog show that the retry after the dialog is not repeated.
        Assert.Equal((1, 1), (CountShown("Error: "), CountShown(TextRes.TbPasswordProt)));
    }

    [Fact]
    public void FirstReadThatFindsNoDeviceModelEndsAndTheScanGoesOn()
    {
        t = new Failing();
        // An empty answer at 0x0300/1 leaves the first read without a device model.
        t.Set(0x0300, 1, new byte[0]); // no member serial number
        vm = Start(("USB-1", t));
        vm.Target.StateChanged += (s, e) => { lock (states) states.Add(e.NewState.GetType().Name); };
        Until(() => { lock (states) return states.Contains("Busy") && !Commands.ReadDeviceData.ReadingDeviceData; });
        // A valid byte lets the next scan read the device, which must then come online.
        t.Set(0x0300, 1, new byte[] { 0 });
        Assert.True(host.WaitOnline(Timeout));
    }
}
