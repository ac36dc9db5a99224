/*
 * Holds fixed constants for the transmitter device variants: two device GUIDs, the number of
 * values each sensor reports, and per-variant counts of measurands, analog channels, control
 * channels and relays. The nested classes expose the same constant names, so callers pick a
 * variant by choosing the class. The default variant adds a quantity table whose size follows from
 * these counts.
 */
using System;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using static UtilsStandard.MeasSys;

namespace GenericTransmitterProfile
{
    public static class DeviceTypeConstants
    {
        /// <summary>
        /// The quantity table is sized as measurands times this count, e.g. 2 × 4 = 8 entries for
        /// the default variant.
        /// </summary>
        public const Int32 MeasValsPerSensor = 4;
        public const Int32 MaxQuantities = 20;

        public static readonly Guid DEVICEGUID_P_NLINK_ANLG = new Guid("F83FC383-4D44-41B6-BD15-321689DFBFB8");
        public static readonly Guid DEVICEGUID_HD_200 = new Guid("F49A3429-6574-4324-8A5B-1F0C79F413FF");

        public static class Default
        {
            public const Int32 NumberMeasurands = 2;
            public const Int32 NumberAnalChannels = 2;
            public const Int32 NumberCtrlChannels = 2;
            public const Int32 NumberRelays = 0;

            /// <summary>
            /// The initializer must list exactly NumberMeasurands × MeasValsPerSensor (8) items or
            /// the array creation does not compile; the same four-quantity pattern repeats once per
            /// measurand.
            /// </summary>
            public readonly static T_Quantity[] DeviceQuantities = new T_Quantity[NumberMeasurands * MeasValsPerSensor]
            { T_Quantity.q_AtmPress,
              T_Quantity.q_RelPress,
              T_Quantity.q_Temperature,
              T_Quantity.q_Temperature,
              T_Quantity.q_AtmPress,
              T_Quantity.q_RelPress,
              T_Quantity.q_Temperature,
              T_Quantity.q_Temperature
            };

            /// <summary>
            /// Edit limits, one per unit (indexed by T_Unit).
            /// </summary>
            public static readonly T_EditLimits TEditLimits = new T_EditLimits();
        }

        public static class NLinkAnalog
        {
            public const Int32 NumberMeasurands = 2;
            public const Int32 NumberAnalChannels = 2;
            public const Int32 NumberMaxCtrlChannels = 2;
            /// <summary>
            /// This variant has no control channels or relays fitted, although the Max constants
            /// allow two of each.
            /// </summary>
            public const Int32 NumberCtrlChannels = 0;
            public const Int32 NumberMaxRelays = 2;
            public const Int32 NumberRelays = 0;
        } // NLinkAnalog

        public static class NLinkAnalogRL
        {
            public const Int32 NumberMeasurands = 2;
            public const Int32 NumberAnalChannels = 2;
            public const Int32 NumberMaxCtrlChannels = 2;
            /// <summary>
            /// The RL variants match their base variant except that the control channel and relay
            /// counts equal their maximums.
            /// </summary>
            public const Int32 NumberCtrlChannels = 2;
            public const Int32 NumberMaxRelays = 2;
            public const Int32 NumberRelays = 2;
        } // NLinkAnalogRL

        public static class QuantaDat
        {
            public const Int32 NumberMeasurands = 4;
            public const Int32 NumberAnalChannels = 4;
            public const Int32 NumberMaxCtrlChannels = 4;
            public const Int32 NumberCtrlChannels = 0;
            public const Int32 NumberMaxRelays = 2;
            public const Int32 NumberRelays = 0;
        } // QuantaDat

        public static class QuantaDatRL
        {
            public const Int32 NumberMeasurands = 4;
            public const Int32 NumberAnalChannels = 4;
            public const Int32 NumberMaxCtrlChannels = 4;
            public const Int32 NumberCtrlChannels = 4;
            public const Int32 NumberMaxRelays = 2;
            public const Int32 NumberRelays = 2;
        } // QuantaDatRL
    } // DeviceTypeConstants
} // GenericTransmitterProfile
