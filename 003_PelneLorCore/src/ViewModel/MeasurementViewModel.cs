/*
 * Builds the measurement settings page model from the view model's device. It creates one
 * sensor-assignment item per slave state and one channel item per configured measurand, and gives
 * each its list index as its number. The replacement-mode choices are taken from the T_replaceMode
 * enum. The absolute-pressure setting reads and writes the device's local configuration directly.
 */
using System;
using System.Collections.Generic;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static PelneLor.Core.Data.Const;
using PelneLor.Core.Model;
using PelneLor.Core.Data;
using PelneLor.Core.ViewModel;
using UtilsStandard;

namespace PelneLor.Core.ViewModel
{
    public class MeasurementViewModel : BaseViewModel
    {
        public List<SensorAssignmentItemViewModel> MeasurementPoints { get; set; }
        public List<T_replaceMode> SensorReplacementModeOptions { get; set; }
        public List<MeasurementChannelViewModel> MeasurementChannels { get; set; }
        public ViewModel ViewModel { get; }
        public MeasurementViewModel(ViewModel Vm)
        {
            Title = "• Measurement";
            Description = "Sensor to measpoint assigning and measurement parameter settings";
            ViewModel = Vm;
            MeasurementPoints = new List<SensorAssignmentItemViewModel>();
            // i becomes each item's measpoint number, so the order of SlaveStatAll decides which
            // item maps to which slave state.
            int i = 0;
            foreach (T_SlaveStat slaveDevice in ViewModel?.Device.LocalData.SlaveStatesAll.SlaveStatAll)
            {
                MeasurementPoints.Add(new SensorAssignmentItemViewModel(ViewModel.Device, i++));

            }

            SensorReplacementModeOptions = new List<T_replaceMode>((T_replaceMode[])(Enum.GetValues(typeof(T_replaceMode))));

            // The current mode is kept aside while enum value 0 is dropped from the choices, and
            // is then written back to the configuration.
            var repMode = ViewModel.Device.LocalData.Conf.ReplaceMode;
            {
                SensorReplacementModeOptions.Remove((T_replaceMode)0);
                ViewModel.Device.LocalData.Conf.ReplaceMode = repMode;
            }

            MeasurementChannels = new List<MeasurementChannelViewModel>();
            // Reset so that channel numbers start at 0 again and match each measurand's index.
            i = 0;
            foreach (T_MeasurandSet ms in ViewModel?.Device.LocalData.Conf.Measurement.Measurands)
            {
                MeasurementChannels.Add(new MeasurementChannelViewModel(ViewModel.Device, i++));
            }
            // An empty property name tells listeners that every property may have changed.
            RaisePropertyChanged(string.Empty);
        }
        public double AbsPressC
        {
            get => ViewModel.Device.LocalData.Conf.Measurement.AbsPressC;
            set
            {
                ViewModel.Device.LocalData.Conf.Measurement.AbsPressC = value;
                RaisePropertyChanged("AbsPressC");
            }
        }
    }
}
