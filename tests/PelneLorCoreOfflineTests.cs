/*
 * Drives PelneLor.Core's ViewModel with no adapter attached. It covers device type selection with
 * its embedded template, saving and loading template files, and settings view models that write
 * through to LocalData with unit conversion. It also covers sensor assignment, the info and home
 * views with their texts, and the value converters. xUnit builds a new class instance for each
 * test, so every test gets its own ViewModel from Start. Shown collects the popup text of one
 * action, and Config joins a device's four configuration records into one byte array for
 * comparison.
 */
using System;
using System.IO;
using System.Linq;
using CommonResources.Resx;
using PelneLor.Core;
using PelneLor.Core.Data;
using PelneLor.Core.Model;
using PelneLor.Core.ViewModel;
using Example;
using Xunit;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using static UtilsStandard.MeasSys;
using VM = PelneLor.Core.ViewModel.ViewModel;

// The offline jobs through the ViewModel of the example's host with no adapter: templates, device settings,
// info views, converters.
[Collection("ViewModel")]
public class PelneLorCoreOfflineTests : ViewModelTests
{
    readonly VM vm;

    public PelneLorCoreOfflineTests() => vm = Start();

    /// <summary>What the popups show while the action runs.</summary>
    string Shown(Action action)
    {
        // Earlier popups are cleared, so only those raised by action are returned.
        host.Popups.Shown.Clear();
        action();
        return string.Join("\n", host.Popups.Shown);
    }

    static byte[] Config(DeviceData d) =>
        new BinStructHelperStandard.IBinStructConverter[] { d.Conf, d.AnaValStorage, d.ManValStorage, d.CtrlValStorage }.SelectMany(x => x?.ToByteBuff() ?? new byte[0]).ToArray();

    [Fact]
    public void TemplateSavedToFileLoadsBackAndANonTemplateChangesNothing()
    {
        vm.SelectedDeviceType = DeviceType.QuantaDatRL;
        // The 30 at channel 1 marks the template, so the reloaded copy can be recognised.
        vm.DeviceSettingsVM.ManualValuesVM.ManValsChannels[1].ManVal = 30;
        // The same path answers both the save dialog and the load dialog.
        string file = host.Popups.FileName = Path.GetTempFileName();
        vm.Commands.SaveTemplate.Execute(null);
        byte[] saved = Config(vm.Device.LocalData);
        // With Device cleared, the load itself must build the QuantaDatRL from the file.
        vm.Device = null;
        vm.Commands.LoadTemplate.Execute(null); // the file picked in the dialog
        Assert.IsType<QuantaDatRL>(vm.Device);
        Assert.Equal(saved, Config(vm.Device.LocalData));
        Assert.Equal(30, vm.DeviceSettingsVM.ManualValuesVM.ManValsChannels[1].ManVal);

        File.WriteAllText(file, "<NoTemplate/>");
        DeviceData before = vm.Device.LocalData;
        Assert.Contains("InvalidOperationException", Shown(() => vm.Commands.LoadTemplate.Execute(file)));
        File.Delete(file);
        // The failed load keeps the same LocalData object and the same bytes.
        Assert.Same(before, vm.Device.LocalData);
        Assert.Equal(saved, Config(vm.Device.LocalData));
    }

    [Theory]
    [InlineData(DeviceType.nLinkAnalog, typeof(NLinkAnalog), false)]
    [InlineData(DeviceType.QuantaDat, typeof(QuantaDat), false)]
    [InlineData(DeviceType.QuantaDatRL, typeof(QuantaDatRL), true)]
    public void SelectedDeviceTypeLoadsItsEmbeddedTemplate(DeviceType type, Type made, bool hasControlChannels)
    {
        Assert.Empty(Shown(() => vm.SelectedDeviceType = type));
        Assert.Equal(made, vm.Device.GetType());
        var fresh = (DeviceBase)Activator.CreateInstance(made);
        fresh.InitLocalData();
        // The embedded template equals what InitLocalData builds for a fresh device of that type.
        Assert.Equal(Config(fresh.LocalData), Config(vm.Device.LocalData));
        Assert.NotNull(vm.DeviceSettingsVM.MeasurementVM);
        Assert.Equal(hasControlChannels, vm.DeviceSettingsVM.ControlRangeVM != null);
        Assert.Equal(hasControlChannels, vm.DeviceSettingsVM.RelayOutputsVM != null);
        Assert.True(vm.Commands.SaveTemplate.CanExecute(null));
    }

