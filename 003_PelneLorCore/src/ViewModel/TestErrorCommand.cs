/*
 * Produces a test error and shows it in the error popup. Execute shows a busy indicator, marks the
 * target busy and starts a BackgroundWorker. DoWork wraps a new ErrorsProf built with NoProtocol
 * in a list as its result. RunWorkerCompleted dismisses the indicator, clears the busy state,
 * casts the first list entry to SolleFen.ErrorsSelrero and shows it. If starting the worker
 * throws, for instance because it is still running, the busy state and the indicator are undone at
 * once.
 */
using CommonResources.Resx;
using GenericTransmitterProfile;
using static PelneLor.Core.HardwareAbstract;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace PelneLor.Core.ViewModel
{
    public class TestErrorCommand : CommandBase, ICommand
    {
        private ViewModel vm;
        private string reEnteredPsw = string.Empty;
        private BackgroundWorker bwLockUnlock;

        public TestErrorCommand(ViewModel vm)
        {
            this.vm = vm;
            bwLockUnlock = new BackgroundWorker();
            bwLockUnlock.DoWork += (se, ea) =>
            {
                // The previous IsBusy value is restored after the error object is built, so a busy
                // state that was already set stays in place.
                bool oldIsBusyVal = vm.IsBusy;
                vm.IsBusy = true;
                GenericTransmitterProfile.ErrorsProf errProf = new ErrorsProf(ErrorsProf.ErrProfile.NoProtocol);
                List<object> li = new List<object>();
                li.Add(errProf);
                // The completed handler reads index 0 of this list, so the error object has to
                // stay first.
                ea.Result = li;
                vm.IsBusy = oldIsBusyVal;
            };
            bwLockUnlock.RunWorkerCompleted += (se, ea) =>
            {
                PopupService.DismissIndicatorAsync();
                ((Model.NovaxTarget)vm.Target).ClrBusy();
                SolleFen.ErrorsSelrero err = (SolleFen.ErrorsSelrero)((List<object>)ea.Result)[0];

                PopupService.ShowNovaxError(err);
            };
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            if (parameter == null)
            {
                reEnteredPsw = string.Empty;
            }
            PopupService.ShowIndicatorAsync();
            try
            {
                ((Model.NovaxTarget)vm.Target).SetBusy();
                // The parameter becomes the worker argument; RunWorkerAsync throws
                // InvalidOperationException while the worker is still busy.
                bwLockUnlock.RunWorkerAsync(parameter);
            }
            catch (Exception)
            {
                ((Model.NovaxTarget)vm.Target).ClrBusy();
                // Undoes the SetBusy call and the indicator when the worker could not be started,
                // because RunWorkerCompleted will not run in that case.
                PopupService.DismissIndicatorAsync();
            }
        }
    }
}
