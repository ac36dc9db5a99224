/*
 * Loads and saves device configuration templates as XML and provides an update command that only
 * shows a message. LoadTemplateCommand takes a path string, a Stream or nothing, in which case it
 * asks for a file. It deserializes a Data.DeviceData and then either creates a device from the
 * template's guid and sub ID or, when a device already exists, asks before replacing its local
 * data. Both paths end with a new DeviceSettingsViewModel. SaveTemplateCommand writes
 * Device.LocalData to a file chosen in a save dialog and stays disabled until SetCanExecute is
 * called. UpdateCommand enables itself in its constructor.
 */
using CommonResources.Resx;
using static PelneLor.Core.HardwareAbstract;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using UtilsStandard;

namespace PelneLor.Core.ViewModel
{
    public class LoadTemplateCommand : CommandBase, ICommand
    {
        private ViewModel vm;

        public LoadTemplateCommand(ViewModel vm)
        {
            Icon = "/belbeDor-ACT-T;component/Images/icon_open_64.png";
            this.vm = vm;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Starts as BtnCancel so that the replace step further down runs only when result
            // becomes BtnYes, either through the new-device path or through the user's answer.
            Buttons result = Buttons.BtnCancel;
            string filename = null;

            if (parameter is string)
            {
                filename = (string)parameter;
            }
            // An empty string is treated like no parameter, and the open dialog is shown unless
            // the parameter is a Stream.
            if (string.IsNullOrEmpty(filename))
            {
                if (!(parameter is Stream))
                {
                    filename = PopupService.ShowFileOpenDialog(TextRes.FileFilterTemplate);
                }
            }
            // Without a filename and without a stream there is nothing to read, so the command
            // does nothing.
            if ((filename != null) || parameter is Stream)
            {
                try
                {
                    Data.DeviceData newData = null;
                    bool retVal = false;
                    if (parameter is Stream)
                    {
                        retVal = ReadDataFromStream(out newData, (Stream)parameter);
                    }
                    else
                    {
                        retVal = ReadDataFromFile(out newData, filename);
                    }
                    if (retVal && (newData != null))
                    {
                        // Without a device, one is created from the template's DeviceGuid and
                        // DeviceSubID and no question is asked.
                        if (vm.Device == null)
                        {
                            vm.Device = Model.DeviceBase.GetNewDevice(vm.Device, newData.DeviceGuid, newData.DeviceSubID);
                            vm.Device.InitLocalData(newData);
                            // For a Stream parameter, filename is null and Path.GetFileName(null)
                            // returns null, so the title extension becomes " []".
                            vm.DeviceSettingsVM = new DeviceSettingsViewModel(vm, " [" + Path.GetFileName(filename) + "]");
                            // Setting BtnYes here also lets the block below run, which calls
                            // InitLocalData again and builds the settings view model once more for
                            // the new device.
                            result = Buttons.BtnYes;
                        }
                        else
                        {
                            // With an existing device, only a BtnYes answer replaces its local
                            // configuration; the device object itself is kept and not created
                            // again from the template's guid.
                            PopupService.ShowInfo(InfoKind.Question, null, Buttons.BtnNo, Path.GetFileName(filename), "Load configuration and discard local configuration?", out result);
                        }

                        if (result == Buttons.BtnYes)
                        {
                            vm.Device.InitLocalData(newData);
                            vm.DeviceSettingsVM = new DeviceSettingsViewModel(vm, " [" + Path.GetFileName(filename) + "]");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from reading, from device creation or from building the view
                    // models are shown with their full text.
                    PopupService.ShowSimplePopup(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Returns true only when deserialization did not throw; the finally block assigns the out
        /// value on every path, so it is null after a failure. The stream is read but not closed
        /// here.
        /// </summary>
        private bool ReadDataFromStream(out Data.DeviceData newData, Stream stream)
        {
            bool retVal = false;
            Data.DeviceData rawData = null;
            try
            {
                rawData = DataStorageSimple.ReadObjFromXML<Data.DeviceData>(stream);
                retVal = true;
            }
            catch (Exception ex)
            {
                PopupService.ShowSimplePopup(ex.ToString());
            }
            finally
            {
                newData = rawData;
            }

            return retVal;
        }

        /// <summary>
        /// The using block closes the file before the method returns, whether reading succeeded or
        /// not.
        /// </summary>
        private bool ReadDataFromFile(out Data.DeviceData newData, string filename)
        {
            bool retVal = false;
            Data.DeviceData rawData = null;
            try
            {
                using (FileStream fs = File.OpenRead(filename))
                {
                    rawData = DataStorageSimple.ReadObjFromXML<Data.DeviceData>(fs);
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                PopupService.ShowSimplePopup(ex.ToString());
            }
            finally
            {
                newData = rawData;
            }

            return retVal;
        }
    }

    public class SaveTemplateCommand : CommandBase, ICommand
    {
        private ViewModel vm;
        /// <summary>
        /// Starts false, so saving stays disabled until SetCanExecute is called.
        /// </summary>
        bool canExecute;

        public SaveTemplateCommand(ViewModel vm)
        {
            Icon = "/belbeDor-ACT-T;component/Images/icon_save_64.png";
            this.vm = vm;
            canExecute = false;
        }

        public void SetCanExecute()
        {
            canExecute = true;
            // Tells command sources to ask CanExecute again, so bound buttons become enabled.
            RaiseCanExecuteChanged(vm, this, EventArgs.Empty);
        }

        public override bool CanExecute(object parameter)
        {
            return canExecute;
        }

        public override void Execute(object parameter)
        {
            // A null filename from the dialog skips saving.
            string filename = PopupService.ShowFileSaveDialog(TextRes.FileFilterTemplate);
            if (filename != null)
            {
                try
                {
                    // SetCanExecute is called from DeviceSettingsViewModel only when vm.Device is
                    // set, so the device is expected here; any exception from writing is shown as
                    // a popup.
                    DataStorageSimple.StoreObjToXML(filename, vm.Device.LocalData);
                }
                catch (Exception ex)
                {
                    PopupService.ShowSimplePopup(ex.ToString());
                }
            }
        }
    }

    public class UpdateCommand : CommandBase, ICommand
    {
        private ViewModel vm;
        bool canExecute;

        public UpdateCommand(ViewModel vm)
        {
            Icon = "/belbeDor-ACT-T;component/Images/icon_update_64.png";
            this.vm = vm;
            // Unlike SaveTemplateCommand, this command is enabled as soon as it is constructed.
            this.SetCanExecute();
        }

        public void SetCanExecute()
        {
            canExecute = true;
            RaiseCanExecuteChanged(vm, this, EventArgs.Empty);
        }

        public override bool CanExecute(object parameter)
        {
            return canExecute;
        }

        public override void Execute(object parameter)
        {
            Buttons result;
            PopupService.ShowInfo(InfoKind.Info, null, null, null, "This function is not implemented yet. Please use belbeDor-UPD V1.02 or newer for updating the device.", out result);
        }
    }

}
