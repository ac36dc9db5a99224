/*
 * Runs the set, change or clear password flow with the device as a chain of background runs.
 * Execute(null) starts a run that only samples B05_devicePasswordSet. Its completed handler shows
 * the password dialog, asks for a retype where needed, and calls Execute again with the filled
 * T_PswChng. That second run sends it with Set_0x0500_0x06, and its completed handler reports the
 * outcome or, on ERR_Psw, reopens the dialog. The worker hands [result, oldPswSet, argument] to
 * the completed handler as a List<object> read by index, and reEnteredPsw carries the retyped
 * password across runs.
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
    public class ChangePasswordCommand : CommandBase, ICommand
    {
        private ViewModel vm;
        private BackgroundWorker bwChangePassword;

        /// <summary>
        /// Set true by Execute and cleared first thing in the completed handler, so it covers the
        /// background run but not the dialogs shown afterwards.
        /// </summary>
        private bool _changingPassword;
        public bool ChangingPassword
        {
            get
            {
                return _changingPassword;
            }
            set
            {
                SetProperty(ref _changingPassword, value);
            }
        }

        /// <summary>
        /// Evaluated on each read, so a binding shows the change text only after a read of
        /// B05_devicePasswordSet returns true.
        /// </summary>
        public string Caption
        {
            get
            {
                return vm.DeviceStateInternal.B05_devicePasswordSet ? CommonResources.Resx.TextRes.TbChangePassword : CommonResources.Resx.TextRes.TbSetPassword;
            }
        }

        /// <summary>
        /// Returns the result of IsAnumeric and shows an error dialog only when it is false; the
        /// completed handler calls it before any retype or send.
        /// </summary>
        public bool ValidatePsw(string newPsw)
        {
            bool valid = newPsw.IsAnumeric();
            if (!valid)
            {
                PopupService.ShowMessageDialog(Hal.ViewContext, InfoKind.Error, "Please use only the characters A..Z, a..z and 0..9 for the password! ");
            }
            return valid;
        }

        private bool CheckPswCompatibility(string newPsw)
        {
            bool valid = true;
            if (!String.IsNullOrEmpty(newPsw))
            {
                valid = true;
                if (!valid)
                {
                    valid = true;
                }
            }
            return valid;
        }

        /// <summary>
        /// Holds the last retyped password between runs. When it already equals the new password,
        /// for example on a retry after ERR_Psw with the same new password, the retype dialog is
        /// skipped.
        /// </summary>
        private string reEnteredPsw = string.Empty;
        public ChangePasswordCommand(ViewModel vm)
        {
            this.vm = vm;
            Icon = "/belbeDor-ACT-T;component/Images/icon_key_64.png";

            bwChangePassword = new BackgroundWorker();
            bwChangePassword.DoWork += (se, ea) =>
            {
                // The previous IsBusy value is saved so that the finally block puts back the
                // caller's state instead of forcing false.
                bool busyBeforeNovaxAccess = vm.IsBusy;
                vm.IsBusy = true;
                try
                {
                    ErrorsSelrero result = null;
                    List<object> returnList = new List<object>();
                    bool oldPswSet = false;
                    // The target profile must be a GenericTransmitterProfile; otherwise the cast
                    // throws and the completed handler receives the exception in ea.Error.
                    GenericTransmitterProfile.GenericTransmitterProfile tp = (GenericTransmitterProfile.GenericTransmitterProfile)vm.Target.Profile;
                    // An exact type match: the first run passes null and takes the else branch, so
                    // nothing is sent to the device.
                    if (ea.Argument?.GetType() == typeof(T_PswChng))
                    {
                        oldPswSet = vm.DeviceStateInternal.B05_devicePasswordSet;
                        result = tp.Set_0x0500_0x06((T_PswChng)ea.Argument);
                        ea.Result = result;
                    }
                    else
                    {
                        // No device call on this path; the default ErrorsSelrero is later tested
                        // with IsOk to decide whether the dialog opens.
                        oldPswSet = vm.DeviceStateInternal.B05_devicePasswordSet;
                        result = new ErrorsSelrero();
                    }
                    // The order fixes the indexes the completed handler reads: 0 is the result, 1
                    // is oldPswSet, 2 is the original argument.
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
            bwChangePassword.RunWorkerCompleted += (se, ea) =>
            {
                // Cleared before any dialog, so the Execute call further down sets it true again
                // for the send run.
                ChangingPassword = false;
                ((NovaxTarget)vm.Target).ClrBusy();
                PopupService.DismissIndicatorAsync();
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
                // A sent T_PswChng whose answer is anything but ERR_Psw ends here with a report.
                // ERR_Psw falls through to the dialog branch, with the wrong-password flag set.
                if (eaArgument?.GetType() == typeof(T_PswChng) && result.ErrorCodeAsInt != (int)ErrorsProf.ErrProfile.ERR_Psw)
                {
                    if (!result.IsOk)
                    {
                        PopupService.ShowNovaxError(result);
                    }
                    else
                    {
                        Buttons button;
                        // Message choice: an empty NewPsw gives the cleared text; otherwise
                        // oldPswSet picks changed or set. For example, NewPsw "abc" with oldPswSet
                        // false gives TbSetPasswordSucc.
                        PopupService.ShowInfo(InfoKind.Info, null, null, oldPswSet ? CommonResources.Resx.TextRes.TbChangePassword : CommonResources.Resx.TextRes.TbSetPassword, ((T_PswChng)eaArgument).NewPsw == "" ? CommonResources.Resx.TextRes.TbClrPasswordSucc : oldPswSet ? CommonResources.Resx.TextRes.TbChangePasswordSucc : CommonResources.Resx.TextRes.TbSetPasswordSucc, out button);
                    }
                }
                else if (result.IsOk || result.ErrorCodeAsInt == (int)ErrorsProf.ErrProfile.ERR_Psw)
                {
                    T_PswChng psdata = new T_PswChng();
                    // TbPswOff is passed only when a password is already set. The last result's
                    // ERR_Psw state is passed as a bool. On a retry, the previous NewPsw is passed
                    // in; on the first run, the null-conditional yields null.
                    var pdge = PopupService.ShowPasswordChangeDialog(oldPswSet ? CommonResources.Resx.TextRes.TbChangePassword : CommonResources.Resx.TextRes.TbSetPassword, oldPswSet ? CommonResources.Resx.TextRes.TbPswOff : String.Empty, oldPswSet, result.ErrorCodeAsInt == (int)ErrorsProf.ErrProfile.ERR_Psw, T_PswChng.MaxLength, ((T_PswChng)eaArgument)?.NewPsw.ToString(), ref psdata);
                    // A null dialog result or a rejected password ends the flow with no further
                    // run.
                    if (pdge != null && ValidatePsw(psdata.NewPsw))
                    {
                        // A retype is asked only for a non-empty password that differs from the
                        // stored retype. An empty password copies itself, so a clear needs no
                        // retype.
                        if (psdata.NewPsw != string.Empty && reEnteredPsw != psdata.NewPsw)
                        {
                            reEnteredPsw = PopupService.ShowPasswordReenterDialog(CommonResources.Resx.TextRes.TbRetypePassword, CommonResources.Resx.TextRes.TbReEnterPsw, T_PswChng.MaxLength);
                        }
                        else
                        {
                            reEnteredPsw = psdata.NewPsw;
                        }
                        // A null from the retype dialog ends the flow.
                        if (reEnteredPsw != null)
                        {
                            if (String.Compare(reEnteredPsw, psdata.NewPsw) == 0)
                            {
                                // The online condition is checked again before the send run
                                // starts, because dialogs may have been open for a while.
                                if (CanExecute(null))
                                {
                                    Execute(psdata);
                                }
                            }
                            else
                            {
                                Buttons button;
                                PopupService.ShowInfo(InfoKind.Error, null, null, oldPswSet ? CommonResources.Resx.TextRes.TbChangePassword : CommonResources.Resx.TextRes.TbSetPassword, CommonResources.Resx.TextRes.TbReEnterPswWrong, out button);
                            }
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
            // Each call adds another handler, so it is meant to run once, after vm.Target is set.
            vm.Target.PropertyChanged += (se, ea) => { RaiseCanExecuteChanged(vm, se, ea); };
        }

        public override bool CanExecute(object parameter)
        {
            return (this.CanExecuteOnlineCommand(vm));
        }
        public override void Execute(object parameter)
        {
            // Only a fresh flow, started with null, forgets the previous retype; the inner send
            // run keeps it.
            if (parameter == null)
            {
                reEnteredPsw = String.Empty;
            }
            try
            {
                PopupService.ShowIndicatorAsync();
                ChangingPassword = true;
                ((NovaxTarget)vm.Target).SetBusy();
                // If the worker is still running, RunWorkerAsync throws; the catch then releases
                // the target busy flag and the indicator.
                bwChangePassword.RunWorkerAsync(parameter);
            }
            catch (Exception)
            {
                ((NovaxTarget)vm.Target).ClrBusy();
                PopupService.DismissIndicatorAsync();
            }
        }
    }
}
