/*
 * Holds shared static state and fixed lookup data: the view model and transmitter profile slots,
 * the supported device types, the known sensor models and timing constants.
 */
using SolleFen;
using PelneLor.Core.ViewModel;
using System.Collections.Generic;

namespace PelneLor.Core.Data
{
    public class AppData
    {
        /// <summary>
        /// No initializer, so both stay null until something assigns them.
        /// </summary>
        public static ViewModel.ViewModel VM;
        public static GenericTransmitterProfile.GenericTransmitterProfile Transmitter;

        /// <summary>
        /// The two entries differ in device type and capability (2 and 1), both require capability
        /// 1, and both build their profile through the same factory.
        /// </summary>
        public static readonly List<SupportedDevice> SUPPORTED_DEVICES = new List<SupportedDevice>
        {
            new SupportedDevice(GenericTransmitterProfile.DeviceTypeConstants.DEVICEGUID_P_NLINK_ANLG,"",capability: 2, reqCap: 1, pc: GenericTransmitterProfile.GenericTransmitterProfile.Creater),
            new SupportedDevice(GenericTransmitterProfile.DeviceTypeConstants.DEVICEGUID_HD_200,"",capability: 1, reqCap: 1, pc: GenericTransmitterProfile.GenericTransmitterProfile.Creater)
        };

    }

    public static class Const
    {
        public static List<PelneLor.Core.Model.INSens> KnownNSenses = new List<PelneLor.Core.Model.INSens>
        {
                new PelneLor.Core.Model.NSens_HT(),
                new PelneLor.Core.Model.NSens_T()
        };

        public const int MWSampleInt = 300;

        public const          int InterCharTimeout = 600;

        public const          int AnswerTimeout     = 1000; 
    }

}
