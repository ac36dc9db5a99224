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
}