    [Fact]
    public void SettingsEditsReachLocalDataAndAUnitChangeConvertsWithinItsLimits()
    {
        vm.SelectedDeviceType = DeviceType.QuantaDatRL;
        DeviceSettingsViewModel s = vm.DeviceSettingsVM;
        DeviceData local = vm.Device.LocalData;
        // The value arrays of the storages are indexed by quantity, so the temperature's index is
        // looked up rather than assumed.
        int temp = Array.IndexOf(local.Conf.DeviceQuantities.Quantities, T_Quantity.q_Temperature); // measurand 2 is a temperature
        s.MeasurementVM.AbsPressC = 950;
        s.AnalogOutputsVM.AnalogChannels[1].To = 60;
        s.AnalogOutputsVM.AnalogChannels[1].OnFail = 3;
        s.ManualValuesVM.ManValsChannels[1].ManVal = 20;
        s.ControlRangeVM.CtrlRngChannels[1].Hyst = 2;
        s.RelayOutputsVM.RelayChannels[0].SelectedChannelLink = T_ChannelLink.CL_CTRL1;
        s.RelayOutputsVM.RelayChannels[0].DelayOn = TimeSpan.FromSeconds(90);
        Assert.Equal(950, local.Conf.Measurement.AbsPressC);
        Assert.Equal(60, local.AnaValStorage.AnaStorage[1].To[temp]);
        // An OnFail of 3 in the view model is stored as 1.5 in the analog output configuration.
        Assert.Equal(1.5f, local.Conf.Analout.Ch[1].Onfail);
        Assert.Equal(20, local.ManValStorage.ManStorage[1].ManVal[temp]);
        Assert.Equal(2, local.CtrlValStorage.CtrlStorage[1].Hyst[temp]);
        Assert.Equal(T_ChannelLink.CL_CTRL1, local.Conf.Relays.Ch[0].ChLink);
        Assert.Equal(90, local.Conf.Relays.Ch[0].DelayOn);

        s.MeasurementVM.MeasurementChannels[1].SelectedUnit = T_Unit.u_degreeF;
        Assert.Equal(T_Unit.u_degreeF, local.Conf.Measurement.Measurands[1].Unit);
        // Switching to degF converts the manual value: 20 × 1.8 + 32 = 68.
        Assert.Equal(68, s.ManualValuesVM.ManValsChannels[1].ManVal);
        // A hysteresis of 2 becomes 2 × 1.8 = 3.6.
        Assert.Equal(3.6, s.ControlRangeVM.CtrlRngChannels[1].Hyst, 6); // a span converts without the offset
        s.ManualValuesVM.ManValsChannels[1].ManVal = 5000;
        // 5000 is cut down to 999.9.
        Assert.Equal(999.9, s.ManualValuesVM.ManValsChannels[1].ManVal, 6); // the edit limit of degF
    }

    [Fact]
    public void ADeviceWithoutAnalogOutputsHasOneControlRangeChannelPerControlChannel()
    {
        var device = new DeviceBase { LocalData = new DeviceData(2, 0, 2, 2, 2, 2) };
        Assert.Equal(2, new ControlRangeViewModel(device).CtrlRngChannels.Count);
    }

