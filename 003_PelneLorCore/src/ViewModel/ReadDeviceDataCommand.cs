/*
 * Reads the full device image in a background run, then decides what to do with it: write local
 * data, read again, or refresh the views. ReadDataFromDevice runs a fixed chain of profile Get
 * calls, each only after the previous one succeeded, and builds a new DeviceBase; it restores the
 * previous model on failure. The worker returns [result] or [result, newDevice], or [false] when
 * no device model exists. newDevice is returned only when the serial number, the sub ID or the
 * model type differ from the previous model. In that case the completed handler, guided by
 * AutoWrite, AutoRead and ShowWarning, either starts WriteDeviceData or calls Execute again with a
 * bool. That bool decides whether the next read keeps the old local data. Otherwise the completed
 * handler rebuilds the dependent view models. ReadingDeviceData and the target busy flag are
 * cleared only on the paths that end the flow.
 */
using CommonResources.Resx;
using GenericTransmitterProfile;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using static PelneLor.Core.HardwareAbstract;
using SolleFen;
using PelneLor.Core.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace PelneLor.Core.ViewModel
{
    public class ReadDeviceDataCommand : CommandBase, ICommand
    {
        private ViewModel vm;
        private BackgroundWorker bwReadDeviceData;
        public ReadDeviceDataCommand(ViewModel vm)
        {
            this.vm = vm;
            Icon = "/belbeDor-ACT-T;component/Images/icon_read_64.png";

            bwReadDeviceData = new BackgroundWorker();
            bwReadDeviceData.DoWork += (se, ea) =>
            {
                // Only null or a bool is used; any other argument type leaves null, which acts
                // like false at the InitLocalData step.
                bool? keepOldLocalData = null;
                if ((ea.Argument == null) || (ea.Argument?.GetType() == typeof(bool)))
                {
                    keepOldLocalData = (bool?)ea.Argument;
                }
                bool busyBeforeNovaxAccess = vm.IsBusy;
                vm.IsBusy = true;
                try
                {
                    var returnList = new List<object>();
                    ErrorsSelrero retVal = null;
                    DeviceBase newDevice = null;
                    // A true return always comes with a result; a device appears only when
                    // identity or type changed.
                    if (ReadDataFromDevice(out retVal, out newDevice, keepOldLocalData))
                    {
                        if (retVal != null)
                        {
                            returnList.Add(retVal);
                        }
                        if (newDevice != null)
                        {
                            returnList.Add(newDevice);
                        }
                    }
                    else
                    {
                        // A false marks a read that found no device model; the completed handler ends
                        // the busy state and shows nothing.
                        returnList.Add(false);
                    }
                    ea.Result = returnList;
                }
                finally
                {
                    // Restored even when the device call throws.
                    vm.IsBusy = busyBeforeNovaxAccess;
                }
            };
            bwReadDeviceData.RunWorkerCompleted += (se, ea) =>
            {
                PopupService.DismissIndicatorAsync();

                // Filled only when the result list carries a new model, which means the connected
                // device differs from the previous one.
                DeviceBase devToWrite = null;
                // A read that threw leaves no result and ends as one that found no device model.
                foreach (var elem in (ea.Error == null ? ea.Result as List<object> : new List<object> { false }))
                {
                    // ErrorsProf results are cast as ErrorsSelrero here, so that cast has to stay
                    // valid for them.
                    if (elem.GetType() == typeof(ErrorsProf) || elem.GetType() == typeof(ErrorsSelrero))
                    {
                        // Only a successful read leads to the write or re-read decision; a failed
                        // one ends the flow in the else branch below.
                        if (((ErrorsSelrero)elem).IsOk)
                        {
                            foreach (var ele in (ea.Result as List<object>))
                            {
                                // Only types whose direct base class is DeviceBase match; an error
                                // object or a deeper subclass is not picked up.
                                if (ele.GetType().BaseType == typeof(DeviceBase))
                                {
                                    devToWrite = (DeviceBase)ele;
                                }
                            }
                            if (devToWrite != null)
                            {
                                List<object> ivObj = new List<object>();
                                // Defaults to BtnYes, so with ShowWarning off, AutoWrite goes
                                // straight to WriteDeviceData and AutoRead re-reads with
                                // Execute(false).
                                Buttons button = Buttons.BtnYes;
                                if (vm.AutoWrite)
                                {
                                    if (vm.ShowWarning)
                                    {
                                        PopupService.ShowInfo(InfoKind.Question, null, Buttons.BtnNo, string.Format(TextRes.TbNewDevice, devToWrite.ReadData.DeviceName, devToWrite.ReadData.SerialNumber), TextRes.TbWriteWarning, out button);
                                    }
                                    // No re-reads and keeps the old local data (true); Yes writes
                                    // the local data to the new device; any other answer re-reads
                                    // and drops it (false).
                                    if (button == Buttons.BtnNo)
                                    {
                                        Execute(true);
                                    }
                                    else if (button == Buttons.BtnYes)
                                    {
                                        // The write starts from inside this handler;
                                        // ReadingDeviceData is not cleared on this path.
                                        vm.Commands.WriteDeviceData.Execute(null);
                                    }
                                    else
                                    {
                                        Execute(false);
                                    }
                                }
                                else if (vm.AutoRead)
                                {
                                    if (vm.ShowWarning)
                                    {
                                        string text = string.Format(TextRes.TbNewDevice, devToWrite.ReadData.DeviceName, devToWrite.ReadData.SerialNumber);
                                        PopupService.ShowInfo(InfoKind.Question, null, Buttons.BtnNo, text, TextRes.TbReadWarning, out button);
                                    }
                                    // Yes re-reads with false, so the next read (same device,
                                    // typeChanged false) starts from fresh local data. Any other
                                    // answer shows TbReadNote and keeps the local data.
                                    if (button == Buttons.BtnYes)
                                    {
                                        Execute(false);
                                    }
                                    else
                                    {
                                        PopupService.ShowInfo(InfoKind.Info, null, null, null, TextRes.TbReadNote, out button);
                                        Execute(true);
                                    }
                                }
                                else
                                {
                                    // With neither AutoWrite nor AutoRead set, the old local data
                                    // is kept through a re-read with true.
                                    Execute(true);
                                }
                            }
                            else
                                // nur aktuelle Daten aktualisieren, diese aktualisieren unabhängig von eingabe auto-read
                            {
                                // Same device as before: only the view models that depend on
                                // vm.Device are rebuilt, and the flow ends here, whatever AutoRead
                                // says.
                                vm.DeviceSettingsVM = new DeviceSettingsViewModel(vm, null);
                                vm.TargetVM.HomeVM.ActualMeasVals = new ActualMeasVals(vm.Device);
                                vm.Device.Errors.CloseCommand = vm.Commands.ShowErrorInfos;
                                vm.Device.Overrides.CloseCommand = vm.Commands.ShowOverrideInfos;
                                vm.Device.ValSensors.CloseCommand = vm.Commands.ShowValSensorInfos;
                                vm.TargetVM.DeviceInfoVM.SensorInfos = new SensorInfos(vm.Device);
                                vm.RaiseAllPropertiesChanged();
                                vm.DeviceCommunicationState = DeviceCommunicationState.idle;
                                ReadingDeviceData = false;
                                ((NovaxTarget)vm.Target).ClrBusy();
                                // Skips the bool check below; the element here is an error object
                                // anyway.
                                continue;
                            }
                        }
                        else
                        {
                            // A failed read ends the flow without an error dialog from this
                            // handler; the previous model was already restored by
                            // ReadDataFromDevice.
                            vm.RaiseAllPropertiesChanged();
                            vm.DeviceCommunicationState = DeviceCommunicationState.idle;
                            ReadingDeviceData = false;
                            ((NovaxTarget)vm.Target).ClrBusy();
                        }
                    }
                    // The marker for a read that found no model or threw. It only ends the busy
                    // state, with no message.
                    if (elem.GetType() == typeof(bool))
                    {
                        // Read-Versuch crashed
                        vm.DeviceCommunicationState = DeviceCommunicationState.idle;
                        ReadingDeviceData = false;
                        ((NovaxTarget)vm.Target).ClrBusy();
                        continue;
                    }
                }
            };
        }

        private bool _readingDeviceData;
        public bool ReadingDeviceData
        {
            get
            {
                return _readingDeviceData;
            }
            set
            {
                SetProperty(ref _readingDeviceData, value);
            }
        }

        public void RegisterChangedEvents()
        {
            vm.Target.PropertyChanged += (se, ea) => { RaiseCanExecuteChanged(vm, se, ea); };
        }
        public override bool CanExecute(object parameter)
        {
            return this.CanExecuteOnlineCommand(vm);
        }

        public override void Execute(object parameter)
        {
            // Calls made while a read runs are ignored. BackgroundWorker clears IsBusy before
            // raising RunWorkerCompleted, so the re-Execute calls in the handler do start a new
            // run.
            if (!bwReadDeviceData.IsBusy)
            {
                PopupService.ShowIndicatorAsync();

                try
                {
                    ReadingDeviceData = true;
                    ((NovaxTarget)vm.Target).SetBusy();
                    bwReadDeviceData.RunWorkerAsync(parameter);
                }
                catch (Exception)
                {
                    ((NovaxTarget)vm.Target).ClrBusy();
                    PopupService.DismissIndicatorAsync();
                }
            }
        }

        /// <summary>
        /// Returns false only when no model exists after the first Get, meaning the sub-ID read
        /// failed and there was no previous model. Otherwise it returns true with the first failing
        /// result or the last OK one.
        /// </summary>
        private bool ReadDataFromDevice(out ErrorsSelrero result, out DeviceBase newDevice, bool? keepOldLocalData)
        {
            ErrorsSelrero error = new ErrorsSelrero();
            byte memberSerialNumber = 0;
            T_ManValMode manValMode = T_ManValMode.MV_NO;
            byte hardwareLevel = 0;
            string serialNumber = "";
            GenericTransmitterProfile.GenericTransmitterProfile prof = (GenericTransmitterProfile.GenericTransmitterProfile)vm.Target.Profile;
            DeviceBase oldDevice = vm.Device;
            bool typeChanged = false;
            try
            {
                vm.DeviceCommunicationState = DeviceCommunicationState.deviceStartingUp;
                // The sub ID read here selects the model class through GetNewDevice; a failure
                // keeps the current model and skips all later calls.
                error = prof.Get_0x0300_0x01(out memberSerialNumber);
                if (error.IsOk)
                {
                    vm.Device = DeviceBase.GetNewDevice(vm.Device, vm.Target.DevGuid, memberSerialNumber);
                }
                if (vm.Device != null)
                {
                    if (error.IsOk)
                    {
                        ushort flags;
                        // Repeats the flags read until B03_SensorStartupFinished is set or a read
                        // fails; the flags are stored first so that the loop condition sees the
                        // fresh bits.
                        do
                        {
                            error = prof.Get_0x0600_0x01(out flags);
                            vm.DeviceStateInternal.Flags = flags;
                        }
                        while ((!vm.DeviceStateInternal.B03_SensorStartupFinished) && error.IsOk);
                    }
                    // The communication states are advanced even after an error; only the device
                    // calls are gated by IsOk.
                    vm.DeviceCommunicationState = DeviceCommunicationState.readingEEpromStart;
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0300_0x00(out serialNumber);
                    }
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0300_0x02(ref hardwareLevel);
                    }
                    // Example: a stored serial "A1" against a read serial "A2" sets typeChanged;
                    // on the very first read oldDevice is null, so it stays false.
                    if (error.IsOk && (oldDevice != null) && ((serialNumber != oldDevice.ReadData.SerialNumber) || (memberSerialNumber != oldDevice.ReadData.DeviceSubID) || (vm.Device?.GetType() != oldDevice.GetType())))
                    {
                        typeChanged = true;
                    }
                    vm.DeviceCommunicationState = DeviceCommunicationState.readingConfiguration;
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0700_0x03(vm.Device.ReadData.Conf);
                    }
                    vm.DeviceCommunicationState = DeviceCommunicationState.readingAnalogValues;
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0700_0x00(vm.Device.ReadData.AnaValStorage);
                    }
                    vm.DeviceCommunicationState = DeviceCommunicationState.readingManualValues;
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0700_0x01(vm.Device.ReadData.ManValStorage);
                    }
                    vm.DeviceCommunicationState = DeviceCommunicationState.readingSensorStates;
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0600_0x00(vm.Device.ReadData.SlaveStatesAll);
                    }
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0600_0x02(vm.Device.ReadData.DetailedInfo);
                    }
                    // The manual value mode is read only from profile capability 3 upward; older
                    // devices keep MV_NO.
                    if (error.IsOk && vm.Target.ProfileCapability >= 3)
                    {
                        error = prof.Get_0x0500_0x08(out manValMode);
                    }
                    if (error.IsOk)
                    {
                        vm.Device.InitReadData();
                        vm.Device.ReadData.HWLevel = hardwareLevel;
                        vm.Device.ReadData.SetInstrumentInfo(vm.Target.DevGuid, serialNumber, vm.Target.UserFriendlyName);
                        vm.Device.ReadData.ManValMode = manValMode;
                        vm.Device.ReadData.SetFirmwareVersionInfo(vm.Target.SwVers, (ushort)vm.Target.ProfileCapability);
                        vm.Device.ReadData.DeviceSubID = memberSerialNumber;
                        // Trace: when typeChanged is false and keepOldLocalData is not true, null
                        // is passed (fresh local data); when typeChanged is true or
                        // keepOldLocalData is true, the old LocalData is carried over.
                        vm.Device.InitLocalData((!typeChanged && (keepOldLocalData != true)) ? null : oldDevice.LocalData);
                    }
                    vm.DeviceCommunicationState = DeviceCommunicationState.readingActualValues;
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0800_0x00(vm.Device.ReadData.EEPStatus);
                    }
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0200_0x80(vm.Device.ReadData.MChnlAll);
                    }
                    if (error.IsOk)
                    {
                        error = prof.Get_0x0210_0x00(vm.Device.ReadData.AOutVals);
                    }
                    if (error.IsOk)
                    {
                        // The profile has to be a MelvaVan here; FlagNoInit on the target is
                        // cleared only after the device call succeeded.
                        error = ((MelvaVan)prof).SetFlagNoInit(false);
                    }
                    if (error.IsOk)
                    {
                        vm.Target.FlagNoInit = false;
                    }
                    else
                    {
                        // Any error in the chain puts the previous model back, while the failing
                        // result is still returned with true.
                        vm.Device = oldDevice;
                    }

                    // Vorzeitiges Verlassen des Try-Blocks nötig damit Return-Werte an den WokerThread gehen!
                    result = error;
                    // A new model is handed out only when the identity changed, which is what
                    // makes the completed handler ask about writing.
                    newDevice = typeChanged ? vm.Device : null;
                    return true;
                }
                else
                {
                    // No model: the worker turns this into the false marker.
                    result = null;
                    newDevice = null;
                    return false;
                }
            }
            catch (Exception)
            {
                // A read that throws restores the previous model too.
                vm.Device = oldDevice;
                throw;
            }
            finally
            {
                oldDevice = null;
            }
        }

    }
}
