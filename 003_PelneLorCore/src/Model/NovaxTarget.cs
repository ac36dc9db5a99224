/*
 * Runs the device through nested state objects. The Set and Clr methods replace State with a new
 * DeviceState built on State.Server, and each state's Run does that state's work. State
 * constructors act at once on the profile or the shared AppData.VM, while Run holds the repeated
 * work. Compatible moves on to initializing, Incompatible returns the UI to searching and starts a
 * scan, and Online polls the device and counts failed reads; Initializing and Busy do nothing in
 * Run.
 */
using GenericTransmitterProfile;
using SolleFen;
using PelneLor.Core.Data;
using PelneLor.Core.ViewModel;
using System;
using System.Collections.Generic;
using UtilsStandard;
using static PelneLor.Core.Data.AppData;
using static PelneLor.Core.ViewModel.ViewModel;

namespace PelneLor.Core.Model
{
    class NovaxTarget : SelreroDevice
    {
        public NovaxTarget(string name, MelvaVan profile) :
            base(name, profile)
        {
        }
        /// <summary>
        /// Passes the stream and supported device list to the base class and fixes the mode to
        /// TSelreroMode.Selrero.
        /// </summary>
        public NovaxTarget(string name, System.IO.Stream iostream, List<SupportedDevice> supportedDevices) :
            base(name, iostream, supportedDevices, MelvaVan.TSelreroMode.Selrero)
        {
        }

        /// <summary>
        /// Informs the UI that the device is being initialized. Visual feedback etc.
        /// </summary>
        public override void SetInitialize()
        {
            // UI feedback is set before the state changes, because the Initializing constructor
            // already rebuilds the profile and queues the device read.
            VM.TargetVM.ShowInitializationIcons = true;
            VM.TargetVM.CommunicationTitle = CommonResources.Resx.TextRes.TbCTInitialize;
            
            State = new Initializing(State.Server); 
        }
        /// <summary>
        /// While Busy is the state, Run does nothing, so Online polling pauses; ClrBusy returns to
        /// a fresh Online, so the retry counter starts again at 3 instead of continuing.
        /// </summary>
        public void SetBusy()
        {
            State = new Busy(State.Server);
        }
        public void ClrBusy()
        {
            State = new Online(State.Server);
        }
        public override void SetIncompatible(Compatibility compatibility)
        {
            State = new Incompatible(State.Server, compatibility);
        }
        public override void SetCompatible()
        {
            State = new Compatible(State.Server);
        }

        public class Initializing : DeviceState
        {
            /// <summary>
            /// Procedures runs once directly after connecting the device. Reinitializes the device profile.
            /// 
            /// Rereads all the variables stored on the device into the corresponding ViewModels.
            /// </summary>
            /// <param name="novaxDevice"></param>
            public Initializing(SelreroDevice novaxDevice)
            {
                target = novaxDevice;
                // The stream is taken from the old profile before it is disposed, then handed to
                // SupportedDevice.ProfileCreator, so the new profile uses the same connection.
                System.IO.Stream stream = target.Profile.Iostream;
                target.Profile.Dispose();
                target.Profile = target.SupportedDevice.ProfileCreator(stream);
                // Reading the device data is queued through ViewContext.Post rather than run
                // inside this constructor, which executes before SetInitialize assigns the new
                // state.
                VM.Hal.ViewContext.Post((param) =>
                {
                    VM.Commands.ReadDeviceData.Execute(null);
                }, null);
            }
            public override void Run() { }
        }
        public class Compatible : DeviceState
        {
            public Compatible(SelreroDevice novaxDevice)
            {
                target = novaxDevice;
            }

