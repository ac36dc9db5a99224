/*
 * Unlocks a password-protected device through repeated background runs. Execute(null) starts a run
 * that calls Set_0x0500_0x07 with no password while the device is not locked, or returns a default
 * result while it is locked. When the completed handler sees the device locked, it shows the
 * unlock dialog; an entered password is passed back to Execute as a string, which the next run
 * sends with Set_0x0500_0x07(string). The captured local retry links the runs: it is set when a
 * password was entered, cleared on a successful send, and adds the wrong-password text to the next
 * dialog.
 */
using GenericTransmitterProfile;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using static PelneLor.Core.HardwareAbstract;
using SolleFen;
using PelneLor.Core.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using BinStructHelperStandard;
using UtilsStandard;

namespace PelneLor.Core.ViewModel
{
    public class LockUnlockCommand : CommandBase, ICommand
    {
        private ViewModel vm;
        private BackgroundWorker bwLockUnlock;

        private string reEnteredPsw = string.Empty;
        public LockUnlockCommand(ViewModel vm)
        {
            this.vm = vm;

            // A local captured by both worker lambdas, so it lives as long as this command and is
            // shared by every run.
            bool retry = false;
            bwLockUnlock = new BackgroundWorker();
            bwLockUnlock.DoWork += (se, ea) =>
            {
                bool busyBeforeNovaxAccess = vm.IsBusy;
                vm.IsBusy = true;
                try
                {
                    ErrorsSelrero result = null;
                    List<object> returnList = new List<object>();
                    bool oldPswSet = false;
                    GenericTransmitterProfile.GenericTransmitterProfile tp = (GenericTransmitterProfile.GenericTransmitterProfile)vm.Target.Profile;
                    // A string argument is a password typed into the unlock dialog; any other
                    // argument, including null, takes the else branch.
                    if (ea.Argument?.GetType() == typeof(string))
                    {
                        result = tp.Set_0x0500_0x07((string)ea.Argument);
                        // Cleared only on success. After an ERR_Psw answer retry stays true, so
                        // the next dialog shows TbWrongPassword.
                        if (result.IsOk)
                        {
                            retry = false;
                        }
                        ea.Result = result;
                    }
                    else
                    {
                        oldPswSet = vm.DeviceStateInternal.B05_devicePasswordSet;
                        // The call with no password happens only while B06_deviceLocked is false;
                        // a locked device gets a default result, so the handler can show the
                        // dialog.
                        if (!vm.DeviceStateInternal.B06_deviceLocked)
                        {
                            result = tp.Set_0x0500_0x07();
                        }
                        else
                        {
                            result = new ErrorsSelrero();
                        }
                    }
                    returnList.Add(result);
                    returnList.Add(oldPswSet);
                    returnList.Add(ea.Argument);
                    ea.Result = returnList;
                }
                finally
                {
                    // Restored even when the device call throws.
                    vm.IsBusy = busyBeforeNovaxAccess;
                }
            };
            bwLockUnlock.RunWorkerCompleted += (se, ea) =>
            {
                PopupService.DismissIndicatorAsync();
                ((NovaxTarget)vm.Target).ClrBusy();
                // A device call that threw leaves no result: the exception is shown instead.
                if (ea.Error != null)
                {
                    PopupService.ShowSimplePopup(ea.Error.ToString());
                    return;
                }
                var tp = (GenericTransmitterProfile.GenericTransmitterProfile)vm.Target.Profile;
                ErrorsSelrero result = (ErrorsSelrero)((List<object>)ea.Result)[0];
                bool oldPswSet = (bool)((List<object>)ea.Result)[1];
                object eaArgument = ((List<object>)ea.Result)[2];
                // A sent password that failed for any reason other than ERR_Psw shows the error. A
                // success shows nothing, because no dialog branch is reached.
                if (eaArgument?.GetType() == typeof(string) && result.ErrorCodeAsInt != (int)ErrorsProf.ErrProfile.ERR_Psw)
                {
                    if (!result.IsOk)
                    {
                        PopupService.ShowNovaxError(result);
                    }
                }
                else if (result.IsOk || result.ErrorCodeAsInt == (int)ErrorsProf.ErrProfile.ERR_Psw)
                {
                    T_PswChng psdata = new T_PswChng();
                    // The lock state is read after the run, so once the device reports unlocked
                    // the loop stops without a dialog.
                    var pclo = vm.DeviceStateInternal.B06_deviceLocked;
                    if (pclo)
                    {
                        reEnteredPsw = PopupService.ShowUnlockDialog(CommonResources.Resx.TextRes.TbUnlockDevice, CommonResources.Resx.TextRes.TbPasswordProt, T_PswChng.MaxLength, (retry) ? CommonResources.Resx.TextRes.TbWrongPassword : null).Result;
                        // Cancelling the dialog returns null, which clears retry and ends the
                        // loop; a password triggers another run.
                        retry = (reEnteredPsw != null);
                        if (retry && CanExecute(null))
                        {
                            Execute(reEnteredPsw);
                        }
                    }
                }
                else
                {
                    PopupService.ShowNovaxError(result);
                }
            };


        }

        public void RegisterChangedEvents()
        {
            // Also listens to DeviceStateInternal, because CanExecute depends on its LockState and
            // not only on the target.
            vm.Target.PropertyChanged += (se, ea) => { RaiseCanExecuteChanged(vm, se, ea); };
            ((BinStructBase)vm.DeviceStateInternal).PropertyChanged += (se, ea) => { RaiseCanExecuteChanged(vm, se, ea); };
        }

        public override bool CanExecute(object parameter)
        {
            // Disabled while the device has no password (no lock), as well as when the device is
            // offline.
            return vm.DeviceStateInternal.LockState != T_LockState.nolock && this.CanExecuteOnlineCommand(vm);
        }
        public override void Execute(object parameter)
        {
            if (parameter == null)
            {
                // Starts a fresh flow by clearing the stored entry; re-runs with a password
                // argument keep it.
                reEnteredPsw = String.Empty;
            }
            // Shown before the try, and the catch dismisses it again if starting the worker
            // throws.
            PopupService.ShowIndicatorAsync();
            try
            {
                ((NovaxTarget)vm.Target).SetBusy();
                bwLockUnlock.RunWorkerAsync(parameter);
            }
            catch (Exception)
            {
                ((NovaxTarget)vm.Target).ClrBusy();
                PopupService.DismissIndicatorAsync();
            }

        }

    }
}
