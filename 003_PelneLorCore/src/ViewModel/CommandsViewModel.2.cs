/*
 * Three commands switch between three detail panes on the shared target view model: errors,
 * overrides and val-sensor infos. Each Execute flips its own visibility flag and, only when that
 * flag has just turned on, clears the other two flags, so opening one pane closes the others. Each
 * CanExecute returns true.
 */
using CommonResources.Resx;
using GenericTransmitterProfile;
using System.Windows;
using System.Windows.Input;

namespace PelneLor.Core.ViewModel
{
    public class ShowErrorInfosCommand : CommandBase, ICommand
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            Data.AppData.VM.TargetVM.ErrorsViewVisible = !Data.AppData.VM.TargetVM.ErrorsViewVisible;
            // Closing a pane opens no other pane; the other two flags are only cleared when this
            // pane opens.
            if (Data.AppData.VM.TargetVM.ErrorsViewVisible)
            {
                Data.AppData.VM.TargetVM.OverridesViewVisible = false;
                Data.AppData.VM.TargetVM.ValSensorsViewVisible = false;
            }
        }
    }

    public class ShowOverrideInfosCommand : CommandBase, ICommand
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            Data.AppData.VM.TargetVM.OverridesViewVisible = !Data.AppData.VM.TargetVM.OverridesViewVisible;
            if (Data.AppData.VM.TargetVM.OverridesViewVisible)
            {
                Data.AppData.VM.TargetVM.ErrorsViewVisible = false;
                Data.AppData.VM.TargetVM.ValSensorsViewVisible = false;
            }
        }
    }

    public class ShowValSensorInfosCommand : CommandBase, ICommand
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            Data.AppData.VM.TargetVM.ValSensorsViewVisible = !Data.AppData.VM.TargetVM.ValSensorsViewVisible;
            if (Data.AppData.VM.TargetVM.ValSensorsViewVisible)
            {
                Data.AppData.VM.TargetVM.OverridesViewVisible = false;
                Data.AppData.VM.TargetVM.ErrorsViewVisible = false;
            }
        }
    }
}
