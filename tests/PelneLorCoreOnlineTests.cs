// The online jobs through the ViewModel as the example (example/ExampleHost) joins it: adapter selection and the
// scan loop to Online, the Incompatible path, the Online poll, UsbAdaptersRefresh.
// The ViewModel and AppData.VM are process-wide (the states of PelneLor.Core reach the ViewModel through
// AppData.VM): every test class that starts a ViewModel derives from ViewModelTests and carries
// [Collection("ViewModel")], whose tests run one after another and never alongside other tests.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using Example;
using GenericTransmitterProfile;
using PelneLor.Core.Model;
using PelneLor.Core.ViewModel;
using SolleFen;
using Xunit;

[CollectionDefinition("ViewModel", DisableParallelization = true)]
public class ViewModelCollection { }

/// <summary>Starts a ViewModel on the example's host; ends its polling when the test is done.</summary>
public abstract class ViewModelTests : IDisposable
{
    protected const int Timeout = 20000;
    protected ExampleHost host;

    protected ViewModel Start(params (string, Stream)[] adapters)
    {
        host = new ExampleHost(adapters);
        return host.Start();
    }

    /// <summary>The ViewModel polls for the process life: take its target and wait for the run in progress.</summary>
    public void Dispose()
    {
        host.VM.Target = null;
        var poll = (BackgroundWorker)typeof(ViewModel).GetField("bwCommunicate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.VM);
        SpinWait.SpinUntil(() => !poll.IsBusy, Timeout);
    }
}

[Collection("ViewModel")]
public class PelneLorCoreOnlineTests : ViewModelTests
{
    [Fact]
    public void OneAdapterIsScannedInitializedAndOnline()
    {
        var t = new NLinkAnalogStandIn();
        var vm = Start(("USB-1", t));
        Assert.True(host.WaitOnline(Timeout));
        var d = vm.Device.ReadData;
        Assert.IsType<NLinkAnalog>(vm.Device);
        Assert.Equal(("USB-1", Compatibility.Compatible, "nLink-Analog", "NA-20117", (byte)2, "1.04 C003", 45.3f, 2, false),
            (vm.Hal.ActualAdapterSerial, vm.Target.Compatibility, d.DeviceName, d.SerialNumber, d.HWLevel, d.FirmwareVersion,
             d.MChnlAll.MeasChannelAll[0].OutVal, vm.TargetVM.HomeVM.ActualMeasVals.Count, t.NoInit));
    }

    [Fact]
    public void UnknownDeviceIsIncompatibleAndTheScanGoesOn()
    {
        var guid = Guid.NewGuid();
        var t = new NLinkAnalogStandIn(guid: guid);
        var vm = Start(("USB-1", t));
        Assert.True(SpinWait.SpinUntil(() => vm.TargetVM.IncompatibilityVisible, Timeout));
        Assert.Equal((Compatibility.UnknownDevice, false, true), (vm.TargetVM.Compatibility, vm.TargetVM.TargetVisible, vm.TargetVM.AutomationVisible));
        Assert.Contains(guid.ToString(), vm.TargetVM.IncompatibilityDetails);
        t.Set(0x0001, 2, DeviceTypeConstants.DEVICEGUID_P_NLINK_ANLG.ToByteArray());
        Assert.True(host.WaitOnline(Timeout));
        Assert.False(vm.TargetVM.IncompatibilityVisible);
    }

    [Fact]
    public void OnlinePollShowsLiveValuesAndAChangedDeviceIsScannedAgain()
    {
        var t = new NLinkAnalogStandIn();
        var vm = Start(("USB-1", t));
        Assert.True(host.WaitOnline(Timeout));
        var shown = 0.0;
        vm.TargetVM.HomeVM.ActualMeasVals[1].PropertyChanged += (s, e) => shown = ((ActualMeasValChannelViewModel)s).AOutVal;
        t.SetLiveValues(new[] { 51.5f, -3.25f }, new[] { 0.0122f, 0.0066f });
        Assert.True(SpinWait.SpinUntil(() => Math.Abs(shown - 6.6) < 1e-4, Timeout));
        Assert.Equal(-3.25f, vm.Device.ReadData.MChnlAll.MeasChannelAll[1].OutVal);

        var states = new List<string>();
        vm.Target.StateChanged += (s, e) => { lock (states) states.Add(e.NewState.GetType().Name); };
        t.SetSerialNumber("NA-20118");
        Assert.True(SpinWait.SpinUntil(() => vm.Device.ReadData.SerialNumber == "NA-20118" && host.WaitOnline(0), Timeout));
        t.NoInit = true;
        Assert.True(SpinWait.SpinUntil(() => !t.NoInit && host.WaitOnline(0), Timeout));
        lock (states) Assert.Equal(2, states.FindAll(s => s == nameof(ScanForDevice)).Count);
    }

    [Fact]
    public void AdaptersRefreshKeepsTheSelectedAdapterBySerial()
    {
        var vm = Start(("USB-2", new NLinkAnalogStandIn()));
        Assert.True(host.WaitOnline(Timeout));
        var target = vm.Target;
        host.Hal.Adapters.Add("USB-1", new NLinkAnalogStandIn());
        vm.UsbAdaptersRefresh();
        Assert.Equal(new[] { "USB-1", "USB-2" }, host.Hal.AdapterSerials);
        Assert.Equal((1, "USB-2", target), (vm.SelectedAdapterIndex, vm.Hal.ActualAdapterSerial, vm.Target));
        host.Hal.Adapters.Remove("USB-2");
        vm.UsbAdaptersRefresh();
        Assert.Equal(-1, vm.SelectedAdapterIndex);
    }
}
