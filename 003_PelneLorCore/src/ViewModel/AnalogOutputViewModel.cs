/*
 * View models for editing the analog outputs in Device.LocalData. AnalogOutputsViewModel creates
 * one channel view model per Conf.Analout.Ch entry and offers every T_aOutSignal value as an
 * option. Each channel's range, fail value and units are read and written through LocalData on
 * every access. Changing the signal tells every channel that all its properties changed, so
 * bindings refresh after a signal change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonResources.Resx;
using PelneLor.Core.Model;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace PelneLor.Core.ViewModel
{
    //AnalogOutputChannelViewModel
    public class AnalogOutputChannelViewModel : BaseViewModel
    {
        //Properties
        public int Channelnumber { get; }
        public DeviceBase Device { get; }

        //Constructor
        public AnalogOutputChannelViewModel(DeviceBase Device, int channelNumber)
        {
            //initialize
            this.Device = Device;
            Channelnumber = channelNumber;

            Title = string.Format("Channel {0}", Channelnumber + 1);
        }

        public AnalogOutputChannelViewModel() : this(new NLinkAnalog(), 0)
        {
           
        }
 
        public double From
        {
            // The bool selects the end of the range: false is From, true is To.
            get { return Device.LocalData.GetAnaRangeVal(Channelnumber, false); }
            set
            {
                Device.LocalData.SetAnaRangeVal(value, Channelnumber, false);
                RaisePropertyChanged(nameof(From));
            }
        }

        public double To
        {
            get { return Device.LocalData.GetAnaRangeVal(Channelnumber, true); }
            set
            {
                Device.LocalData.SetAnaRangeVal(value, Channelnumber, true);
                RaisePropertyChanged(nameof(To));
            }
        }

        public double OnFail
        {
            get { return Device.LocalData.GetOnFail(Channelnumber); }
            set
            {
                Device.LocalData.SetOnFail(value, Channelnumber);
                RaisePropertyChanged(nameof(OnFail));
            }
        }

        public string Unit
        {
            get { return Device.LocalData.GetAOUnitText(Channelnumber); }
        }

        public string SigUnit
        {
            get { return Device.LocalData.GetSignalUnitText(); }
        }

        public bool IsAssigned
        {
            get
            {
                // The channel's analog output source selects a measurand, and the channel counts
                // as assigned when that measurand's Source is not s_none.
                return((Device.LocalData.Conf.Measurement.Measurands[(int)Device.LocalData.GetAnOutSource(Channelnumber)].Source) != T_Source.s_none);
            }
        }
    }

    //AnalogOutpusViewModel
    public class AnalogOutputsViewModel : BaseViewModel
    {
        //Properties
        public DeviceBase Device { get; }
        public List<AnalogOutputChannelViewModel> AnalogChannels { get; set; }
        public List<T_aOutSignal> AOutSignalsObtions { get; set; }

        //Construktor
        public AnalogOutputsViewModel(DeviceBase Device)
        {
            //initialize
            Title = "• Analog Outputs";
            Description = "Analog output scaleing, adjusting and error behaviour";

            this.Device = Device;
            AnalogChannels = new List<AnalogOutputChannelViewModel>();

            // The channel count is fixed when the view model is built, from the configuration's
            // channel array length.
            for (int i = 0; i < Device.LocalData.Conf.Analout.Ch.Length; i++)
            {
                AnalogChannels.Add(new AnalogOutputChannelViewModel(Device, i));
            }

            // Every defined signal value is offered, in enum order.
            AOutSignalsObtions = Enum.GetValues(typeof(T_aOutSignal)).Cast<T_aOutSignal>().ToList<T_aOutSignal>();


            // An empty property name tells listeners that all properties changed.
            RaisePropertyChanged(string.Empty);
        }

        //Properties
        public T_aOutSignal SelectedAOutSignal
        {
            get 
            { 
                return Device.LocalData.Conf.Analout.Signal; 
            }

            set
            {
                // Raises no change for this property itself. Each channel is refreshed with an
                // empty name because its values are read through the device data and the signal
                // choice.
                Device.LocalData.Conf.Analout.Signal = value;

                foreach (AnalogOutputChannelViewModel anaCh in AnalogChannels)
                {
                    anaCh.RaisePropertyChanged(string.Empty);
                }
            }
        }
    }
}