    [Fact]
    public void SensorAssignmentMovesAKnownSensorToTheChosenPoint()
    {
        vm.SelectedDeviceType = DeviceType.QuantaDat;
        T_SlaveStat sensor = vm.Device.ReadData.SlaveStatesAll.SlaveStatAll[2];
        sensor.SlaveStatCtrl.SensorType = T_SType.st_HT__XX;
        sensor.Serialnumber = "S3";
        // InitLocalData and the rebuilt view models pick up the changed read data.
        vm.Device.InitLocalData(vm.Device.LocalData);
        vm.DeviceSettingsVM = new DeviceSettingsViewModel(vm);
        vm.TargetVM.DeviceInfoVM.SensorInfos = new SensorInfos(vm.Device);
        SensorAssignmentItemViewModel pointA = vm.DeviceSettingsVM.MeasurementVM.MeasurementPoints[0];
        Assert.Equal(2, pointA.AvailableSensors.Count);
        // Choosing S3 swaps objects: S3's entry moves to slot 0 and is marked assigned, and the
        // first entry offered ends up at slot 2.
        pointA.SelectedSensor = pointA.AvailableSensors[1];
        T_SlaveStat[] local = vm.Device.LocalData.SlaveStatesAll.SlaveStatAll;
        Assert.Equal("S3", local[0].Serialnumber);
        Assert.True(local[0].SlaveStatCtrl.Assigned);
        Assert.Same(pointA.AvailableSensors[0], local[2]);
        Assert.Same(local[0], pointA.SelectedSensor);
    }

    /// <summary>A QuantaDat whose sensor A (serial 4711, online) is assigned, with the views a read sets up.</summary>
    DeviceData ReadDevice()
    {
        vm.SelectedDeviceType = DeviceType.QuantaDat;
        DeviceData read = vm.Device.ReadData;
        T_SlaveStat a = read.SlaveStatesAll.SlaveStatAll[0];
        a.SlaveStatCtrl.SensorType = T_SType.st_T___XX;
        a.SlaveStatCtrl.Assigned = true;
        a.SlaveStatCtrl.Online = T_BC_MEMBER_ST.DevOnline;
        a.Serialnumber = "4711";
        a.SwVers = "1.2";
        a.CapabilityS = 7;
        vm.TargetVM.HomeVM.ActualMeasVals = new ActualMeasVals(vm.Device);
        // Each info object gets its Show command as CloseCommand, which later hides its panel.
        vm.Device.Errors.CloseCommand = vm.Commands.ShowErrorInfos;
        vm.Device.Overrides.CloseCommand = vm.Commands.ShowOverrideInfos;
        vm.Device.ValSensors.CloseCommand = vm.Commands.ShowValSensorInfos;
        vm.TargetVM.DeviceInfoVM.SensorInfos = new SensorInfos(vm.Device);
        return read;
    }

    [Fact]
    public void InfoAndHomeViewsAndTheTextsOfErrorsOverridesAndValidationSensors()
    {
        DeviceData read = ReadDevice();
        T_DetailedInfo info = read.DetailedInfo;
        info.Errors.SensorError[0].Flags = 0x01; // sensor A lost
        info.Overrides.OverrideOn.Flags = 0x02;  // manual value of measurand 2
        info.Val.ValSens.Flags = 0x01;           // validation sensor on A
        read.ManValMode = T_ManValMode.MV_YES;
        // Output 1 reads 0.012, which the home view shows as 12.0 after rounding to three places.
        read.AOutVals.AoutVals = new float[] { 0, 0.012f, 0, 0 };

        ActualMeasValChannelViewModel home = vm.TargetVM.HomeVM.ActualMeasVals[1];
        Assert.Equal(("4711", 1, TextRes.Unit_u_degreeC, 12.0), (home.Serialnumber, home.SensError, home.Unit, Math.Round(home.AOutVal, 3)));
        Assert.Equal(0, vm.TargetVM.HomeVM.ActualMeasVals[2].SensError); // no source
        SensorInfoViewModel sensor = vm.TargetVM.DeviceInfoVM.SensorInfos[0];
        // SwVers joins "1.2" with CapabilityS 7 as "C007"; a sensor without data gives "".
        Assert.Equal(("4711", "1.2 C007", true, T_Unit.u_degreeC), (sensor.Serialnumber, sensor.SwVers, sensor.HasSensorAssigned, sensor.MeasVal0Unit));
        Assert.Equal("", vm.TargetVM.DeviceInfoVM.SensorInfos[1].SwVers);

        Assert.Equal(1, vm.Device.Errors.SubInfoCount);
        Assert.Contains("A:4711\r\n SENSOR NOT FOUND", vm.Device.Errors.Text);
        Assert.Contains(" are active:", vm.Device.Overrides.Text);
        Assert.Contains("Man.Val(Yes)\r\n •2:", vm.Device.Overrides.Text);
        Assert.Contains("Sim. values from\r\n •A:4711", vm.Device.ValSensors.Text);
        // Each pending flag is false, because one error, one override and one validation sensor
        // are set.
        Assert.Equal((false, false, false), (vm.DeviceNoErrorPending, vm.DeviceNoOverridesPending, vm.DeviceNoValConnected));

        TargetViewModel t = vm.TargetVM;
        vm.Commands.ShowErrorInfos.Execute(null);
        // Showing the errors also opens the info view, and each later Show switches to its own
        // panel.
        Assert.Equal((true, false, false, true), (t.ErrorsViewVisible, t.OverridesViewVisible, t.ValSensorsViewVisible, t.InfoViewVisible));
        vm.Commands.ShowOverrideInfos.Execute(null);
        Assert.Equal((false, true, false), (t.ErrorsViewVisible, t.OverridesViewVisible, t.ValSensorsViewVisible));
        vm.Commands.ShowValSensorInfos.Execute(null);
        Assert.Equal((false, false, true), (t.ErrorsViewVisible, t.OverridesViewVisible, t.ValSensorsViewVisible));
        // Clearing the flag makes DeviceNoValConnected true and hides the info view.
        info.Val.ValSens.Flags = 0;
        Assert.Equal(true, vm.DeviceNoValConnected); // and closes its panel
        Assert.False(t.InfoViewVisible);
    }

