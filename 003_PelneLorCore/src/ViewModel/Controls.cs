/*
 * Exposes each control/range channel of a device for editing. ControlRangeViewModel builds one
 * ControlRangeChannelViewModel per entry of Device.LocalData.CtrlValStorage.CtrlStorage and passes
 * it the zero-based index. Every channel property reads from and writes straight into
 * Device.LocalData, so the device's local data is the single shared state and no values are cached
 * here. Each setter writes first and then raises a change notification so that bound views read
 * the getter again.
 */
using GenericTransmitterProfile;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelneLor.Core.ViewModel
{
    public class ControlRangeChannelViewModel : BaseViewModel
    {
        /// <summary>
        /// Zero-based index used for Conf.Ctrl.Ch and for the control-value accessors of LocalData.
        /// </summary>
        public int Channelnumber { get; }

        public Model.DeviceBase Device { get; }

        /// <summary>
        /// Holds every value of T_ControlMode, in the order Enum.GetValues returns them, as the
        /// choices for SelectedControlMode.
        /// </summary>
        public List<GenericTransmitterTypes.T_ControlMode> ControlModeObtions { get; set; }
        public GenericTransmitterTypes.T_ControlMode SelectedControlMode
        {
            get { return Device.LocalData.Conf.Ctrl.Ch[Channelnumber].Mode; }
            set
            {
                Device.LocalData.Conf.Ctrl.Ch[Channelnumber].Mode = value;
                // IsControlEdit is derived from Mode, so a mode change has to notify it for bound
                // views to update their edit state.
                RaisePropertyChanged("IsControlEdit");
            }
        }

        public ControlRangeChannelViewModel(Model.DeviceBase Device, int channelNumber)
        {
            this.Device = Device;
            Channelnumber = channelNumber;

            // The title is one-based: index 0 becomes "Channel 1".
            Title = String.Format("Channel {0}", Channelnumber + 1);

            ControlModeObtions = Enum.GetValues(typeof(GenericTransmitterTypes.T_ControlMode)).Cast<GenericTransmitterTypes.T_ControlMode>().ToList();
        }

        /// <summary>
        /// Builds an instance without arguments, using a fresh NLinkAnalog device and channel 0.
        /// </summary>
        public ControlRangeChannelViewModel() : this(new Model.NLinkAnalog(), 0)
        {

        }

        public double Setpoint
        {
            // T_CtrlRngParameter picks which value of the channel GetCtrlVal and SetCtrlVal
            // address; ThreshH, ThreshL and Hyst below follow the same pattern with their own
            // selector.
            get { return Device.LocalData.GetCtrlVal(Channelnumber, GenericTransmitterTypes.T_CtrlRngParameter.crp_setpoint); }
            set
            {
                Device.LocalData.SetCtrlVal(value, Channelnumber, GenericTransmitterTypes.T_CtrlRngParameter.crp_setpoint);
                RaisePropertyChanged("Setpoint");
            }
        }

        public double ThreshH
        {
            get { return Device.LocalData.GetCtrlVal(Channelnumber, GenericTransmitterTypes.T_CtrlRngParameter.crp_threshH); }
            set
            {
                Device.LocalData.SetCtrlVal(value, Channelnumber, GenericTransmitterTypes.T_CtrlRngParameter.crp_threshH);
                RaisePropertyChanged("ThreshH");
            }
        }

        public double ThreshL
        {
            get { return Device.LocalData.GetCtrlVal(Channelnumber, GenericTransmitterTypes.T_CtrlRngParameter.crp_threshL); }
            set
            {
                Device.LocalData.SetCtrlVal(value, Channelnumber, GenericTransmitterTypes.T_CtrlRngParameter.crp_threshL);
                RaisePropertyChanged("ThreshL");
            }
        }

        public double Hyst
        {
            get { return Device.LocalData.GetCtrlVal(Channelnumber, GenericTransmitterTypes.T_CtrlRngParameter.crp_hyst); }
            set
            {
                Device.LocalData.SetCtrlVal(value, Channelnumber, GenericTransmitterTypes.T_CtrlRngParameter.crp_hyst);
                RaisePropertyChanged("Hyst");
            }
        }

        public string Unit
        {
            get { return Device.LocalData.GetCtrlRngUnitText(Channelnumber); }
        }

        public bool IsAssigned
        {
            // GetCtrlRngSource gives this channel's source, which is converted to an int and used
            // as an index into Measurands; the channel counts as assigned when that measurand's
            // source is not s_none.
            get { return Device.LocalData.Conf.Measurement.Measurands[Convert.ToInt32(Device.LocalData.GetCtrlRngSource(Channelnumber))].Source != GenericTransmitterTypes.T_Source.s_none; }
        }

        public bool IsControlEdit
        {
            // True only in mode CM_Con; every other mode turns editing off.
            get { return Device.LocalData.Conf.Ctrl.Ch[Channelnumber].Mode == GenericTransmitterTypes.T_ControlMode.CM_Con; }
        }

    }

    public class ControlRangeViewModel : BaseViewModel
    {
        public Model.DeviceBase Device { get; }

        public List<ControlRangeChannelViewModel> CtrlRngChannels { get; set; }

        public ControlRangeViewModel(Model.DeviceBase Device)
        {
            this.Device = Device;
            Title = "• Control/Range";
            Description = "Defines the Values of the control and range channels and the relays behaviour";

            CtrlRngChannels = new List<ControlRangeChannelViewModel>();
            // One channel per control channel that has storage.
            for (int i = 0; i < Device.LocalData.CtrlValStorage.CtrlStorage.Length; i++)
            {
                this.CtrlRngChannels.Add(new ControlRangeChannelViewModel(Device, i));
            }

            // An empty property name tells bindings that all properties may have changed.
            RaisePropertyChanged(String.Empty);
        }
    }
}
