/*
 * Writes the local data of vm.Device to the device in a background run, retrying with a
 * user-entered password while the device answers ERR_Psw. The worker first sends any password
 * found in the argument list, then runs a fixed chain of Set calls, each only after the previous
 * one succeeded, and returns [error]. On ERR_Psw the completed handler shows the unlock dialog; an
 * entered password goes into a new argument list passed to Execute. Any other error, a thrown
 * write, or a cancelled dialog ends the flow and clears WritingDeviceData, the communication state
 * and the target busy flag. The retry field links the runs and marks the next dialog with the
 * wrong-password text.
 */
using BinStructHelperStandard;
using GenericTransmitterProfile;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using static PelneLor.Core.HardwareAbstract;
using SolleFen;
using PelneLor.Core.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using UtilsStandard;

namespace PelneLor.Core.ViewModel
{
    public class WriteDeviceDataCommand : CommandBase, ICommand
    {
        private ViewModel vm;
        private BackgroundWorker bwWriteDeviceData;
        /// <summary>
        /// Shared by all runs: true after a password was entered and not yet accepted. It adds
        /// TbWrongPassword to the next dialog and decides whether the completed handler runs again.
        /// </summary>
        private bool retry;

        public WriteDeviceDataCommand(ViewModel vm)
        {
            this.vm = vm;
            Icon = "/belbeDor-ACT-T;component/Images/icon_write_64.png";

            bwWriteDeviceData = new BackgroundWorker();
            bwWriteDeviceData.DoWork += (d, ea) =>

            {
                bool busyBeforeNovaxAccess = vm.IsBusy;
                vm.IsBusy = true;
                try
                {
                    ErrorsSelrero error = new SolleFen.ErrorsSelrero();
                    GenericTransmitterProfile.GenericTransmitterProfile tp = (GenericTransmitterProfile.GenericTransmitterProfile)vm.Target.Profile;
                    var returnList = new List<object>();
                    vm.DeviceCommunicationState = DeviceCommunicationState.writingEEpromStart;
                    // Passwort mitsenden wenn nötig
                    if (ea.Argument != null)
                    {
                        // A non-null argument has to be a List<object>; each string in it is sent
                        // as a password, and the last result decides whether the chain continues.
                        foreach (var elem in (ea.Argument as List<object>))
                        {
                            if (elem != null && elem.GetType() == typeof(string))
                            {
                                error = tp.Set_0x0500_0x07((string)elem);
                            }
                        }
                    }
                    if (error.IsOk)
                    {
                        // Reached once the password was accepted or none was needed, so a later
                        // ERR_Psw dialog starts without the wrong-password text.
                        retry = false;
                        error = tp.Set_0x0500_0x00(vm.Device.ReadData.SerialNumber, out string serialOut); // save unitname
                    }
                    if (error.IsOk)
                    {
                        error = ((MelvaVan)tp).SetFlagNoInit(true);
                    }
                    // Optional storages that are null are skipped entirely, including their
                    // communication state.
                    if (vm.Device.LocalData.AnaValStorage != null)
                    {
                        vm.DeviceCommunicationState = DeviceCommunicationState.writingAnalogValues;
                        if (error.IsOk)
                        {
                            error = tp.Set_0x0700_0x00(vm.Device.LocalData.AnaValStorage);
                        }
                    }
                    if (vm.Device.LocalData.ManValStorage != null)
                    {
                        vm.DeviceCommunicationState = DeviceCommunicationState.writingManualValues;
                        if (error.IsOk)
                        {
                            error = tp.Set_0x0700_0x01(vm.Device.LocalData.ManValStorage);
                        }
                    }
                    if (vm.Device.LocalData.CtrlValStorage != null)
                    {
                        vm.DeviceCommunicationState = DeviceCommunicationState.writingControlValues;
                        if (error.IsOk)
                        {
                            error = tp.Set_0x0700_0x02(vm.Device.LocalData.CtrlValStorage); ;
                        }
                    }
                    vm.DeviceCommunicationState = DeviceCommunicationState.writingConfiguration;
                    if (error.IsOk)
                    {
                        error = tp.Set_0x0700_0x03(vm.Device.LocalData.Conf);
                    }
                    if (error.IsOk)
                    {
                        error = tp.Set_0x0500_0x02(vm.Device.LocalData.SlaveStatesAll);
                    }
                    vm.DeviceCommunicationState = DeviceCommunicationState.writingEEpromFinalize;
                    if (error.IsOk)
                    {
                        // The last step stamps the write with the current local time and
                        // vm.Hal.Id.
                        error = tp.Set_0x0500_0x01(new T_DATIM(DateTime.Now), vm.Hal.Id);
                    }

                    returnList.Add(error);
                    ea.Result = returnList;
                }
                finally
                {
                    // Restored even when the device call throws.
                    vm.IsBusy = busyBeforeNovaxAccess;
                }
            };
            bwWriteDeviceData.RunWorkerCompleted += (se, ea) =>
            {
                List<object> list = new List<object>();
                string pswInput = string.Empty;

                // Runs before the error checks, so bindings refresh even after a failed or thrown
                // write.
                vm.RaiseAllPropertiesChanged();
                PopupService.DismissIndicatorAsync();

                // A write that threw ends the flow: the exception is shown and the busy state
                // released below.
                if (ea.Error != null)
                {
                    retry = false;
                    PopupService.ShowSimplePopup(ea.Error.ToString());
                }
                // After an exception the list is empty, and retry has already been cleared, so the
                // flow ends below.
                foreach (var elem in (ea.Error == null ? ea.Result as List<object> : new List<object>()))
                {
                    // An exact type check: only failures whose type is exactly ErrorsSelrero are
                    // handled here.
                    if (elem.GetType() == typeof(ErrorsSelrero) && !((ErrorsSelrero)elem).IsOk)
                    {
                        if (((ErrorsSelrero)elem).ErrorCodeAsInt == (int)ErrorsProf.ErrProfile.ERR_Psw)
                        {
                            // retry from the previous attempt selects the wrong-password text. A
                            // null entry (dialog cancelled) clears retry and ends the flow.
                            pswInput = PopupService.ShowUnlockDialog(string.Empty, CommonResources.Resx.TextRes.TbPasswordProt, T_PswChng.MaxLength, (retry) ? CommonResources.Resx.TextRes.TbWrongPassword : null).Result;
                            retry = (pswInput != null);
                        }
                        else
                        {
                            retry = false;
                            PopupService.ShowNovaxError(((ErrorsSelrero)elem));
                        }
                    }
                    // Bool entries are carried into the next argument list along with the
                    // password.
                    if (elem.GetType() == typeof(bool))
                    {
                        list.Add(elem);
                    }
                }
                // On a retry the busy flags stay set, and the next run finds pswInput as the
                // string in the list and sends it before writing.
                if (retry)
                {
                    list.Add(pswInput);
                    Execute(list);
                }
                else
                {
                    WritingDeviceData = false;
                    vm.DeviceCommunicationState = DeviceCommunicationState.idle;
                    ((NovaxTarget)vm.Target).ClrBusy();
                }
            };
        }

