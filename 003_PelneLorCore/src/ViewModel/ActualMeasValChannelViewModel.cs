/*
 * Read-only view model for one measurement channel. Each getter reads Device.ReadData live for the
 * channel index, so values are never cached. The class raises no change notifications of its own.
 * Sensor-related getters map the channel's measurand Source to a sensor index of Source minus one
 * and return 0 or empty when there is no source.
 */
using System;
using PelneLor.Core.Model;
using CommonResources.Resx;
using UtilsStandard;

namespace PelneLor.Core.ViewModel
{
    public class ActualMeasValChannelViewModel : BaseViewModel
    {
        //properties
        public int Channelnumber { get; }
        public DeviceBase Device { get; }

        public ActualMeasValChannelViewModel(DeviceBase Device, int channelNumber)
        {
            this.Device = Device;
            Channelnumber = channelNumber;

            Title = string.Format("Channel {0}", Channelnumber + 1);
        }

        /// <summary>
        /// Parameterless form builds a fresh NLinkAnalog showing channel 0.
        /// </summary>
        public ActualMeasValChannelViewModel() :this(new NLinkAnalog(), 0)
        {
        }
        
        public double AOutVal
        {
            get
            {
                // For the 0–20 mA and 4–20 mA signal settings, the stored value is scaled by 1000
                // (0.012 becomes 12). Other signals are returned as stored.
                if((Device.ReadData.Conf.Analout.Signal == GenericTransmitterProfile.GenericTransmitterTypes.T_aOutSignal.AOS_0_20mA)
                    || (Device.ReadData.Conf.Analout.Signal == GenericTransmitterProfile.GenericTransmitterTypes.T_aOutSignal.AOS_4_20mA))
                {
                    return Device.ReadData.AOutVals.AoutVals[Channelnumber] * 1000.0f;
                }
                else
                {
                    return Device.ReadData.AOutVals.AoutVals[Channelnumber];
                }
            }
        }

        public bool Valid
        {
            get
            {
                return Device.ReadData.MChnlAll.MeasChannelAll[Channelnumber].Valid;
            }
        }

        public string Unit
        {
            get
            {
                // The channel index is cast to T_Measurand, so channel n takes the unit text of
                // measurand n.
                return Device.ReadData.GetMeasurandUnitText((GenericTransmitterProfile.GenericTransmitterTypes.T_Measurand)Channelnumber);
            }
        }

        public string AUnit
        {
            get
            {
               return Device.ReadData.GetSignalUnitText();
            }
        }

        public int KonfErrorChannel
        {
            get
            {
                return Device.ReadData.DetailedInfo.Errors.KonfErrorChannel[Channelnumber].Flags;
            }
        }

        public int SensError
        {
            get
            {
                // A Source at or below s_none means the channel has no sensor, and the sensor
                // index would be invalid, so 0 is returned instead. Otherwise the sensor index is
                // Source minus one: a Source value of 2 reads SensorError[1].
                if (Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source <= GenericTransmitterProfile.GenericTransmitterTypes.T_Source.s_none)
                {
                    return 0;
                }

                return Device.ReadData.DetailedInfo.Errors.SensorError[(int)Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source - 1].Flags;
            }
        }

        public int SensParam0Error
        {
            get
            {
                if (Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source <= GenericTransmitterProfile.GenericTransmitterTypes.T_Source.s_none)
                {
                    return 0;
                }

                int sensorNumber = (int)Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source - 1;

                // The four SensParamNError getters differ only in the ParamErr index, 0 to 3.
                return Device.ReadData.DetailedInfo.Errors.SensorError[sensorNumber].ParamErr[0].Flags;
            }
        }

        public int SensParam1Error
        {
            get
            {
                if (Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source <= GenericTransmitterProfile.GenericTransmitterTypes.T_Source.s_none)
                {
                    return 0;
                }

                int sensorNumber = (int)Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source - 1;

                return Device.ReadData.DetailedInfo.Errors.SensorError[sensorNumber].ParamErr[1].Flags;
            }
        }

        public int SensParam2Error
        {
            get
            {
                if (Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source <= GenericTransmitterProfile.GenericTransmitterTypes.T_Source.s_none)
                {
                    return 0;
                }
                return Device.ReadData.DetailedInfo.Errors.SensorError[(int)Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source - 1].ParamErr[2].Flags;
            }
        }

        public int SensParam3Error
        {
            get
            {
                if (Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source <= GenericTransmitterProfile.GenericTransmitterTypes.T_Source.s_none)
                {
                    return 0;
                }

                return Device.ReadData.DetailedInfo.Errors.SensorError[(int)Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source - 1].ParamErr[3].Flags;
            }
        }
        
        public GenericTransmitterProfile.GenericTransmitterTypes.T_Source Source
        {
            get
            {
                return Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source;
            }
        }


        public string Serialnumber
        {
            get
            {
                // The short-circuit check computes the slave index only when Source is above
                // s_none. A channel with no source, or whose slave is not Assigned, shows an empty
                // serial.
                if ((Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source <= GenericTransmitterProfile.GenericTransmitterTypes.T_Source.s_none)
                    || (Device.ReadData.SlaveStatesAll.SlaveStatAll[(int)Device.ReadData.Conf.Measurement.Measurands[Channelnumber].Source - 1].SlaveStatCtrl.Assigned == false))
                {
                    return (string.Empty);
                }
                return Device.ReadData.SlaveStatesAll.SlaveStatAll[(int)(Device.ReadData.Conf.Measurement.Measurands[Channelnumber]).Source - 1]?.Serialnumber;
            }
        }
    }
}
