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

// Issue 6's offline jobs through the ViewModel of the example's host with no adapter: templates, device settings,
// info views, converters.
[Collection("ViewModel")]
public class PelneLorCoreOfflineTests
{
    readonly ExampleHost host = new ExampleHost();
    readonly VM vm;

    public PelneLorCoreOfflineTests() => vm = host.Start();

    /// <summary>What the popups show while the action runs (the host's popups write to the console).</summary>
    static string Shown(Action action)
    {
        TextWriter console = Console.Out;
        var shown = new StringWriter();
        Console.SetOut(shown);
        try { action(); }
        finally { Console.SetOut(console); }
        return shown.ToString();
    }

    static byte[] Config(DeviceData d) =>
        new BinStructHelperStandard.IBinStructConverter[] { d.Conf, d.AnaValStorage, d.ManValStorage, d.CtrlValStorage }.SelectMany(x => x?.ToByteBuff() ?? new byte[0]).ToArray();

    [Fact]
    public void TemplateSavedToFileLoadsBackAndANonTemplateChangesNothing()
    {
        vm.SelectedDeviceType = DeviceType.QuantaDatRL;
        vm.DeviceSettingsVM.ManualValuesVM.ManValsChannels[1].ManVal = 30;
        string file = host.Popups.FileName = Path.GetTempFileName();
        vm.Commands.SaveTemplate.Execute(null);
        byte[] saved = Config(vm.Device.LocalData);
        vm.Device = null;
        vm.Commands.LoadTemplate.Execute(null); // the file picked in the dialog
        Assert.IsType<QuantaDatRL>(vm.Device);
        Assert.Equal(saved, Config(vm.Device.LocalData));
        Assert.Equal(30, vm.DeviceSettingsVM.ManualValuesVM.ManValsChannels[1].ManVal);

        File.WriteAllText(file, "<NoTemplate/>");
        DeviceData before = vm.Device.LocalData;
        Assert.Contains("InvalidOperationException", Shown(() => vm.Commands.LoadTemplate.Execute(file)));
        File.Delete(file);
        Assert.Same(before, vm.Device.LocalData);
        Assert.Equal(saved, Config(vm.Device.LocalData));
    }

    [Theory]
    [InlineData(DeviceType.nLinkAnalog, typeof(NLinkAnalog))]
    [InlineData(DeviceType.QuantaDat, typeof(QuantaDat))]
    [InlineData(DeviceType.QuantaDatRL, typeof(QuantaDatRL))]
    public void SelectedDeviceTypeLoadsItsEmbeddedTemplate(DeviceType type, Type made)
    {
        Assert.Empty(Shown(() => vm.SelectedDeviceType = type));
        Assert.Equal(made, vm.Device.GetType());
        var fresh = (DeviceBase)Activator.CreateInstance(made);
        fresh.InitLocalData();
        Assert.Equal(Config(fresh.LocalData), Config(vm.Device.LocalData));
        Assert.NotNull(vm.DeviceSettingsVM.MeasurementVM);
        Assert.True(vm.Commands.SaveTemplate.CanExecute(null));
    }
    [Fact]
    public void SettingsEditsReachLocalDataAndAUnitChangeConvertsWithinItsLimits()
    {
        vm.SelectedDeviceType = DeviceType.QuantaDatRL;
        DeviceSettingsViewModel s = vm.DeviceSettingsVM;
        DeviceData local = vm.Device.LocalData;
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
        Assert.Equal(1.5f, local.Conf.Analout.Ch[1].Onfail);
        Assert.Equal(20, local.ManValStorage.ManStorage[1].ManVal[temp]);
        Assert.Equal(2, local.CtrlValStorage.CtrlStorage[1].Hyst[temp]);
        Assert.Equal(T_ChannelLink.CL_CTRL1, local.Conf.Relays.Ch[0].ChLink);
        Assert.Equal(90, local.Conf.Relays.Ch[0].DelayOn);

        s.MeasurementVM.MeasurementChannels[1].SelectedUnit = T_Unit.u_degreeF;
        Assert.Equal(T_Unit.u_degreeF, local.Conf.Measurement.Measurands[1].Unit);
        Assert.Equal(68, s.ManualValuesVM.ManValsChannels[1].ManVal);
        Assert.Equal(3.6, s.ControlRangeVM.CtrlRngChannels[1].Hyst, 6); // a span converts without the offset
        s.ManualValuesVM.ManValsChannels[1].ManVal = 5000;
        Assert.Equal(999.9, s.ManualValuesVM.ManValsChannels[1].ManVal, 6); // the edit limit of degF
    }

    [Fact]
    public void SensorAssignmentMovesAKnownSensorToTheChosenPoint()
    {
        vm.SelectedDeviceType = DeviceType.QuantaDat;
        T_SlaveStat sensor = vm.Device.ReadData.SlaveStatesAll.SlaveStatAll[2];
        sensor.SlaveStatCtrl.SensorType = T_SType.st_T___XX;
        sensor.Serialnumber = "S3";
        vm.Device.InitLocalData(vm.Device.LocalData);
        vm.DeviceSettingsVM = new DeviceSettingsViewModel(vm);
        vm.TargetVM.DeviceInfoVM.SensorInfos = new SensorInfos(vm.Device);
        SensorAssignmentItemViewModel pointA = vm.DeviceSettingsVM.MeasurementVM.MeasurementPoints[0];
        Assert.Equal(2, pointA.AvailableSensors.Count);
        pointA.SelectedSensor = pointA.AvailableSensors[1];
        T_SlaveStat[] local = vm.Device.LocalData.SlaveStatesAll.SlaveStatAll;
        Assert.Equal("S3", local[0].Serialnumber);
        Assert.True(local[0].SlaveStatCtrl.Assigned);
        Assert.Same(pointA.AvailableSensors[0], local[2]);
        Assert.Same(local[0], pointA.SelectedSensor);
    }
}