            /// <summary>
            /// The first Run moves straight on to SetInitialize, which replaces this state with
            /// Initializing.
            /// </summary>
            public override void Run()
            {
                target.SetInitialize();
            }
        }
        public class Incompatible : DeviceState
        {
            /// <summary>
            /// Sets the corresponding GUI items. 
            /// </summary>
            /// <param name="novaxDevice"></param>
            /// <param name="compatibility"></param>
            public Incompatible(SelreroDevice novaxDevice, Compatibility compatibility)
            {
                target = novaxDevice;
                // The constructor already hides the target view, so the UI changes as soon as
                // SetIncompatible is called, before any Run.
                VM.TargetVM.TargetVisible = false;
                VM.TargetVM.IncompatibilityVisible = true;
                VM.TargetVM.AutomationVisible = true;
            }
            public override void Run()
            {
                // Run then switches to the searching title without initialization icons and starts
                // a new scan; IncompatibilityVisible stays as the constructor set it.
                VM.TargetVM.TargetVisible = false;
                VM.TargetVM.ShowInitializationIcons = false;
                VM.TargetVM.CommunicationTitle = CommonResources.Resx.TextRes.TbCTSearching;
                VM.TargetVM.CommunicationVisible = true;
                VM.TargetVM.AutomationVisible = true;
                target.SetScanForDevice();
            }
        }
        public class Online : DeviceState
        {
            /// <summary>
            /// Kept on the state instance, so it counts across Run calls: 3 on entry, 5 after a
            /// full successful read, one less per failed poll, and 0 when a rescan is forced.
            /// </summary>
            int retries;
            public Online(SelreroDevice novaxDevice)
            {
                target = novaxDevice;
                retries = 3;
            }
            public override void Run()
            {
                ViewModel.ViewModel vm = AppData.VM;
                ErrorsSelrero error = new ErrorsSelrero();
                GenericTransmitterProfile.GenericTransmitterProfile genTfr;
                string serNo;
                bool noInit;
                DeviceCommunicationState oldCommunicationState;
                ushort flags;
                GenericTransmitterTypes.T_ManValMode valMode = 0;

                // Only this device GUID is polled; for any other device Run does nothing and
                // retries stays unchanged.
                if (target.DevGuid.Equals(DeviceTypeConstants.DEVICEGUID_P_NLINK_ANLG))
                {
                    try
                    {
                        // If the profile is not a GenericTransmitterProfile the cast throws; the
                        // catch zeroes retries, so the finally block starts a rescan before the
                        // exception is rethrown.
                        genTfr = (GenericTransmitterProfile.GenericTransmitterProfile)vm.Target.Profile;
                        serNo = string.Empty;
                        target.Profile.ClrInBuff();
                        error = genTfr.GetFlagNoInit(out noInit);
                        if (error.IsOk)
                        {
                            error = genTfr.Get_0x0300_0x00(out serNo);
                        }
                        if (error.IsOk)
                        {
                            // A set no-init flag or a serial number differing from the stored one
                            // zeroes retries, so no values are read and the finally block starts a
                            // scan.
                            if (noInit || serNo.CompareTo(vm.Device.ReadData.SerialNumber) != 0)
                            {
                                retries = 0;
                            }
                            else
                            {
                                // The previous communication state is saved so the inner finally
                                // restores it even if a read throws.
                                oldCommunicationState = vm.DeviceCommunicationState;
                                try
                                {
                                    vm.DeviceCommunicationState = DeviceCommunicationState.readingActualValues;
                                    // Each read runs only if all earlier ones succeeded, so the
                                    // first error skips the rest and costs a single retries
                                    // decrement.
                                    if (error.IsOk)
                                    {
                                        error = genTfr.Get_0x0200_0x80(vm.Device.ReadData.MChnlAll);
                                    }
                                    if (error.IsOk)
                                    {
                                        error = genTfr.Get_0x0210_0x00(vm.Device.ReadData.AOutVals);
                                    }
                                    if (error.IsOk)
                                    {
                                        error = genTfr.Get_0x0600_0x02(vm.Device.ReadData.DetailedInfo);
                                    }
                                    if (error.IsOk)
                                    {
                                        error = genTfr.Get_0x0600_0x01(out flags);
                                        if (error.IsOk)
                                        {
                                            vm.DeviceStateInternal.Flags = flags;
                                        }
                                    }
                                    // ManValMode is read only from profiles with capability 3 or
                                    // higher; otherwise the stored value is kept.
                                    if (error.IsOk && vm.Target.ProfileCapability >= 3)
                                    {
                                        error = genTfr.Get_0x0500_0x08(out valMode);
                                        if (error.IsOk)
                                        {
                                            vm.Device.ReadData.ManValMode = valMode;
                                        }
                                    }
                                    if (error.IsOk)
                                    {
                                        // After this, five failed polls in a row are needed for a
                                        // rescan: 5, 4, 3, 2, 1, 0.
                                        retries = 5;

                                        foreach (var item in vm.TargetVM.HomeVM.ActualMeasVals)
                                        {
                                            // An empty property name signals that all properties
                                            // changed, so every bound value refreshes from the
                                            // newly read data.
                                            item.RaisePropertyChanged(string.Empty);
                                        }

                                        foreach (var item in vm.TargetVM.DeviceInfoVM.SensorInfos)
                                        {
                                            item.RaisePropertyChanged(string.Empty);
                                        }

                                        vm.TargetVM.CommunicationVisible = false;
                                        vm.TargetVM.IncompatibilityVisible = false;
                                        vm.TargetVM.TargetVisible = true;
                                        vm.TargetVM.AutomationVisible = true;

                                        vm.Device.Errors.RaisePropertyChanged(string.Empty);
                                        vm.Device.Overrides.RaisePropertyChanged(string.Empty);
                                        vm.Device.ValSensors.RaisePropertyChanged(string.Empty);
                                        vm.RaisePropertyChanged(nameof(vm.DeviceNoErrorPending));
                                        vm.RaisePropertyChanged(nameof(vm.DeviceNoOverridesPending));
                                        vm.RaisePropertyChanged(nameof(vm.DeviceNoValConnected));
                                    }
                                    else
                                    {
                                        // Example: on a fresh Online, three failed polls give 2,
                                        // 1, 0, and the third triggers the rescan.
                                        retries--;
                                    }
                                }
                                finally
                                {
                                    vm.DeviceCommunicationState = oldCommunicationState;
                                }
                            }
                        }
                        else
                        {
                            retries--;
                        }
                        // The finally block below still runs after this return.
                        return;
                    }
                    catch (Exception)
                    {
                        retries = 0;
                        throw;
                    }
                    finally
                    {
                        // Runs after every poll, but switches the UI back to searching and starts
                        // a scan only once retries has reached zero.
                        if (retries <= 0)
                        {
                            vm.TargetVM.TargetVisible = false;
                            vm.TargetVM.AutomationVisible = true;
                            vm.TargetVM.ShowInitializationIcons = false;
                            vm.TargetVM.CommunicationTitle = CommonResources.Resx.TextRes.TbCTSearching;
                            vm.TargetVM.CommunicationVisible = true;
                            target.SetScanForDevice();
                        }
                    }
                }
            }
        }
        public class Busy : DeviceState
        {
            public Busy(SelreroDevice novaxDevice)
            {
                target = novaxDevice;
            }
            public override void Run() { }
        }
    }
}
