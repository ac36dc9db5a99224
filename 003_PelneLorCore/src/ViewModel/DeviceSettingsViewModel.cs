/*
 * Builds the configuration pages for the current device and the title shown above them. The
 * constructor adds the measurement page first, then analog outputs, manual values, and the
 * control/range and relay outputs pair, each only when the device reports the matching capability.
 * DeviceSettingsViews keeps the pages in that order. When a device exists, the SaveTemplate and
 * Update commands are enabled as well. Without a device the list stays empty, the page properties
 * stay null and the commands are left unchanged.
 */
using CommonResources.Resx;
using GenericTransmitterProfile;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace PelneLor.Core.ViewModel
{
    public class DeviceSettingsViewModel : BaseViewModel, INotifyPropertyChanged
    {
        ViewModel vm;

        public MeasurementViewModel MeasurementVM { get; set; }

        public AnalogOutputsViewModel AnalogOutputsVM { get; set; }

        public ManualValuesViewModel ManualValuesVM { get; set; }

        public ControlRangeViewModel ControlRangeVM { get; set; }

        public RelayOutputsViewModel RelayOutputsVM { get; set; }

        public List<BaseViewModel> DeviceSettingsViews { get; set; }

        public string ConfigurationTitle { get; set; }

        public DeviceSettingsViewModel(ViewModel Vm, string titleExtension = null)
        {
            vm = Vm;
            Title = "DeviceSettingsViewModel";
            DeviceSettingsViews = new List<BaseViewModel>();

            if (vm.Device != null)
            {
                // For example, DeviceName "X", SerialNumber "7" and extension " [t.xml]" give
                // "Configuration (X 7) [t.xml]".
                string title = "Configuration (" + vm.Device.LocalData.DeviceName + " " + vm.Device.LocalData.SerialNumber + ")";
                if (!String.IsNullOrEmpty(titleExtension))
                {
                    title += titleExtension;
                }
                this.ConfigurationTitle = title;
                // The measurement page receives the whole view model, while the other pages
                // receive only the device.
                MeasurementVM = new MeasurementViewModel(vm);
                DeviceSettingsViews.Add(MeasurementVM);

                if (vm.Device.HasAnalogOutputs)
                {
                    AnalogOutputsVM = new AnalogOutputsViewModel(vm.Device);
                    DeviceSettingsViews.Add(AnalogOutputsVM);
                }

                if (vm.Device.HasManualValues)
                {
                    ManualValuesVM = new ManualValuesViewModel(vm.Device);
                    DeviceSettingsViews.Add(ManualValuesVM);
                }

                // One capability flag adds two pages, control/range and relay outputs, in that
                // order.
                if (vm.Device.HasControlChannels)
                {
                    ControlRangeVM = new ControlRangeViewModel(vm.Device);
                    DeviceSettingsViews.Add(ControlRangeVM);

                    RelayOutputsVM = new RelayOutputsViewModel(vm.Device);
                    DeviceSettingsViews.Add(RelayOutputsVM);
                }

                vm.Commands.SaveTemplate.SetCanExecute();
                vm.Commands.Update.SetCanExecute();
            }
        }
    }
}
