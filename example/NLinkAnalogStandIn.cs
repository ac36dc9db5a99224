using System;
using System.Text;
using BinStructHelperStandard;
using GenericTransmitterProfile;
using PelneLor.Core.Model;
using TransmitterStandIn;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace Example
{
    /// <summary>
    /// A transmitter stand-in filled as an nLink-Analog: the identity objects the scan reads, and the records
    /// that reading device data and the Online poll read, made from the records of PelneLor.Core's NLinkAnalog
    /// (factory defaults); its sensor start-up is finished and it is not yet initialized (no-init flag set).
    /// </summary>
    public class NLinkAnalogStandIn : Transmitter
    {
        readonly Encoding w = Encoding.GetEncoding(1252);

        /// <param name="guid">Device type; by default the nLink-Analog's.</param>
        public NLinkAnalogStandIn(string serialNumber = "NA-20117", Guid? guid = null)
        {
            Set(0x0001, 0, w.GetBytes("NLA"));                                 // device id
            Set(0x0001, 1, w.GetBytes("1.04"));                                // software version
            Set(0x0001, 2, new T_GUID { GUID = guid ?? DeviceTypeConstants.DEVICEGUID_P_NLINK_ANLG }.ToByteBuff());
            Set(0x0001, 3, w.GetBytes("nLink-Analog"));                        // marketing name
            Set(0x0002, 0, BitConverter.GetBytes((ushort)3));                  // profile capability (3: manual value mode too)
            Set(0x0002, 1, BitConverter.GetBytes((ushort)1));                  // required master capability
            NoInit = true;
            SetSerialNumber(serialNumber);
            Set(0x0300, 1, new byte[] { 0 });                                  // member serial number: the plain variant
            Set(0x0300, 2, new byte[] { 2 });                                  // hardware level
            Set(0x0600, 1, new T_DeviceStateFlags { Flags = (ushort)(T_DeviceStateEnum.sensorPowered | T_DeviceStateEnum.SensorStartupFinished) }.ToByteBuff());
            var data = new NLinkAnalog().ReadData;
            Set(0x0700, 3, data.Conf.ToByteBuff());
            Set(0x0700, 0, data.AnaValStorage.ToByteBuff());
            Set(0x0700, 1, data.ManValStorage.ToByteBuff());
            Set(0x0600, 0, data.SlaveStatesAll.ToByteBuff());
            Set(0x0600, 2, data.DetailedInfo.ToByteBuff());
            Set(0x0500, 8, new[] { (byte)T_ManValMode.MV_NO });
            Set(0x0800, 0, data.EEPStatus.ToByteBuff());
            // Measurand 1 is relative humidity in %, measurand 2 temperature in °C; the outputs 4..20 mA over 0..100 % and -20..80 °C.
            SetLiveValues(new[] { 45.3f, 22.8f }, new[] { 0.011248f, 0.010848f });
        }

        /// <summary>The no-init flag (0x0004/0): set by a device not yet initialized, cleared when the tool has read it.</summary>
        public bool NoInit
        {
            get => Get(0x0004, 0)[0] != 0;
            set => Set(0x0004, 0, new[] { (byte)(value ? 1 : 0) });
        }

        public void SetSerialNumber(string serialNumber) => Set(0x0300, 0, new STRf(20, w) { Value = serialNumber }.ToByteBuff());

        /// <summary>Live values: the last measured values (0x0200/0x80), all valid, and the analog outputs in A (0x0210/0).</summary>
        public void SetLiveValues(float[] measured, float[] analogOutputs)
        {
            var m = new T_MChnlAll(measured.Length);
            for (int i = 0; i < measured.Length; i++)
            {
                m.MeasChannelAll[i].OutVal = measured[i];
                m.MeasChannelAll[i].Valid = true;
            }
            Set(0x0200, 0x80, m.ToByteBuff());
            Set(0x0210, 0, new T_AoutVals(analogOutputs.Length) { AoutVals = analogOutputs }.ToByteBuff());
        }
    }
}