    [Fact]
    public void ConvertersConvertAndConvertBack()
    {
        DeviceData read = ReadDevice();
        read.MChnlAll.MeasChannelAll[1].OutVal = 21.46f;
        read.MChnlAll.MeasChannelAll[1].Valid = true;
        var outVal = new ChannelToOutVal();
        // 21.46 shows with one decimal as "21.5"; channels 0 and 4 show dashes.
        Assert.Equal(("21.5", "------", "------"), (outVal.Convert(1, null, null, null), outVal.Convert(0, null, null, null), outVal.Convert(4, null, null, null)));
        Assert.Equal(2, new IntEnumConverter().Convert(T_aOutSignal.AOS_0_10V, null, null, null));
        Assert.Equal(T_aOutSignal.AOS_0_10V, new IntEnumConverter().ConvertBack(2, typeof(T_aOutSignal), null, null));
        // ConvertBack expects an int, so the string "2" gives -1.
        Assert.Equal(-1, new IntEnumConverter().ConvertBack("2", typeof(T_aOutSignal), null, null));
        Assert.Equal((false, true), (new InverseBoolConverter().Convert(true, null, null, null), new InverseBoolConverter().ConvertBack(false, null, null, null)));
        Assert.Equal("4..20mA", new EnumDescriptionConverter().Convert(T_aOutSignal.AOS_4_20mA, null, null, null));
        Assert.Equal((true, false), (new EnumToBoolConverter().Convert(T_LockState.locked, null, null, null), new EnumToBoolConverter().Convert(T_LockState.nolock, null, null, null)));
        Assert.Equal(TextRes.TbSetPassword, new LockStateToPasswordCaptionConverter().Convert(T_LockState.nolock, null, null, null));
        T_SlaveStat[] sensors = read.SlaveStatesAll.SlaveStatAll;
        sensors[1].SlaveStatCtrl.SensorType = T_SType.st_Unknown;
        var serial = new SensorSerialConverter();
        // A serial shows as itself, an unknown sensor type as "unknown", and a sensor without a
        // type or an empty string as "none"; a string such as "S3" passes through unchanged.
        Assert.Equal(("4711", "unknown", "none", "none"), (serial.Convert(sensors[0], null, null, null), serial.Convert(sensors[1], null, null, null), serial.Convert(sensors[2], null, null, null), serial.Convert("", null, null, null)));
        Assert.Equal("S3", serial.Convert("S3", null, null, null));
    }
}