        private bool _writingDeviceData;
        public bool WritingDeviceData
        {
            get
            {
                return _writingDeviceData;
            }
            set
            {
                SetProperty(ref _writingDeviceData, value);
            }
        }

        public void RegisterChangedEvents()
        {
            vm.Target.PropertyChanged += (se, ea) => { RaiseCanExecuteChanged(vm, se, ea); };
            // Also listens to the view model, because CanExecute depends on vm.Device and not only
            // on the target.
            vm.PropertyChanged += (se, ea) => { RaiseCanExecuteChanged(vm, se, ea); };
        }

        public override bool CanExecute(object parameter)
        {
            bool canExecute = this.CanExecuteOnlineCommand(vm);
            // Writing is allowed only when the local data carries the same DeviceGuid as the data
            // last read from the device.
            canExecute = canExecute && vm.Device.ReadData.DeviceGuid.Equals(vm.Device.LocalData.DeviceGuid);
            return canExecute;
        }

        public override void Execute(object parameter)
        {
            PopupService.ShowIndicatorAsync();

            try
            {
                // Cleared only when the flow ends in the completed handler, so it stays true
                // across password retries.
                WritingDeviceData = true;
                ((NovaxTarget)vm.Target).SetBusy();
                bwWriteDeviceData.RunWorkerAsync(parameter);
            }
            catch (Exception)
            {
                ((NovaxTarget)vm.Target).ClrBusy();
                PopupService.DismissIndicatorAsync();
            }

        }

    }
}
