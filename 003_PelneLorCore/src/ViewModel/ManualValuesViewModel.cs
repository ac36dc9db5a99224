/*
 * Edits manual override values per channel. ManualValuesViewModel creates one
 * ManualValuesChannelViewModel per analog output channel and offers every T_ManValMode value as an
 * override option. Each channel maps its index to a measurand and reads and writes its manual
 * value and unit through Device.LocalData.
 */
using GenericTransmitterProfile;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelneLor.Core.ViewModel
{
    public class ManualValuesChannelViewModel : BaseViewModel
    {
        public GenericTransmitterTypes.T_Measurand Measurand { get; }

        public Model.DeviceBase Device { get; }

        public ManualValuesChannelViewModel(Model.DeviceBase Device, int channelNumber)
        {
            this.Device = Device;
            // The channel index becomes a measurand of the same numeric value, so channel 0 maps
            // to measurand 0. Convert.ToByte throws OverflowException for an index below 0 or
            // above 255.
            this.Measurand = (GenericTransmitterTypes.T_Measurand)Convert.ToByte(channelNumber);

            Title = String.Format("Channel {0}", channelNumber + 1);
        }

        public ManualValuesChannelViewModel() : this(new Model.NLinkAnalog(), 0)
        {

        }

        public double ManVal
        {
            get { return Device.LocalData.GetManVal(Measurand); }
            set
            {
                Device.LocalData.SetManVal(value, Measurand);
                // An empty name refreshes all bindings, so Unit and IsAssigned are read again
                // together with ManVal.
                RaisePropertyChanged(String.Empty);
            }
        }

        public string Unit
        {
            get { return Device.LocalData.GetManValUnitText(Measurand); }
        }

        public bool IsAssigned
        {
            // The measurand is turned back into an int to index Measurands, so each channel index
            // must also be a valid measurand index.
            get { return Device.LocalData.Conf.Measurement.Measurands[Convert.ToInt32(Measurand)].Source != GenericTransmitterTypes.T_Source.s_none; }
        }
    }

    public class ManualValuesViewModel : BaseViewModel
    {
        public Model.DeviceBase Device { get; }

        public List<ManualValuesChannelViewModel> ManValsChannels { get; set; }

        public List<GenericTransmitterTypes.T_ManValMode> OverrideObtions { get; set; }

        public ManualValuesViewModel(Model.DeviceBase Device)
        {
            this.Title = "• Manual Values";
            this.Description = "Defines the values for temporarily or permanently overriding of the channelvalues";

            this.Device = Device;
            ManValsChannels = new List<ManualValuesChannelViewModel>();
            // The channel count follows the analog output channels, not the number of measurands.
            for (int i = 0; i < Device.LocalData.Conf.Analout.Ch.Length; i++)
            {
                this.ManValsChannels.Add(new ManualValuesChannelViewModel(Device, i));
            }

            // Lists every T_ManValMode value, in the order Enum.GetValues returns them, as the
            // override choices.
            OverrideObtions = Enum.GetValues(typeof(GenericTransmitterTypes.T_ManValMode)).Cast<GenericTransmitterTypes.T_ManValMode>().ToList();

            RaisePropertyChanged(String.Empty);
        }
    }
}
