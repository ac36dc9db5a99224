/*
 * Describes a transmitter's binary records as nested types. The byte- and ushort-backed enums code
 * single fields, and the BinStructBase classes hold configuration, measurement values, sensor and
 * slave status, password changes, control blocks and info bit fields. Every class creates its
 * members in its constructor through TypeHelper.RegNewProperty, in a set order, and its properties
 * only convert between plain .NET values and those registered wrappers. Nested records are
 * replaced through TypeHelper.ReRegProperty, and the property keeps the object that call returns.
 * Classes with repeated elements take a count in one constructor and build their BinStructArray
 * with the fixed flag; a parameterless constructor builds a flexible or default-sized array.
 * T_conf, T_InfoErrors and T_DetailedInfo pass their counts down to the containers they compose.
 */
using System;
using UtilsStandard;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq;
using BinStructHelperStandard;
using System.Text;

namespace GenericTransmitterProfile
{
    /// <summary>
    /// Outer BinStructBase that holds the nested enums and record classes; it declares no fields of
    /// its own, so code names the records as GenericTransmitterTypes.T_conf and so on.
    /// </summary>
    public class GenericTransmitterTypes : BinStructBase
    {

        #region Enums ===================================

        /// <summary>
        /// Byte-coded sub-IDs for one device family, values 0 to 2, each with its Description text;
        /// renumbering a member changes what a stored byte decodes to.
        /// </summary>
        public enum T_DeviceSubIDQD : byte
        {
            [Description("QuantaDat")]
            dsid_Qd = 0,
            [Description("QuantaDat-RL")]
            dsid_QdRl = 1,
            [Description("Cylatec HTT-V/H M2")]
            dsid_QdCylatec = 2,
        }


        /// <summary>
        /// Sub-ID codes 0 to 3 for a second device family; the members pair EC and IP variants with
        /// and without the RL suffix.
        /// </summary>
        public enum T_DeviceSubIDNLA : byte
        {
            [Description("nLink-Analog EC")]
            dsid_Ec = 0,
            [Description("nLink-Analog-RL EC")]
            dsid_RlEc = 1,
            [Description("nLink-Analog IP")]
            dsid_Ip = 2,
            [Description("nLink-Analog-RL IP")]
            dsid_RlIp = 3,
        }

        /// <summary>
        /// Selects what drives a relay channel through T_RelayChannel.ChLink, stored as one byte
        /// with codes 0 to 10. Identifiers count control/range channels from 0, while the
        /// Description text counts from 1.
        /// </summary>
        public enum T_ChannelLink : byte
        {
            [Description("None (Off)")]
            CL_NONE = 0,

            /// <summary>
            /// Value 1, not 0, because 0 is CL_NONE; each CL_CTRLn therefore has the value n + 1,
            /// so CL_CTRL3 is 4 and carries the Description text Ctrl/Rng 4.
            /// </summary>
            [Description("Ctrl/Rng 1")]
            CL_CTRL0 = 1,

            [Description("Ctrl/Rng 2")]
            CL_CTRL1 = 2,

            [Description("Ctrl/Rng 3")]
            CL_CTRL2 = 3,

            [Description("Ctrl/Rng 4")]
            CL_CTRL3 = 4,

            /// <summary>
            /// Codes 5 to 8 combine pairs of channels: 5 and 6 join channels 1 and 2 by AND and OR,
            /// and 7 and 8 do the same for channels 3 and 4.
            /// </summary>
            [Description("Ctrl/Rng 1and2")]
            CL_CTRL0AND1 = 5,

            [Description("Ctrl/Rng 1or2")]
            CL_CTRL0OR1 = 6,

            [Description("Ctrl/Rng 3and4")]
            CL_CTRL2AND3 = 7,

            [Description("Ctrl/Rng 3or4")]
            CL_CTRL2OR3 = 8,

            /// <summary>
            /// The last two codes follow the error state and the OK state named in their
            /// Description text, not a control/range channel.
            /// </summary>
            [Description("On Error")]
            CL_SYSERR = 9,

            [Description("On System OK")]
            CL_SYSOK = 10
        }


        /// <summary>
        /// Mode byte of a control/alarm channel, held in T_CtrlAlChannel.Mode: 0 for control, 1 for
        /// range.
        /// </summary>
        public enum T_ControlMode : byte
        {
            [Description("Control")]
            CM_Con = 0,

            [Description("Range")]
            CM_Ran = 1
        }


        /// <summary>
        /// Unlike the other enums it has no byte base type, so it is int-backed, and no class in
        /// this file stores it as a field. Its four members carry the names of the four arrays of
        /// T_Ctrl_Val_Storage, in the same order.
        /// </summary>
        public enum T_CtrlRngParameter
        {
            crp_setpoint = 0,
            crp_threshL = 1,
            crp_threshH = 2,
            crp_hyst = 3
        }



        /// <summary>
        /// Bit flags of the 16-bit device state word. Each member is a single bit, from 0x0001 (bit
        /// 0) to 0x0400 (bit 10), and each bit index matches the one T_DeviceStateFlags tests. A
        /// value of 0x0060 therefore means devicePasswordSet and deviceLocked together.
        /// </summary>
        [Flags]
        public enum T_DeviceStateEnum : ushort
        {
            /// <summary>
            /// Zero means no bit is set; Enum.HasFlag(none) is true for every value, so a test for
            /// an empty word has to compare with == none.
            /// </summary>
            [Description("none")]
            none = 0x0000,

            [Description("Sensor powered")]
            sensorPowered = 0x0001,

            [Description("Searching sensors")]
            searchingSensors = 0x0002,

            [Description("Deploying addresses")]
            deployaAdresses = 0x0004,

            [Description("Sensor startup finished")]
            SensorStartupFinished = 0x0008,

            [Description("Sensor to confirm")]
            sensorToConfirm = 0x0010,

            [Description("Password present")]
            devicePasswordSet = 0x0020,

            [Description("Device locked")]
            deviceLocked = 0x0040,

            [Description("powered by RF")]
            deviceRfPowered = 0x0080,

            [Description("powered by Uin")]
            deviceUinPowered = 0x0100,

            [Description("powered by PRG")]
            devicePrgPowered = 0x0200,

            [Description("powered by NBus")]
            deviceSPowered = 0x0400,
        }


        /// <summary>
        /// Not a raw bit: T_DeviceStateFlags.LockState derives one of these three codes from the
        /// password-set and locked bits.
        /// </summary>
        public enum T_LockState : byte
        {
            [Description("No Lock")]
            nolock = 0,

            [Description("Locked")]
            locked = 1,

            [Description("Unlocked")]
            unlocked = 2
        }

        /// <summary>
        /// Byte codes 0 to 2; according to its Description text, the third code limits the yes
        /// state to ten minutes.
        /// </summary>
        public enum T_ManValMode : byte
        {
            [Description("No")]
            MV_NO = 0,

            [Description("Yes")]
            MV_YES = 1,

            [Description("Yes, for 10 minutes")]
            MV_YESTimeOut = 2
        }


        /// <summary>
        /// Index of one of four measurands, 0 to 3. Analog and control channels store this
        /// (T_AnalChannel.Source, T_CtrlAlChannel.Source), whereas T_MeasurandSet.Source uses the
        /// wider T_Source.
        /// </summary>
        public enum T_Measurand : byte
        {
            m_Measurand_1 = 0,
            m_Measurand_2 = 1,
            m_Measurand_3 = 2,
            m_Measurand_4 = 3
        }


        /// <summary>
        /// Relay override codes 0 to 4: automatic, forced off, forced on, and forced off or on for
        /// ten minutes, according to the Description text.
        /// </summary>
        public enum T_RelOver : byte
        {
            [Description("Automatic")]
            RO_AUT = 0,

            [Description("Off")]
            RO_OFF = 1,

            [Description("On")]
            RO_ON = 2,

            [Description("Off, for 10 min")]
            RO_OFF10min = 3,

            [Description("On, for 10 min")]
            RO_ON10min = 4
        }

        /// <summary>
        /// Sensor type codes. After st_HT__CS = 0x83 the members have no explicit value, so C#
        /// numbers them on: GT_shield is 0x84, NSen_H 0x85, and so on up to Sensor_HT_CO2 at 0x8A.
        /// Inserting a member in that tail shifts every later code and changes how stored bytes
        /// decode.
        /// </summary>
        public enum T_SType : byte
        {
            /// <summary>
            /// The two general codes sit at 0 and 1, while the typed sensor codes start at 0x80,
            /// leaving the values between unused by this enum.
            /// </summary>
            st_None = 0x00,
            st_Unknown = 0x01,
            st_HT__XX = 0x80,
            st_T___XX = 0x81,
            st_AW__XX = 0x82,
            st_HT__CS = 0x83,
            GT_shield,
            NSen_H,
            NSen_HTP,
            NSens_DP,
            NSens_T2,
            Sensor_T_HT_batt,
            Sensor_HT_CO2
        }



        /// <summary>
        /// State codes 0 to 6 of one sensor, held in T_SlaveStatCtrl.SensorState.
        /// </summary>
        public enum T_SensorState : byte
        {
            ss_Unknown = 0,
            ss_NotFound = 1,
            ss_ReadError = 2,
            ss_ManRead = 3,
            ss_SensorReady = 4,
            ss_CompErr = 5,   // not compatible
            ss_Reconnect = 6
        }


        /// <summary>
        /// Measurand source codes. No member has an explicit value, so they run from 0 to 11 in
        /// declaration order: s_none 0, s_MeasPoint_A to s_MeasPoint_D 1 to 4, s_Sensor_E 5,
        /// s_Means 6, s_H_T_ExtAB 7, s_H_T_ExtCD 8, s_MeasPoint_B_A 9, s_End 10 and s_slave 11.
        /// Adding or moving a member renumbers everything after it.
        /// </summary>
        public enum T_Source : byte
        {
            [Description("None")]
            s_none,

            [Description("Meas. Point A")]
            s_MeasPoint_A,

            [Description("Meas. Point B")]
            s_MeasPoint_B,

            [Description("Meas. Point C")]
            s_MeasPoint_C,

            [Description("Meas. Point D")]
            s_MeasPoint_D,

            s_Sensor_E,

            s_Means,

            s_H_T_ExtAB,

            s_H_T_ExtCD,

            [Description("Meas. Point B-A")]
            s_MeasPoint_B_A,

            /// <summary>
            /// s_slave comes after s_End, at 11, so a loop that stops at s_End leaves s_slave out.
            /// </summary>
            s_End,

            s_slave
        }


        /// <summary>
        /// Output signal range of the analog outputs, stored once for all channels in
        /// T_AnalOut.Signal. Per the Description text, codes 0 and 1 are current ranges and codes 2
        /// and 3 are voltage ranges.
        /// </summary>
        public enum T_aOutSignal : byte
        {
            [Description("0..20mA")]
            AOS_0_20mA = 0,

            [Description("4..20mA")]
            AOS_4_20mA = 1,

            [Description("0..10V")]
            AOS_0_10V = 2,

            [Description("2..10V")]
            AOS_2_10V = 3
        }

        /// <summary>
        /// Codes 0 to 2, held as one byte in T_conf.ReplaceMode.
        /// </summary>
        public enum T_replaceMode : byte
        {
            [Description("Confirmation")]
            rm_confirm = 0,

            [Description("Manual")]
            rm_manual = 1,

            [Description("Automatic")]
            rm_auto = 2
        }

        #endregion ------------------------------------------------------

        /// <summary>
        /// Settings of one measurand: source, quantity and unit. A 2-byte reserve is registered
        /// after Source and a 4-byte reserve at the end. Only Source raises a change notification;
        /// Quantity and Unit change silently.
        /// </summary>
        public class T_MeasurandSet : BinStructBase
        {
            private Numeric<T_Source> source;
            private NumericArray<byte> reserve1;
            private Numeric<MeasSys.T_Quantity> quantity;
            private Numeric<MeasSys.T_Unit> unit;
            private NumericArray<byte> reserve2;

            public T_MeasurandSet() : base()
            {
                // Registration order is Source, Reserve1, Quantity, Unit, Reserve2. The calls, not
                // the field declarations, set the sequence the helper receives, so moving a call
                // moves that member.
                this.source = TypeHelper.RegNewProperty<Numeric<T_Source>>("Source");
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>(2), "Reserve1");

                this.quantity = TypeHelper.RegNewProperty<Numeric<MeasSys.T_Quantity>>("Quantity");
                this.unit = TypeHelper.RegNewProperty<Numeric<MeasSys.T_Unit>>("Unit");

                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>(4), "Reserve2");
            }


            /// <summary>
            /// The setter writes the wrapped value first and then raises PropertyChanged for
            /// Source, so listeners that read the property in the handler see the new value.
            /// </summary>
            public T_Source Source
            {
                get { return this.source.Value; }
                set
                {
                    this.source.Value = value;
                    this.RaisePropertyChanged("Source");
                }
            }


            /// <summary>
            /// Private, so other classes cannot reach the two reserve bytes and XmlSerializer,
            /// which only handles public properties, does not write them; they still take part in
            /// the registered struct.
            /// </summary>
            private byte[] Reserve1
            {
                get { return this.reserve1.ToArray(); }
                set { this.reserve1.FromArray (value); }
            }


            /// <summary>
            /// Quantity and Unit pass the enum value unchanged between caller and wrapper and raise
            /// no notification, unlike Source.
            /// </summary>
            public MeasSys.T_Quantity Quantity
            {
                get { return this.quantity.Value; }
                set { this.quantity.Value = value; }
            }


            public MeasSys.T_Unit Unit
            {
                get { return this.unit.Value; }
                set { this.unit.Value = value; }
            }


            private byte[] Reserve2
            {
                get { return this.reserve2.ToArray(); }
                set { this.reserve2.FromArray (value); }
            }

        } // T_MeasurandSet


        /// <summary>
        /// Measurement block: an array of T_MeasurandSet, one float pressure value and two reserve
        /// blocks of 6 and 4 bytes. The float is exposed as a double rounded to two decimals. It is
        /// kept inside a range whose bounds are properties of their own.
        /// </summary>
        public class T_Measurement : BinStructBase
        {
            private BinStructArray<T_MeasurandSet> measurands;
            private Numeric<float> absPressC;

            private NumericArray<byte> reserve1;

            private NumericArray<byte> reserve2;


            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_Measurement(int measurs) : base()
            {
                // Passing true with the count makes the measurand array fixed in length; the
                // parameterless constructor below passes 0 without the flag instead.
                this.measurands = TypeHelper.RegNewProperty<BinStructArray<T_MeasurandSet>>(
                    new BinStructArray<T_MeasurandSet>(measurs, true), "Measurands");


                // This Numeric<float> carries its own Range; AbsPressC, AbsPressCMax and
                // AbsPressCMin all read and write that single Range object.
                this.absPressC = TypeHelper.RegNewProperty<Numeric<float>>("AbsPressC");

                // Reserves
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>(6), "Reserve1");

                // Reserves
                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>(4), "Reserve2");

            } // constructor


            // This constructor is used if the element count is flexible, e.g. in a dynamic list.
            public T_Measurement() : base()
            {
                // Starts with zero measurands, so the length comes from whatever array is later
                // assigned through Measurands.
                this.measurands = TypeHelper.RegNewProperty<BinStructArray<T_MeasurandSet>>(
                    new BinStructArray<T_MeasurandSet>(0), "Measurands");


                this.absPressC = TypeHelper.RegNewProperty<Numeric<float>>("AbsPressC");

                // Reserves
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>(6), "Reserve1");

                // Reserves
                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>(4), "Reserve2");

            } // constructor 2


            /// <summary>
            /// The getter returns the elements through ToArray, and the setter hands a whole array
            /// to FromArray. To change one measurand, edit the array and assign it back through
            /// this property.
            /// </summary>
            public T_MeasurandSet[] Measurands
            {
                get { return this.measurands.ToArray(); }
                set
                {
                    this.measurands.FromArray (value);
                }
            }


            /// <summary>
            /// Get rounds the stored float to two decimals, away from zero. Set limits the value to
            /// Range.MinVal..Range.MaxVal through Ranges.Limit, rounds to two decimals, narrows to
            /// float and raises AbsPressC. With a range of 0 to 2000, setting 2100.456 stores 2000
            /// and setting 1013.257 stores 1013.26. The float cast can leave a tiny binary
            /// remainder, which the getter's rounding hides.
            /// </summary>
            public double AbsPressC
            {
                get { return Math.Round(this.absPressC.Value, 2, MidpointRounding.AwayFromZero); }
                set
                {
                    this.absPressC.Value = (float)Math.Round(Ranges.Limit(value, 
                        this.absPressC.Range.MinVal, this.absPressC.Range.MaxVal), 2, 
                        MidpointRounding.AwayFromZero);
                    this.RaisePropertyChanged("AbsPressC");
                }
            }

            /// <summary>
            /// The getter returns the range maximum rounded to two decimals. The setter must write
            /// the bound before the self-assignment of AbsPressC, because only then does the clamp
            /// see the new limit. For example, a stored 1500 with a new maximum of 1000 becomes
            /// 1000; the AbsPressC notification fires before the AbsPressCMax one.
            /// </summary>
            public double AbsPressCMax
            {
                get { return Math.Round(absPressC.Range.MaxVal, 2, MidpointRounding.AwayFromZero); }
                set
                {
                    absPressC.Range.MaxVal = (float)value;
                    this.AbsPressC = this.AbsPressC; // AbsPressC has to be within the range !!
                    this.RaisePropertyChanged("AbsPressCMax");
                }
            }

            /// <summary>
            /// Mirror of AbsPressCMax for the lower bound: a stored 5 with a new minimum of 10 is
            /// raised to 10 by the self-assignment. Neither setter checks that the minimum stays
            /// below the maximum.
            /// </summary>
            public double AbsPressCMin
            {
                get { return Math.Round(absPressC.Range.MinVal, 2, MidpointRounding.AwayFromZero); }
                set
                {
                    absPressC.Range.MinVal = (float)value;
                    this.AbsPressC = this.AbsPressC; // AbsPressC has to be within the range !!
                    this.RaisePropertyChanged("AbsPressCMin");
                }
            }


            /// <summary>
            /// XmlIgnore keeps XmlSerializer from writing these public reserve bytes. The ?. in the
            /// getter returns null instead of throwing when the field is null.
            /// </summary>
            [XmlIgnore()]
            public byte[] Reserve1
            {
                get { return reserve1?.ToArray(); }
                set
                {
                    this.reserve1.FromArray (value);
                }
            }


            [XmlIgnore()]
            public byte[] Reserve2
            {
                get { return reserve2?.ToArray(); }
                set
                {
                    this.reserve2.FromArray (value);
                }
            }

        } // T_Measurement



        /// <summary>
        /// Adjustment data for one analog channel: four arrays of two floats each, registered as
        /// InVal20, InVal80, OutVal20, OutVal80. Each property reads or writes a whole array
        /// through ToArray and FromArray; nothing here computes with the values.
        /// </summary>
        public class T_aAdjust : BinStructBase
        {
            private NumericArray<float> inVal20;
            private NumericArray<float> inVal80;
            private NumericArray<float> outVal20;
            private NumericArray<float> outVal80;

            public T_aAdjust() : base()
            {
                // Each array is created with length 2 before registration, so the record holds
                // eight floats in this order.
                this.inVal20 = TypeHelper.RegNewProperty<NumericArray<float>>(
                    new NumericArray<float>(2), "InVal20");

                this.inVal80 = TypeHelper.RegNewProperty<NumericArray<float>>(
                    new NumericArray<float>(2), "InVal80");

                this.outVal20 = TypeHelper.RegNewProperty<NumericArray<float>>(
                    new NumericArray<float>(2), "OutVal20");

                this.outVal80 = TypeHelper.RegNewProperty<NumericArray<float>>(
                    new NumericArray<float>(2), "OutVal80");

            } // constructor


            public float[] InVal20
            {
                get { return this.inVal20.ToArray(); }
                set
                {
                    this.inVal20.FromArray (value);
                }
            }

            public float[] InVal80
            {
                get { return this.inVal80.ToArray(); }
                set
                {
                    this.inVal80.FromArray(value);
                }
            }

            public float[] OutVal20
            {
                get { return this.outVal20.ToArray(); }
                set
                {
                    this.outVal20.FromArray(value);
                }
            }

            public float[] OutVal80
            {
                get {
                    return this.outVal80.ToArray();
                }
                set
                {
                    this.outVal80.FromArray(value);
                }
            }

        } // T_aAdjust


        /// <summary>
        /// One analog output channel: which of the four measurands feeds it, a nested T_aAdjust, an
        /// Onfail float, and reserve blocks of 1, 2 and 4 bytes. The reserves are protected, so
        /// only derived classes reach them and XmlSerializer does not write them.
        /// </summary>
        public class T_AnalChannel : BinStructBase
        {
            private Numeric<T_Measurand> source;
            private NumericArray<byte> reserve1;
            private T_aAdjust adjust;
            private Numeric<float> onfail;

            private NumericArray<byte> reserve2;
            private NumericArray<byte> reserve3;

            public T_AnalChannel() : base()
            {
                this.source = TypeHelper.RegNewProperty<Numeric<T_Measurand>>("Source");
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(1), "Reserve1");
                // RegNewProperty with only a name returns a new registered T_aAdjust; records that
                // need a count are instead passed a prebuilt instance, as T_conf does.
                this.adjust = TypeHelper.RegNewProperty<T_aAdjust>("Adjust");
                this.onfail = TypeHelper.RegNewProperty<Numeric<float>>("Onfail");
                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>
                    (2), "Reserve2");
                this.reserve3 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(4), "Reserve3");

            } // constructor


            public T_Measurand Source
            {
                get { return this.source.Value; }
                set { this.source.Value = value; }
            }

            protected byte[] Reserve1
            {
                get { return this.reserve1.ToArray(); }
                set { this.reserve1.FromArray (value); }
            }

            /// <summary>
            /// Get returns the registered object itself, so editing its arrays edits this channel.
            /// Set passes the current and the new object to ReRegProperty and stores what that call
            /// returns, so the field is never assigned from value directly.
            /// </summary>
            public T_aAdjust Adjust
            {
                get {
                    return this.adjust;
                }

                set
                {
                    this.adjust = TypeHelper.ReRegProperty<T_aAdjust>(this.adjust, (T_aAdjust)value);
                }
            }

            public float Onfail
            {
                get { return this.onfail.Value; }
                set { this.onfail.Value = value; }
            }

            protected byte[] Reserve2
            {
                get { return this.reserve2.ToArray();}
                set { this.reserve2.FromArray (value); }
            }

            protected byte[] Reserve3
            {
                get { return this.reserve3.ToArray(); }
                set { this.reserve3.FromArray (value); }
            }
        } // T_AnalChannel


        /// <summary>
        /// All analog outputs: one Signal range shared by every channel, then the channel array and
        /// reserves of 16 and 4 bytes.
        /// </summary>
        public class T_AnalOut : BinStructBase
        {
            private Numeric<T_aOutSignal> signal;
            private BinStructArray<T_AnalChannel> ch;
            private NumericArray<byte> reserve1;
            private NumericArray<byte> reserve2;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_AnalOut(int channels) : base()
            {
                this.signal = TypeHelper.RegNewProperty<Numeric<T_aOutSignal>>("Signal");
                // The channel count fixes the length of the T_AnalChannel array; Signal is
                // registered before it, so the shared range precedes all channels.
                this.ch = TypeHelper.RegNewProperty<BinStructArray<T_AnalChannel>>(
                    new BinStructArray<T_AnalChannel>(channels, true), "Ch");

                // Reserves
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(16), "Reserve1");

                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(4), "Reserve2");

            } // constructor


            // This constructor is used if the element count is flexible, e.g. in a dynamic list.
            public T_AnalOut() : base()
            {
                this.signal = TypeHelper.RegNewProperty<Numeric<T_aOutSignal>>("Signal");
                this.ch = TypeHelper.RegNewProperty<BinStructArray<T_AnalChannel>>(
                    new BinStructArray<T_AnalChannel>(0), "Ch");

                // Reserves
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(16), "Reserve1");

                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(4), "Reserve2");

            } // constructor 2


            public T_aOutSignal Signal
            {
                get { return this.signal.Value; }
                set { this.signal.Value = value; }
            }


            /// <summary>
            /// Reads and writes the channels as a whole array; a change to one channel's Adjust can
            /// also be made on the object the array returns.
            /// </summary>
            public T_AnalChannel[] Ch
            {
                get { return this.ch.ToArray(); }
                set
                {
                    this.ch.FromArray (value);
                }
            }


            protected byte[] Reserve1
            {
                get { return this.reserve1.ToArray(); }
                set { this.reserve1.FromArray (value); }
            }


            protected byte[] Reserve2
            {
                get { return this.reserve2.ToArray(); }
                set { this.reserve2.FromArray (value); }
            }

        } // T_AnalOut


        /// <summary>
        /// One control/alarm channel: source measurand, mode (control or range), an invert flag
        /// stored as BOOLEAN, and reserves of 6 and 4 bytes.
        /// </summary>
        public class T_CtrlAlChannel : BinStructBase
        {
            private Numeric<T_Measurand> source;
            private Numeric<T_ControlMode> mode;
            private BOOLEAN invert;
            private NumericArray<byte> reserve1;
            private NumericArray<byte> reserve2;

            public T_CtrlAlChannel() : base()
            {
                this.source = TypeHelper.RegNewProperty<Numeric<T_Measurand>>("Source");
                this.mode = TypeHelper.RegNewProperty<Numeric<T_ControlMode>>("Mode");
                this.invert = TypeHelper.RegNewProperty<BOOLEAN>("Invert");
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>
                    (6), "Reserve1");
                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>
                    (4), "Reserve2");

            } // constructor


            public T_Measurand Source
            {
                get { return this.source.Value; }
                set { this.source.Value = value; }
            }

            public T_ControlMode Mode
            {
                get { return this.mode.Value; }
                set { this.mode.Value = value; }
            }

            /// <summary>
            /// BOOLEAN wraps the stored flag; the property exposes it as a plain bool in both
            /// directions.
            /// </summary>
            public bool Invert
            {
                get { return this.invert.Value; }
                set { this.invert.Value = value; }
            }

            protected byte[] Reserve1
            {
                get { return this.reserve1.ToArray(); }
                set { this.reserve1.FromArray(value); }
            }

            protected byte[] Reserve2
            {
                get { return this.reserve2.ToArray(); }
                set { this.reserve2.FromArray(value); }
            }

        } // T_CtrlAlChannel


        /// <summary>
        /// The control/alarm channels followed by a 20-byte reserve; the count constructor fixes
        /// how many channels there are.
        /// </summary>
        public class T_CtrlAl : BinStructBase
        {
            private BinStructArray<T_CtrlAlChannel> ch;
            private NumericArray<byte> reserve1;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_CtrlAl(int channels) : base()
            {

                // The channel array is registered before the reserve, so the 20 reserve bytes
                // follow the last channel.
                this.ch = TypeHelper.RegNewProperty<BinStructArray<T_CtrlAlChannel>>(
                    new BinStructArray<T_CtrlAlChannel>(channels, true), "Ch");

                // Reserves
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(20), "Reserve1");

            } // constructor


            // This constructor is used if the element count is flexible, e.g. in a dynamic list.
            public T_CtrlAl() : base()
            {

                this.ch = TypeHelper.RegNewProperty<BinStructArray<T_CtrlAlChannel>>(
                    new BinStructArray<T_CtrlAlChannel>(0), "Ch");

                // Reserves
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(20), "Reserve1");

            } // constructor 2


            public T_CtrlAlChannel[] Ch
            {
                get { return this.ch.ToArray(); }
                set
                {
                    this.ch.FromArray (value);
                }
            }

            protected byte[] Reserve1
            {
                get { return this.reserve1.ToArray(); }
                set { this.reserve1.FromArray (value); }
            }

        } // T_CtrlAl


        /// <summary>
        /// One relay: its link source (T_ChannelLink), on and off delays as 16-bit values, and
        /// reserves of 1, 6 and 4 bytes.
        /// </summary>
        public class T_RelayChannel : BinStructBase
        {
            private Numeric<T_ChannelLink> chLink;
            private Numeric<UInt16> delayOn;
            private Numeric<UInt16> delayOff;

            private NumericArray<byte> reserve1;
            private NumericArray<byte> reserve2;
            private NumericArray<byte> reserve3;

            public T_RelayChannel() : base()
            {
                // Reserve1 is registered before ChLink although its field is declared after it;
                // the constructor's call order, not the declarations, sets the sequence the helper
                // receives.
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(1), "Reserve1");
                this.chLink = TypeHelper.RegNewProperty<Numeric<T_ChannelLink>>("ChLink");
                this.delayOn = TypeHelper.RegNewProperty<Numeric<UInt16>>("DelayOn");
                this.delayOff = TypeHelper.RegNewProperty<Numeric<UInt16>>("DelayOff");
                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(6), "Reserve2");
                this.reserve3 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(4), "Reserve3");

            } // constructor


            protected byte[] Reserve1
            {
                get { return this.reserve1.ToArray(); }
                set { this.reserve1.FromArray (value); }
            }


            public T_ChannelLink ChLink
            {
                get { return this.chLink.Value; }
                set { this.chLink.Value = value; }
            }


            /// <summary>
            /// Exposed as int but stored as UInt16. In the default unchecked context the cast
            /// wraps, so 70000 is stored as 4464 and -1 as 65535. Reading widens the value back to
            /// int without loss.
            /// </summary>
            public int DelayOn
            {
                get { return this.delayOn.Value; }
                set { this.delayOn.Value = (UInt16)value; }
            }


            /// <summary>
            /// Same conversion as DelayOn: values outside 0..65535 wrap when stored, and the getter
            /// returns the wrapped number.
            /// </summary>
            public int DelayOff
            {
                get { return this.delayOff.Value; }
                set { this.delayOff.Value = (UInt16)value; }
            }

            protected byte[] Reserve2
            {
                get { return this.reserve2.ToArray(); }
                set { this.reserve2.FromArray(value); }
            }


            protected byte[] Reserve3
            {
                get { return this.reserve3.ToArray(); }
                set { this.reserve3.FromArray(value); }
            }

        } // T_RelayChannel


        /// <summary>
        /// Relay array followed by reserves of 6 and 4 bytes; the count constructor fixes the
        /// number of relays.
        /// </summary>
        public class T_Relays : BinStructBase
        {
            private BinStructArray<T_RelayChannel> ch;
            private NumericArray<byte> reserve1;
            private NumericArray<byte> reserve2;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_Relays(int relays) : base()
            {

                // relays becomes the fixed length of the T_RelayChannel array, and each element
                // carries its own three reserve blocks as well.
                this.ch = TypeHelper.RegNewProperty<BinStructArray<T_RelayChannel>>(
                    new BinStructArray<T_RelayChannel>(relays, true), "Ch");

                // Reserves
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(6), "Reserve1");

                // Reserves
                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(4), "Reserve2");

            } // constructor


            // This constructor is used if the element count is flexible, e.g. in a dynamic list.
            public T_Relays() : base()
            {
                this.ch = TypeHelper.RegNewProperty<BinStructArray<T_RelayChannel>>(
                    new BinStructArray<T_RelayChannel>(0), "Ch");

                // Reserves
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(6), "Reserve1");

                // Reserves
                this.reserve2 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(4), "Reserve2");

            } // constructor 2


            public T_RelayChannel[] Ch
            {
                get { return this.ch.ToArray(); }
                set
                {
                    this.ch.FromArray (value);
                }
            }

            protected byte[] Reserve1
            {
                get { return this.reserve1.ToArray(); }
                set { this.reserve1.FromArray (value); }
            }


            protected byte[] Reserve2
            {
                get { return this.reserve2.ToArray(); }
                set { this.reserve2.FromArray (value); }
            }

        } // T_Relays



        /// <summary>
        /// Complete configuration record: the RestoredConf byte, the device quantity list, and the
        /// measurement, analog output, control and relay blocks. These are followed by a replace
        /// mode, a 15-byte reserve, a code string, a timestamp and a user name. The public
        /// constructor passes its four counts to the nested blocks, so each gets a fixed-length
        /// array. The private one builds their flexible variants.
        /// </summary>
        public class T_conf : BinStructBase
        {
            private Numeric<byte> restoredConf;
            private T_DeviceQuantities deviceQuantities;
            private T_Measurement measurement;
            private T_AnalOut analout;
            private T_CtrlAl ctrl;
            private T_Relays relays;
            private Numeric<T_replaceMode> replaceMode;
            private NumericArray<byte> reserve1;

            // internal type storage
            private STRf code;               // 13
            private T_DATIM timestampConfig;
            private STRf userName;           // 32

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_conf(int measurands, int analogChannels, int maxCtrlChannels, int maxRelays)
                : base()
            {
                // Registration order is RestoredConf, DeviceQuantities, Measurement, Analout,
                // Ctrl, Relays, ReplaceMode, Reserve1, Code, the timestamp and UserName. The
                // private constructor repeats this order, so any change has to be made in both.
                this.restoredConf = TypeHelper.RegNewProperty<Numeric<byte>>("RestoredConf");
                this.deviceQuantities = TypeHelper.RegNewProperty<T_DeviceQuantities>(
                    new T_DeviceQuantities(), "DeviceQuantities");
                // measurands sizes T_Measurement's measurand array, analogChannels the channels of
                // T_AnalOut, maxCtrlChannels those of T_CtrlAl and maxRelays those of T_Relays,
                // each as a fixed count.
                this.measurement = TypeHelper.RegNewProperty<T_Measurement>(new T_Measurement(
                    measurands), "Measurement");
                this.analout = TypeHelper.RegNewProperty<T_AnalOut>(new T_AnalOut(analogChannels), 
                    "Analout");
                this.ctrl = TypeHelper.RegNewProperty<T_CtrlAl>(new T_CtrlAl(maxCtrlChannels), 
                    "Ctrl");
                this.relays = TypeHelper.RegNewProperty<T_Relays>(new T_Relays(maxRelays), "Relays");
                this.replaceMode = TypeHelper.RegNewProperty<Numeric<T_replaceMode>>("ReplaceMode");
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>
                    (15), "Reserve1");
                // Code is an STRf of fixed size 13 and UserName one of size 32, both using the
                // Windows-1252 code page from Encoding.GetEncoding(1252).
                this.code = TypeHelper.RegNewProperty<STRf>(new STRf(13, Encoding.GetEncoding(1252)
                    ), "Code");
                this.timestampConfig = TypeHelper.RegNewProperty<BinStructHelperStandard.
                    T_DATIM>("");
                this.userName = TypeHelper.RegNewProperty<STRf>(new STRf(32, Encoding.GetEncoding(
                    1252)), "UserName");
            }

            /// <summary>
            /// This constructor is used if the element count is flexible, e.g. in a dynamic list.
            /// </summary>
            private T_conf() : base()
            {
                // Because this constructor is private, other classes cannot call it directly. It
                // builds every nested block through that block's parameterless, flexible
                // constructor, so all channel arrays start empty.
                this.restoredConf = TypeHelper.RegNewProperty<Numeric<byte>>("RestoredConf");
                this.deviceQuantities = TypeHelper.RegNewProperty<T_DeviceQuantities>(
                    new T_DeviceQuantities(), "DeviceQuantities");
                this.measurement = TypeHelper.RegNewProperty<T_Measurement>(new T_Measurement(), 
                    "Measurement");
                this.analout = TypeHelper.RegNewProperty<T_AnalOut>(new T_AnalOut(), "Analout");
                this.ctrl = TypeHelper.RegNewProperty<T_CtrlAl>(new T_CtrlAl(), "Ctrl");
                this.relays = TypeHelper.RegNewProperty<T_Relays>(new T_Relays(), "Relays");
                this.replaceMode = TypeHelper.RegNewProperty<Numeric<T_replaceMode>>("ReplaceMode");
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray<byte>
                    (15), "Reserve1");
                this.code = TypeHelper.RegNewProperty<STRf>(new STRf(13, Encoding.GetEncoding(1252)
                    ), "Code");
                this.timestampConfig = TypeHelper.RegNewProperty<BinStructHelperStandard.
                    T_DATIM>("");
                userName = TypeHelper.RegNewProperty<STRf>(new STRf(32, Encoding.GetEncoding(1252)),
                    "UserName");
            }


            public byte RestoredConf
            {
                get { return this.restoredConf.Value; }
                set { this.restoredConf.Value = value; }
            }


            /// <summary>
            /// DeviceQuantities, Measurement, Analout, Ctrl, Relays and TimestampConfig all follow
            /// one pattern. Get returns the live nested object, so edits through it change this
            /// record. Set sends the old and new objects to ReRegProperty and keeps the object it
            /// returns.
            /// </summary>
            public T_DeviceQuantities DeviceQuantities
            {
                get
                {
                    return this.deviceQuantities;
                }

                set
                {
                    this.deviceQuantities = TypeHelper.ReRegProperty<T_DeviceQuantities>(
                        this.deviceQuantities, (T_DeviceQuantities)value);
                }
            }


            public T_Measurement Measurement
            {
                get
                {
                    return this.measurement;
                }

                set
                {
                    this.measurement = TypeHelper.ReRegProperty<T_Measurement>(this.measurement,
                        (T_Measurement)value);
                }
            }


            public T_AnalOut Analout
            {
                get
                {
                    return this.analout;
                }

                set
                {
                    this.analout = TypeHelper.ReRegProperty<T_AnalOut>(this.analout,
                        (T_AnalOut)value);
                }
            }


            public T_CtrlAl Ctrl
            {
                get
                {
                    return this.ctrl;
                }

                set
                {
                    this.ctrl = TypeHelper.ReRegProperty<T_CtrlAl>(this.ctrl, (T_CtrlAl)value);
                }
            }


            public T_Relays Relays
            {
                get
                {
                    return this.relays;
                }

                set
                {
                    this.relays = TypeHelper.ReRegProperty<T_Relays>(this.relays, (T_Relays)value);
                }
            }


            public T_replaceMode ReplaceMode
            {
                get { return this.replaceMode.Value; }
                set { this.replaceMode.Value = value; }
            }


            /// <summary>
            /// Unlike the reserves of the nested blocks, this one is public and has no XmlIgnore,
            /// so XmlSerializer writes the 15 bytes.
            /// </summary>
            public byte[] Reserve1
            {
                get { return this.reserve1.ToArray(); }
                set { this.reserve1.FromArray (value); }
            }


            /// <summary>
            /// Code and UserName pass strings to and from their fixed-size STRf; any length
            /// handling is left to STRf.
            /// </summary>
            public string Code
            {
                get { return this.code.Value; }
                set { this.code.Value = value; }
            }


            public T_DATIM TimestampConfig
            {
                get
                {
                    return this.timestampConfig;
                }

                set
                {
                    this.timestampConfig = TypeHelper.ReRegProperty<T_DATIM>(this.timestampConfig,
                        (T_DATIM)value);
                }
            }


            public string UserName
            {
                get { return this.userName.Value; }
                set { this.userName.Value = value; }
            }
        } // T_conf


        // case of unknown EDATA structure (= it has no items ...)
        public class T_EDATA : BinStructBase
        {
         /// <summary>
         /// A one-element byte array and the only member of T_EDATA; T_EACC loads it with
         /// FromByteBuff.
         /// </summary>
         private NumericArray<byte> t_edata;

            public T_EDATA()
            {
                this.t_edata = TypeHelper.RegNewProperty<NumericArray<byte>>(new NumericArray
                    <byte>(1), "");
            }

            /// <summary>
            /// Reads or writes that single-byte array as a whole through ToArray and FromArray.
            /// </summary>
            public byte[] Edata
            {
                get { return this.t_edata.ToArray(); }

                set { this.t_edata.FromArray (value); }
            }

        } // T_EDATA


        /// <summary>
        /// Start address and data count, 16-bit and 8-bit, used as the header that T_EACC places
        /// before its T_EDATA payload.
        /// </summary>
        public class T_EASTR : BinStructBase
        {
        private Numeric<UInt16> startadress;
        private Numeric<byte> dataCount;

            public T_EASTR() : base()
            {
                // Startadress is registered before DataCount.
                this.startadress = TypeHelper.RegNewProperty<Numeric<UInt16>>("");
                this.dataCount = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public UInt16 Startadress
            {
                get { return this.startadress.Value; }
                set { this.startadress.Value = value; }
            }

            public byte DataCount
            {
                get { return this.dataCount.Value; }
                set { this.dataCount.Value = value; }
            }

        } // T_EASTR


        /// <summary>
        /// Pairs the T_EASTR header with the T_EDATA payload; the two-argument constructor fills
        /// both from a start address and a byte buffer.
        /// </summary>
        public class T_EACC : BinStructBase
        {
            private T_EASTR eastr;
            private T_EDATA edata;

            public T_EACC() : base()
            {
                // Header first, payload second: eastr is registered before edata, and the
                // two-argument constructor relies on both existing.
                this.eastr = TypeHelper.RegNewProperty<T_EASTR>("");
                this.edata = TypeHelper.RegNewProperty<T_EDATA>("");
            }

            /// <summary>
            /// Runs the parameterless constructor first, so eastr and edata exist before they are
            /// written. DataCount is buff.Length narrowed to byte: a 3-byte buffer gives 3, but a
            /// 300-byte one gives 44. A null buff throws at buff.Length before anything is loaded,
            /// and the bytes are read into edata from offset 0.
            /// </summary>
            public T_EACC(UInt16 start, byte[] buff) : this()
            {
                this.eastr.Startadress = start;
                this.eastr.DataCount = (byte)buff.Length;
                this.edata.FromByteBuff(buff, 0); // length must be exactly the EDATA items!!
            }

            public T_EASTR Eastr
            {
                get
                {
                    return this.eastr;
                }

                set
                {
                    this.eastr = TypeHelper.ReRegProperty<T_EASTR>(this.eastr, (T_EASTR)value);
                }
            }

            public T_EDATA Edata
            {
                get
                {
                    return this.edata;
                }

                set
                {
                    this.edata = TypeHelper.ReRegProperty<T_EDATA>(this.edata, (T_EDATA)value);
                }
            }
        } // T_EACC



        /// <summary>
        /// One sensor's live reading: an online flag, four float values and the sensor's T_SensErr
        /// record, registered in that order.
        /// </summary>
        public class T_MSens : BinStructBase
        {
            private BOOLEAN online;
            private NumericArray<float> measVals;
            private T_SensErr sensErr;

            public T_MSens() : base()
            {
                // Order is online, the four values, then the error record.
                this.online = TypeHelper.RegNewProperty<BOOLEAN>("");
                this.measVals = TypeHelper.RegNewProperty<NumericArray<float>>(new NumericArray<float>
                    (4), "");
                this.sensErr = TypeHelper.RegNewProperty<T_SensErr>("");
            }

            public bool Online
            {
                get { return this.online.Value; }
                set { this.online.Value = value; }
            }

            /// <summary>
            /// Four floats, a count fixed by the constructor; the property reads and writes them as
            /// one array.
            /// </summary>
            public float[] Values
            {
                get { return this.measVals.ToArray(); }
                set { this.measVals.FromArray (value); }
            }

            public T_SensErr SensErr
            {
                get
                {
                    return this.sensErr;
                }

                set
                {
                    this.sensErr = TypeHelper.ReRegProperty<T_SensErr>(this.sensErr, (T_SensErr)value);
                }
            }
        } // T_MSens



        /// <summary>
        /// One T_MSens per measurand with a fixed count. There is no parameterless constructor, so
        /// a count is always required.
        /// </summary>
        public class T_MSensAll : BinStructBase
        {
            private BinStructArray<T_MSens> measValAll;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_MSensAll(int measurands) : base()
            {
                this.measValAll = TypeHelper.RegNewProperty<BinStructArray<T_MSens>>(
                    new BinStructArray<T_MSens>(measurands, true), "MeasValAll");
            }

            public T_MSens[] MeasValAll
            {
                get { return this.measValAll.ToArray(); }
                set { this.measValAll.FromArray (value); }
            }
        } // T_MSensAll



        /// <summary>
        /// Per-measurand output values as T_MeasOut pairs of a float and a validity flag; like
        /// T_MSensAll, it can only be built with a count.
        /// </summary>
        public class T_MChnlAll : BinStructBase, INotifyPropertyChanged
        {
            private BinStructArray<T_MeasOut> measChannelAll;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_MChnlAll(int measurands) : base()
            {
                this.measChannelAll = TypeHelper.RegNewProperty<BinStructArray<T_MeasOut>>(
                    new BinStructArray<T_MeasOut>(measurands, true), "MeasChannelAll");
            }


            public T_MeasOut[] MeasChannelAll
            {
                get { return this.measChannelAll.ToArray(); }
                set { this.measChannelAll.FromArray (value); }
            }
        } // T_MChnlAll



        /// <summary>
        /// One float per analog output, held in a NumericArray like the other plain numeric arrays
        /// in this file, with a length that comes from the constructor.
        /// </summary>
        public class T_AoutVals : BinStructBase
        {
         private NumericArray<float> aoutVals;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_AoutVals(int achannels) : base()
            {
                // achannels is used directly as the float count; no fixed flag is passed here.
                this.aoutVals = TypeHelper.RegNewProperty<NumericArray<float>>(
                    new NumericArray<float>(achannels), "AoutVals");
            }


            public float[] AoutVals
            {
                get { return this.aoutVals.ToArray(); }
                set { this.aoutVals.FromArray (value); }
            }
        }


        /// <summary>
        /// Error record of a sensor: four T_bfInfoParamErr entries followed by one flag byte. Only
        /// Flags can be set, and each of B00 to B04 tests one bit of it. For example, Flags = 0x09
        /// makes B00_lost and B03_readErr true and the rest false.
        /// </summary>
        public class T_SensErr : BinStructBase
        {
            private BinStructArray<T_bfInfoParamErr> paramErr;

            public T_SensErr() : base()
            {
                // paramErr is registered first and flags second, even though the flags field is
                // declared further down the class; the order of these calls is what counts.
                this.paramErr = TypeHelper.RegNewProperty<BinStructArray<T_bfInfoParamErr>>(
                    new BinStructArray<T_bfInfoParamErr>(4, true), "");
                this.flags = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public T_bfInfoParamErr[] ParamErr
            {
                get { return this.paramErr.ToArray(); }
                set { this.paramErr.FromArray (value); }
            }

            private Numeric<byte> flags;

            /// <summary>
            /// The read-only bit properties use the bit index in their name: B00 is bit 0 and B04
            /// is bit 4. Bits 5 to 7 have no accessor.
            /// </summary>
            public bool B00_lost
            {
                get { return BitOps.GetBit(this.flags.Value, 0); }
            }

            public bool B01_capM
            {
                get { return BitOps.GetBit(this.flags.Value, 1); }
            }

            public bool B02_capS
            {
                get { return BitOps.GetBit(this.flags.Value, 2); }
            }

            public bool B03_readErr
            {
                get { return BitOps.GetBit(this.flags.Value, 3); }
            }

            public bool B04_unknown
            {
                get { return BitOps.GetBit(this.flags.Value, 4); }
            }

            /// <summary>
            /// The only writable view of the flag byte; the B properties change only when this
            /// value does and raise no notification of their own.
            /// </summary>
            public byte Flags
            {
                get { return this.flags.Value; }
                set { this.flags.Value = value; }
            }

        } // T_SensErr


        /// <summary>
        /// One parameter's error byte with two accessors: bit 0 is B00_invalidVal and bit 1 is
        /// B01_noFactCal, so Flags = 0x03 sets both.
        /// </summary>
        public class T_bfInfoParamErr : BinStructBase
        {
            private Numeric<byte> flags = new Numeric<byte>();

            public T_bfInfoParamErr() : base()
            {
                this.flags = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public byte Flags
            {
                get { return this.flags.Value; }
                set { this.flags.Value = value; }
            }

            public bool B00_invalidVal
            {
                get { return BitOps.GetBit(this.flags.Value, 0); }
            }

            public bool B01_noFactCal
            {
                get { return BitOps.GetBit(this.flags.Value, 1); }
            }
        } // T_bfInfoParamErr



        /// <summary>
        /// A float output value with a validity flag; T_MChnlAll holds one per measurand.
        /// </summary>
        public class T_MeasOut : BinStructBase
        {
            private Numeric<float> outVal;
            private BOOLEAN valid;

            public T_MeasOut() : base()
            {
                this.outVal = TypeHelper.RegNewProperty<Numeric<float>>("");
                this.valid = TypeHelper.RegNewProperty<BOOLEAN>("");
            }


            public float OutVal
            {
                get { return this.outVal.Value; }
                set { this.outVal.Value = value; }
            }


            public bool Valid
            {
                get { return this.valid.Value; }
                set { this.valid.Value = value; }
            }
        } // T_MeasOut


        /// <summary>
        /// Up to 20 quantity codes in a fixed 20-slot array, plus a count byte that says how many
        /// slots hold entries. Quantities trims or pads by the count when read, but never writes
        /// the count.
        /// </summary>
        public class T_DeviceQuantities : BinStructBase
        {
            private NumericArray<MeasSys.T_Quantity> deviceQuantities;
            private Numeric<byte> quantityCount;

            public T_DeviceQuantities() : base()
            {
                // 20 slots are registered whatever the count, and QuantityCount is registered
                // after them.
                this.deviceQuantities = TypeHelper.RegNewProperty<NumericArray<MeasSys.T_Quantity>> (
                    new NumericArray<MeasSys.T_Quantity>(20), "");
                this.quantityCount = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            /// <summary>
            /// Get takes the 20 stored codes and resizes that array to QuantityCount. With a count
            /// of 3 it returns the first three codes, and with 0 an empty array. A count of 25
            /// returns 25 elements, the last five holding the enum's default value 0.
            /// </summary>
            public MeasSys.T_Quantity[] Quantities
            {
                get 
                {
                    MeasSys.T_Quantity[] t = this.deviceQuantities.ToArray();
                    Array.Resize<MeasSys.T_Quantity>(ref t, this.quantityCount.Value);
                    return t;
                }

                // Set pads or cuts the given array to exactly 20 before storing: 5 codes are
                // stored followed by 15 zero codes, and 25 codes lose the last 5. QuantityCount is
                // not touched, so it must be set separately. A null value stores twenty zero
                // codes, because Array.Resize creates a new array for a null reference.
                set
                {
                    MeasSys.T_Quantity[] t = value;
                    Array.Resize<MeasSys.T_Quantity>(ref t, 20);
                    this.deviceQuantities.FromArray (t);
                    this.RaisePropertyChanged("Quantities");
                }
            }


            public byte QuantityCount
            {
                get { return this.quantityCount.Value; }
                set { this.quantityCount.Value = value; }
            }

        } // T_deviceQuantities


        /// <summary>
        /// Two 20-element float arrays, From and To, per channel; each setter raises its own change
        /// notification after storing.
        /// </summary>
        public class T_Ana_Val_Storage : BinStructBase
        {
            private NumericArray<float> from;
            private NumericArray<float> to;

            public T_Ana_Val_Storage() : base()
            {
                this.from = TypeHelper.RegNewProperty<NumericArray<float>>(new NumericArray<float>(20), "From");
                this.to = TypeHelper.RegNewProperty<NumericArray<float>>(new NumericArray<float>(20), "To");
            }

            public float[] From
            {
                get { return this.from.ToArray(); }
                set {
                    this.from.FromArray(value);
                    RaisePropertyChanged("From");
                }
            }

            public float[] To
            {
                get { return this.to.ToArray(); }
                set {
                    this.to.FromArray(value);
                    RaisePropertyChanged("To");
                }
            }

        } // T_Ana_Val_Storage

        /// <summary>
        /// One T_Ana_Val_Storage per channel, and the only container here marked Serializable. The
        /// count constructor takes fixedCount, which defaults to true, so callers can also request
        /// a flexible array with a given starting size.
        /// </summary>
        [Serializable]
        public class T_Ana_Val_StorageAll : BinStructBase
        {
            private BinStructArray<T_Ana_Val_Storage> anaStorage;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_Ana_Val_StorageAll(int channels, bool fixedCount = true): base()
            {
                // fixedCount is passed straight to the array; the parameterless constructor sets
                // it to false with two channels.
                this.anaStorage = TypeHelper.RegNewProperty<BinStructArray<T_Ana_Val_Storage>>(
                    new BinStructArray<T_Ana_Val_Storage>(channels, fixedCount), "");
            }

            /// <summary>
            /// Without an argument, two channels are assumed, with a flexible count that XML data
            /// (templates) sets.
            /// </summary>
            public T_Ana_Val_StorageAll()
                : this(2, false)
            {
            }

            public T_Ana_Val_Storage[] AnaStorage
            {
                get { return this.anaStorage.ToArray(); }
                set { this.anaStorage.FromArray(value); }
            }

        } // T_Ana_Val_StorageAll


        /// <summary>
        /// 20 float values per channel; the setter raises ManVal after storing.
        /// </summary>
        public class T_Man_Val_Storage : BinStructBase
        {
            private NumericArray<float> manVal;

            public T_Man_Val_Storage() : base()
            {
                this.manVal = TypeHelper.RegNewProperty<NumericArray<float>>(new NumericArray<float>(20), "ManVal");
            }

            public float[] ManVal
            {
                get { return this.manVal.ToArray(); }
                set { this.manVal.FromArray(value); 
                    RaisePropertyChanged("ManVal");
                }
            }

        } // T_Man_Val_Storage


        /// <summary>
        /// Same layout and constructor rules as T_Ana_Val_StorageAll, for T_Man_Val_Storage
        /// elements.
        /// </summary>
        public class T_Man_Val_StorageAll : BinStructBase
        {
            private BinStructArray<T_Man_Val_Storage> manStorage;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_Man_Val_StorageAll(int channels, bool fixedCount = true) : base()
            {
                this.manStorage = TypeHelper.RegNewProperty<BinStructArray<T_Man_Val_Storage>>(
                    new BinStructArray<T_Man_Val_Storage>(channels, fixedCount), "");
            }

            /// <summary>
            /// Without an argument, two channels are assumed, with a flexible count that XML data
            /// (templates) sets.
            /// </summary>
            public T_Man_Val_StorageAll()
                : this(2, false)
            {
            }

            public T_Man_Val_Storage[] ManStorage
            {
                get { return this.manStorage.ToArray(); }
                set { this.manStorage.FromArray(value); }
            }

        } // T_Man_Val_StorageAll



        /// <summary>
        /// Per-channel arrays of 20 setpoints, lower thresholds, upper thresholds and hysteresis
        /// values. The member names match T_CtrlRngParameter's. Unlike the analog and manual
        /// storages, these setters raise no notification.
        /// </summary>
        public class T_Ctrl_Val_Storage : BinStructBase
        {
            private NumericArray<float> setpoint;
            private NumericArray<float> threshL;
            private NumericArray<float> threshH;
            private NumericArray<float> hyst;

            public T_Ctrl_Val_Storage() : base()
            {
                // Registered as setpoint, threshL, threshH, hyst, the same order as the members of
                // T_CtrlRngParameter.
                this.setpoint = TypeHelper.RegNewProperty<NumericArray<float>>(new NumericArray<float>(20), "");
                this.threshL = TypeHelper.RegNewProperty<NumericArray<float>>(new NumericArray<float>(20), "");
                this.threshH = TypeHelper.RegNewProperty<NumericArray<float>>(new NumericArray<float>(20), "");
                this.hyst = TypeHelper.RegNewProperty<NumericArray<float>>(new NumericArray<float>(20), "");
            }

            public float[] Setpoint
            {
                get { return this.setpoint.ToArray(); }
                set { this.setpoint.FromArray(value); }
            }

            public float[] ThreshL
            {
                get { return this.threshL.ToArray(); }
                set { this.threshL.FromArray(value); }
            }

            public float[] ThreshH
            {
                get { return this.threshH.ToArray(); }
                set { this.threshH.FromArray(value); }
            }

            public float[] Hyst
            {
                get { return this.hyst.ToArray(); }
                set { this.hyst.FromArray(value); }
            }

        } // T_Ctrl_Val_Storage


        /// <summary>
        /// Same count rules as the other storage containers: fixed by default, and flexible with
        /// two channels when built without arguments.
        /// </summary>
        public class T_Ctrl_Val_StorageAll : BinStructBase
        {
            private BinStructArray<T_Ctrl_Val_Storage> ctrlStorage;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_Ctrl_Val_StorageAll(int channels, bool fixedCount = true) : base()
            {
                this.ctrlStorage = TypeHelper.RegNewProperty<BinStructArray<T_Ctrl_Val_Storage>>(
                    new BinStructArray<T_Ctrl_Val_Storage>(channels, fixedCount), "");
            }

            /// <summary>
            /// Without an argument, two channels are assumed, with a flexible count that XML data
            /// (templates) sets.
            /// </summary>
            public T_Ctrl_Val_StorageAll():this(2, false) {}

            public T_Ctrl_Val_Storage[] CtrlStorage
            {
                get { return this.ctrlStorage.ToArray(); }
                set { this.ctrlStorage.FromArray(value); }
            }

        } // T_Ctrl_Val_StorageAll

        /// <summary>
        /// Control block: a 16-bit Crc, two 14-byte blocks registered without a backing field, a
        /// control flag byte and a NoWriteConfSig byte. The last two fields are declared below the
        /// constructor, but their place in the record follows the constructor.
        /// </summary>
        public class T_EEP_Control : BinStructBase
        {
            private Numeric<UInt16> crc;

            public T_EEP_Control() : base()
            {
                this.crc = TypeHelper.RegNewProperty<Numeric<UInt16>>("");

                // These two blocks sit between Crc and ControlFlags in the registration sequence,
                // so removing either call would move ControlFlags and NoWriteConfSig within that
                // sequence.
                TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(14), "");

                TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(14), "");

                this.controlFlags = TypeHelper.RegNewProperty<Numeric<byte>>("");
                this.noWriteConfSig = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public UInt16 Crc
            {
                get { return this.crc.Value; }
                set { this.crc.Value = value; }
            }


            private Numeric<byte> controlFlags;


            public byte ControlFlags
            {
                get { return this.controlFlags.Value; }
                set { this.controlFlags.Value = value; }
            }

            private Numeric<byte> noWriteConfSig;

            public byte NoWriteConfSig
            {
                get { return this.noWriteConfSig.Value; }
                set { this.noWriteConfSig.Value = value; }
            }

        } // T_EEP_Control




        /// <summary>
        /// Status values in Eep and Ntag pairs: last fatal code, restore count and no-write
        /// signature for each, then Eep_fail and ControlFlags. All setters are private, so other
        /// classes can only read these values.
        /// </summary>
        public class T_EEPStatus : BinStructBase
        {
            private Numeric<UInt16> _lastFatalEep;
            private Numeric<UInt16> _lastFatalNtag;

            private Numeric<byte> _restoreCntEep;
            private Numeric<byte> _restoreCntNtag;

            private Numeric<byte> _noWrConfSigEep;
            private Numeric<byte> _noWrConfSigNtag;

            private Numeric<byte> _eep_fail;
            private Numeric<byte> _controlFlags;

            public T_EEPStatus() : base()
            {
                // Registration pairs each Eep value with its Ntag counterpart: both fatal codes,
                // both restore counts, both signatures, then Eep_fail and ControlFlags.
                this._lastFatalEep = TypeHelper.RegNewProperty<Numeric<UInt16>>("LastFatalEep");
                this._lastFatalNtag = TypeHelper.RegNewProperty<Numeric<UInt16>>("LastFatalNtag");
                this._restoreCntEep = TypeHelper.RegNewProperty<Numeric<byte>>("RestoreCntEep");
                this._restoreCntNtag = TypeHelper.RegNewProperty<Numeric<byte>>("RestoreCntNtag");
                this._noWrConfSigEep = TypeHelper.RegNewProperty<Numeric<byte>>("NoWrConfSigEep");
                this._noWrConfSigNtag = TypeHelper.RegNewProperty<Numeric<byte>>("NoWrConfSigNtag");
                this._eep_fail = TypeHelper.RegNewProperty<Numeric<byte>>("Eep_fail");
                this._controlFlags = TypeHelper.RegNewProperty<Numeric<byte>>("ControlFlags");
            }

            /// <summary>
            /// The private setter limits writes to code inside T_EEPStatus; the same holds for
            /// every property of this class.
            /// </summary>
            public UInt16 LastFatalEep
            {
                get {
                    return this._lastFatalEep.Value;
                }
                private set {
                    this._lastFatalEep.Value = value;
                }
            }

            public UInt16 LastFatalNtag
            {
                get
                {
                    return this._lastFatalNtag.Value;
                }
                private set
                {
                    this._lastFatalNtag.Value = value;
                }
            }

            public byte RestoreCntEep
            {
                get {
                    return this._restoreCntEep.Value;
                }
                private set {
                    this._restoreCntEep.Value = value;
                }
            }

            public byte RestoreCntNtag
            {
                get
                {
                    return this._restoreCntNtag.Value;
                }
                private set
                {
                    this._restoreCntNtag.Value = value;
                }
            }

            public byte NoWrConfSigEep
            {
                get {
                    return this._noWrConfSigEep.Value;
                }
                private set {
                    this._noWrConfSigEep.Value = value;
                }
            }

            public byte NoWrConfSigNtag
            {
                get
                {
                    return this._noWrConfSigNtag.Value;
                }
                private set
                {
                    this._noWrConfSigNtag.Value = value;
                }
            }

            public byte Eep_fail
            {
                get
                {
                    return this._eep_fail.Value;
                }
                private set
                {
                    this._eep_fail.Value = value;
                }
            }

            public byte ControlFlags
            {
                get
                {
                    return this._controlFlags.Value;
                }
                private set 
                {
                    this._controlFlags.Value = value;
                }
            }

        } // T_EEPStatus


        /// <summary>
        /// Control state of one slave: sensor type and state codes, addressing address, an assigned
        /// flag, the online state as T_BC_MEMBER_ST, a go-online timeout byte and SensObsIdx. Each
        /// property passes its value through unchanged.
        /// </summary>
        public class T_SlaveStatCtrl : BinStructBase
        {
            private Numeric<T_SType> sensorType;

            private Numeric<T_SensorState> sensorState;

            private Numeric<byte> addressingAddr;

            private BOOLEAN assigned;

            private Numeric<T_BC_MEMBER_ST> online;

            private Numeric<byte> goOnlineTimeOut;

            private Numeric<byte> sensObsIdx;

            public T_SlaveStatCtrl() : base()
            {
                // Seven one-byte-coded members registered in the same order as the properties
                // below.
                this.sensorType = TypeHelper.RegNewProperty<Numeric<T_SType>>("");
                this.sensorState = TypeHelper.RegNewProperty<Numeric<T_SensorState>>("");
                this.addressingAddr = TypeHelper.RegNewProperty<Numeric<byte>>("");
                this.assigned = TypeHelper.RegNewProperty<BOOLEAN>("");
                this.online = TypeHelper.RegNewProperty<Numeric<T_BC_MEMBER_ST>>("");
                this.goOnlineTimeOut = TypeHelper.RegNewProperty<Numeric<byte>>("");
                this.sensObsIdx = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public T_SType SensorType
            {
                get { return this.sensorType.Value; }
                set { this.sensorType.Value = value; }
            }

            public T_SensorState SensorState
            {
                get { return this.sensorState.Value; }
                set { this.sensorState.Value = value; }
            }

            public byte AddressingAddr
            {
                get { return this.addressingAddr.Value; }
                set { this.addressingAddr.Value = value; }
            }

            public bool Assigned
            {
                get { return this.assigned.Value; }
                set { this.assigned.Value = value; }
            }

            public T_BC_MEMBER_ST Online
            {
                get { return this.online.Value; }
                set { this.online.Value = value; }
            }

            public byte GoOnlineTimeOut
            {
                get { return this.goOnlineTimeOut.Value; }
                set { this.goOnlineTimeOut.Value = value; }
            }

            public byte SensObsIdx
            {
                get { return this.sensObsIdx.Value; }
                set { this.sensObsIdx.Value = value; }
            }

        } // T_SlaveStatCtrl

        /// <summary>
        /// Online state codes 0 to 3, in the order offline, online requested, going online, online,
        /// as stored in T_SlaveStatCtrl.Online.
        /// </summary>
        public enum T_BC_MEMBER_ST : byte
        {
            DevOffline = 0x00,            
            DevReqOnline = 0x01,          
            DevGoOnline = 0x02,           
            DevOnline = 0x03, 
        }


        /// <summary>
        /// Holds only LastFatal, a 16-bit value exposed as int; set wraps like the other
        /// int-to-UInt16 properties, so 65536 is stored as 0.
        /// </summary>
        public class T_optionalProperties : BinStructBase
        {
            private Numeric<UInt16> lastFatal;

            public T_optionalProperties() : base()
            {
                this.lastFatal = this.TypeHelper.RegNewProperty<Numeric<UInt16>>("");
            }

            public int LastFatal
            {
                get { return this.lastFatal.Value; }
                set { this.lastFatal.Value = (UInt16)value; }
            }

        } // T_optional_props


        /// <summary>
        /// Full status of one slave. It holds the nested control record, the non-volatile and
        /// volatile addresses with the flag choosing between them, and identification strings in
        /// code page 1252. Those are a serial number of size 20, a unique GUID text of 33, and
        /// device ID, name and software version of 21 each. A binary GUID, a timeout, two
        /// capability words, two flags, BcGroupOn, BcGroup and the optional properties complete the
        /// record.
        /// </summary>
        public class T_SlaveStat : BinStructBase
        {
            private T_SlaveStatCtrl slaveStatCtrl;

            private Numeric<byte> nonVolatileAddr;

            private Numeric<byte> volatileAddr;

            private BOOLEAN useNonVolatileAddr;

            private STRf serialnumber;

            private STRf uniqueGuid;

            private STRf deviceID;

            private T_GUID guid_DeviceID;

            private STRf deviceName;

            private Numeric<UInt32> timeoutTa;

            private Numeric<UInt16> capabilityS;

            private Numeric<UInt16> reqMCapability;

            private STRf swVers;

            private BOOLEAN noInitFlag;

            private BOOLEAN huaOn;

            private Numeric<byte> bcGroupOn;

            private Numeric<byte> bcGroup;

            private T_optionalProperties optProps;

            public T_SlaveStat() : base()
            {
                // slaveStatCtrl is registered first, so the nested control record leads the slave
                // status, and optProps is registered last.
                this.slaveStatCtrl = TypeHelper.RegNewProperty<T_SlaveStatCtrl>("");
                this.nonVolatileAddr = TypeHelper.RegNewProperty<Numeric<byte>>("");
                this.volatileAddr = TypeHelper.RegNewProperty<Numeric<byte>>("");
                this.useNonVolatileAddr = TypeHelper.RegNewProperty<BOOLEAN>("");
                this.serialnumber = TypeHelper.RegNewProperty<STRf>(
                    new STRf(20, Encoding.GetEncoding(1252)), "");
                this.uniqueGuid = TypeHelper.RegNewProperty<STRf>(
                    new STRf(33, Encoding.GetEncoding(1252)), "");
                this.deviceID = TypeHelper.RegNewProperty<STRf>(
                    new STRf(21, Encoding.GetEncoding(1252)), "");
                // T_GUID sits between the DeviceID string and the DeviceName string; Guid_DeviceID
                // reads and writes its GUID member as a System.Guid.
                this.guid_DeviceID = TypeHelper.RegNewProperty<T_GUID>("");
                this.deviceName = TypeHelper.RegNewProperty<STRf>(
                    new STRf(21, Encoding.GetEncoding(1252)), "");
                this.timeoutTa = TypeHelper.RegNewProperty<Numeric<UInt32>>("");
                this.capabilityS = TypeHelper.RegNewProperty<Numeric<UInt16>>("");
                this.reqMCapability = TypeHelper.RegNewProperty<Numeric<UInt16>>("");
                this.swVers = TypeHelper.RegNewProperty<STRf>(
                    new STRf(21, Encoding.GetEncoding(1252)), "");
                this.noInitFlag = TypeHelper.RegNewProperty<BOOLEAN>("");
                this.huaOn = TypeHelper.RegNewProperty<BOOLEAN>("");
                this.bcGroupOn = TypeHelper.RegNewProperty<Numeric<byte>>("");
                this.bcGroup = TypeHelper.RegNewProperty<Numeric<byte>>("");
                this.optProps = TypeHelper.RegNewProperty<T_optionalProperties>("");

            } // constructor


            /// <summary>
            /// SlaveStatCtrl and OptProps follow the nested-record pattern: get returns the live
            /// object, and set keeps whatever ReRegProperty returns.
            /// </summary>
            public T_SlaveStatCtrl SlaveStatCtrl
            {
                get { return this.slaveStatCtrl; }
                set { this.slaveStatCtrl = TypeHelper.ReRegProperty<T_SlaveStatCtrl>(this.slaveStatCtrl, value); }
            }

            public byte NonVolatileAddr
            {
                get { return this.nonVolatileAddr.Value; }
                set { this.nonVolatileAddr.Value = value; }
            }

            public byte VolatileAddr
            {
                get { return this.volatileAddr.Value; }
                set { this.volatileAddr.Value = value; }
            }

            public bool UseNonVolatileAddr
            {
                get { return this.useNonVolatileAddr.Value; }
                set { this.useNonVolatileAddr.Value = value; }
            }

            public string Serialnumber
            {
                get { return this.serialnumber.Value; }
                set { this.serialnumber.Value = value; }
            }

            public string UniqueGuid
            {
                get { return this.uniqueGuid.Value; }
                set { this.uniqueGuid.Value = value; }
            }

            public string DeviceID
            {
                get { return this.deviceID.Value; }
                set { this.deviceID.Value = value; }
            }

            public Guid Guid_DeviceID
            {
                get { return this.guid_DeviceID.GUID; }
                set { this.guid_DeviceID.GUID = value; }
            }

            public string DeviceName
            {
                get { return this.deviceName.Value; }
                set { this.deviceName.Value = value; }
            }

            /// <summary>
            /// Stored as UInt32 but exposed as int. Values above 2147483647 read back negative, so
            /// 4294967295 reads as -1, and setting -1 stores 4294967295.
            /// </summary>
            public int TimeoutTa
            {
                get { return (int)this.timeoutTa.Value; }
                set { this.timeoutTa.Value = (UInt32)value; }
            }

            /// <summary>
            /// Both capability words are UInt16 behind int properties; set wraps values outside
            /// 0..65535, so 65537 becomes 1.
            /// </summary>
            public int CapabilityS
            {
                get { return this.capabilityS.Value; }
                set { this.capabilityS.Value = (UInt16)value; }
            }

            public int ReqMCapability
            {
                get { return this.reqMCapability.Value; }
                set { this.reqMCapability.Value = (UInt16)value; }
            }

            public string SwVers
            {
                get { return this.swVers.Value; }
                set { this.swVers.Value = value; }
            }

            public bool NoInitFlag
            {
                get { return this.noInitFlag.Value; }
                set { this.noInitFlag.Value = value; }
            }

            public bool HuaOn
            {
                get { return this.huaOn.Value; }
                set { this.huaOn.Value = value; }
            }

            public byte BcGroupOn
            {
                get { return this.bcGroupOn.Value; }
                set { this.bcGroupOn.Value = value; }
            }

            public byte BcGroup
            {
                get { return this.bcGroup.Value; }
                set { this.bcGroup.Value = value; }
            }

            public T_optionalProperties OptProps
            {
                get { return this.optProps; }
                set { this.optProps = TypeHelper.ReRegProperty<T_optionalProperties>(this.optProps, value); }
            }

        } // T_SlaveStat



        /// <summary>
        /// One T_SlaveStat per sensor with a fixed count. The parameterless constructor keeps a
        /// fixed count of 2, unlike the storage containers, whose parameterless form is flexible.
        /// </summary>
        public class T_SlaveStatAll : BinStructBase
        {
            private BinStructArray<T_SlaveStat> slaveStatAll;


            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_SlaveStatAll(int sensors) : base()
            {
                this.slaveStatAll = this.TypeHelper.RegNewProperty<BinStructArray<T_SlaveStat>>
                    (new BinStructArray<T_SlaveStat>(sensors, true), "SlaveStatAll");
            }

            public T_SlaveStatAll()
                : this(2)
            {
            }

            /// <summary>
            /// After FromArray, the setter raises a notification with String.Empty instead of a
            /// single property name.
            /// </summary>
            public T_SlaveStat[] SlaveStatAll
            {
                get { return this.slaveStatAll.ToArray(); }
                set
                {
                    this.slaveStatAll.FromArray(value); 
                    RaisePropertyChanged(String.Empty);
                }
            }
        } // T_SlaveStatAll



        /// <summary>
        /// Editing limits for one entry: a From/To value range plus Stellenmax, Nkmax and Nkmin as
        /// signed bytes.
        /// </summary>
        public class T_EditLimit : BinStructBase
        {
            private Numeric<float> from;
            private Numeric<float> to;
            private Numeric<SByte> stellenmax;
            private Numeric<SByte> nkmax;
            private Numeric<SByte> nkmin;

            public T_EditLimit() : base()
            {
                // Registered as From, To, Stellenmax, Nkmax, Nkmin. The object initializers in
                // T_EditLimits set Nkmin before Nkmax, which has no effect on this order.
                this.from = TypeHelper.RegNewProperty<Numeric<float>>("");
                this.to = TypeHelper.RegNewProperty<Numeric<float>>("");
                this.stellenmax = TypeHelper.RegNewProperty<Numeric<SByte>>("");
                this.nkmax = TypeHelper.RegNewProperty<Numeric<SByte>>("");
                this.nkmin = TypeHelper.RegNewProperty<Numeric<SByte>>("");

            } // constructor


            public float From
            {
                get { return this.from.Value; }
                set { this.from.Value = value; }
            }

            public float To
            {
                get { return this.to.Value; }
                set { this.to.Value = value; }
            }

            public SByte Stellenmax
            {
                get { return this.stellenmax.Value; }
                set { this.stellenmax.Value = value; }
            }

            public SByte Nkmax
            {
                get { return this.nkmax.Value; }
                set { this.nkmax.Value = value; }
            }

            public SByte Nkmin
            {
                get { return this.nkmin.Value; }
                set { this.nkmin.Value = value; }
            }

        } // T_EditLimit


        /// <summary>
        /// Table of T_EditLimit entries built once in the constructor; the property only reads or
        /// replaces the table as a whole.
        /// </summary>
        public class T_EditLimits : BinStructBase
        {
            private BinStructArray<T_EditLimit> limits;

            public T_EditLimits() : base()
            {
                // The array size is the highest numeric value of MeasSys.T_Unit plus one, because
                // Enum.GetValues returns values sorted by their binary value and Last takes the
                // largest. It is created with false, so it is not a fixed-count array. i then
                // counts the slots filled below: the first block lands at index 0 and the
                // twenty-third at index 22.
                int i = 0;

                // for BinStructHelperLib all Arrays (even constant ones) must be a BinStructArray
                this.limits = this.TypeHelper.RegNewProperty<BinStructArray<T_EditLimit>>(new 
                    BinStructArray<T_EditLimit>((int)Enum.GetValues(typeof(MeasSys.T_Unit)).Cast
                    <MeasSys.T_Unit>().Last() + 1, false), "");

                // Slot 0. Only position ties each block to its index, so inserting or removing a
                // block moves every later limit to another index.
                this.limits[i++] = new T_EditLimit()
                {
                    From = -999999F,
                    To = 999999F,
                    Stellenmax = 6,
                    Nkmin = 5,
                    Nkmax = 0
                };

                // Slot 1. Slots 1, 2, 3 and 5 hold identical settings, as do slots 6 and 7; each
                // is still a separate T_EditLimit instance.
                this.limits[i++] = new T_EditLimit()
                {
                    From = -999.9F,
                    To = 999.9F,
                    Stellenmax = 4,
                    Nkmin = 1,
                    Nkmax = 1
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999.9F,
                    To = 999.9F,
                    Stellenmax = 4,
                    Nkmin = 1,
                    Nkmax = 1
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999.9F,
                    To = 999.9F,
                    Stellenmax = 4,
                    Nkmin = 1,
                    Nkmax = 1
                };

                // Slot 4.
                this.limits[i++] = new T_EditLimit()
                {
                    From = -9999F,
                    To = 9999F,
                    Stellenmax = 4,
                    Nkmin = 1,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999.9F,
                    To = 999.9F,
                    Stellenmax = 4,
                    Nkmin = 1,
                    Nkmax = 1
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999.9F,
                    To = 999.9F,
                    Stellenmax = 4,
                    Nkmin = 2,
                    Nkmax = 1
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999.9F,
                    To = 999.9F,
                    Stellenmax = 4,
                    Nkmin = 2,
                    Nkmax = 1
                };

                // Slot 8.
                this.limits[i++] = new T_EditLimit()
                {
                    From = -99999F,
                    To = 99999F,
                    Stellenmax = 5,
                    Nkmin = 2,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999999F,
                    To = 999999F,
                    Stellenmax = 6,
                    Nkmin = 2,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999999F,
                    To = 999999F,
                    Stellenmax = 6,
                    Nkmin = 2,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999999F,
                    To = 999999F,
                    Stellenmax = 6,
                    Nkmin = 2,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                { 
                    From = -99999.9F,
                    To = 99999.9F,
                    Stellenmax = 6,
                    Nkmin = 2,
                    Nkmax = 0
                };

                // Slot 13.
                this.limits[i++] = new T_EditLimit()
                {
                    From = -999999F,
                    To = 999999F,
                    Stellenmax = 6,
                    Nkmin = 1,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999.9F,
                    To = 999.9F,
                    Stellenmax = 4,
                    Nkmin = 3,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -99.999F,
                    To = 99.999F,
                    Stellenmax = 6,
                    Nkmin = 5,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -99999F,
                    To = 99999F,
                    Stellenmax = 5,
                    Nkmin = 2,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -99999F,
                    To = 99999F,
                    Stellenmax = 5,
                    Nkmin = 2,
                    Nkmax = 0
                };

                // Slot 18.
                this.limits[i++] = new T_EditLimit()
                {
                    From = -999999F,
                    To = 999999F,
                    Stellenmax = 6,
                    Nkmin = 2,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -999.9F,
                    To = 999.9F,
                    Stellenmax = 5,
                    Nkmin = 4,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -9999F,
                    To = 9999F,
                    Stellenmax = 5,
                    Nkmin = 4,
                    Nkmax = 0
                };

                this.limits[i++] = new T_EditLimit()
                {
                    From = -99999F,
                    To = 99999F,
                    Stellenmax = 5,
                    Nkmin = 2,
                    Nkmax = 0
                };

                // Slot 22, the last one filled here.
                this.limits[i++] = new T_EditLimit()
                {
                    From = -999999F,
                    To = 999999F,
                    Stellenmax = 6,
                    Nkmin = 0,
                    Nkmax = 0
                };

            } // constructor


            /// <summary>
            /// Exposes the table as an array; assigning one replaces the entries through FromArray.
            /// </summary>
            public T_EditLimit[] Limits
            {
                get { return this.limits.ToArray(); }
                set { this.limits.FromArray (value); }
            }

        } // T_EditLimits


        /// <summary>
        /// Stored configuration of one sensor: type code, address, an addressing GUID text of size
        /// 33 and a serial number of size 20, the same sizes as T_SlaveStat's UniqueGuid and
        /// Serialnumber. A 7-byte reserve and a 16-bit Crc follow.
        /// </summary>
        public class T_SensConf : BinStructBase
        {
            private Numeric<T_SType> sensType;
            private Numeric<byte> address;
            private STRf addressingGuid;
            private STRf serialnum;
            private NumericArray<byte> reserve1;
            private Numeric<UInt16> crc;

            public T_SensConf() : base()
            {
                // Registered as type, address, GUID text, serial number, reserve, then Crc last.
                this.sensType = TypeHelper.RegNewProperty<Numeric<T_SType>>("");
                this.address = TypeHelper.RegNewProperty<Numeric<byte>>("");
                this.addressingGuid = TypeHelper.RegNewProperty<STRf>(
                    new STRf(33, Encoding.GetEncoding(1252)), "");
                this.serialnum = TypeHelper.RegNewProperty<STRf>(
                    new STRf(20, Encoding.GetEncoding(1252)), "");
                this.reserve1 = TypeHelper.RegNewProperty<NumericArray<byte>>(
                    new NumericArray<byte>(7), "Reserve1");
                this.crc = TypeHelper.RegNewProperty<Numeric<UInt16>>("");
            }

            public T_SType SensType
            {
                get { return this.sensType.Value; }
                set { this.sensType.Value = value; }
            }

            /// <summary>
            /// int over a byte: 300 is stored as 44, and -1 as 255.
            /// </summary>
            public int Address
            {
                get { return this.address.Value; }
                set { this.address.Value = (byte)value; }
            }

            public string AddressingGuid
            {
                get { return this.addressingGuid.Value; }
                set { this.addressingGuid.Value = value; }
            }

            public string Serialnum
            {
                get { return this.serialnum.Value; }
                set { this.serialnum.Value = value; }
            }

            protected byte[] Reserve1
            {
                get { return this.reserve1.ToArray(); }
                set { this.reserve1.FromArray (value); }
            }

            /// <summary>
            /// int over UInt16, wrapping outside 0..65535 like the other such properties.
            /// </summary>
            public int Crc
            {
                get { return this.crc.Value; }
                set { this.crc.Value = (UInt16)value; }
            }

        } // T_SensConf



        /// <summary>
        /// Same count rules as T_SlaveStatAll: a fixed count, 2 by default, and a String.Empty
        /// notification after the array is replaced.
        /// </summary>
        public class T_SensConfAll : BinStructBase
        {
            private BinStructArray<T_SensConf> sensConfAll;


            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_SensConfAll(int sensors) : base()
            {
                this.sensConfAll = TypeHelper.RegNewProperty<BinStructArray<T_SensConf>>(
                    new BinStructArray<T_SensConf>(sensors, true), "");
            }

            public T_SensConfAll()
                : this(2)
            {
            }

            public T_SensConf[] SensConfAll
            {
                get { return this.sensConfAll.ToArray(); }
                set
                {
                    this.sensConfAll.FromArray(value);
                    RaisePropertyChanged(String.Empty);
                }
            }
        } // T_SensConfAll



        /// <summary>
        /// Old and new serial number, each a size-20 code page 1252 string like the serial fields
        /// of T_SlaveStat and T_SensConf.
        /// </summary>
        public class T_SensChangeInfo : BinStructBase
        {
            private STRf oldSerNum;
            private STRf newSerNum;

            public T_SensChangeInfo() : base()
            {
                this.oldSerNum = TypeHelper.RegNewProperty<STRf>(
                    new STRf(20, Encoding.GetEncoding(1252)), "");
                this.newSerNum = TypeHelper.RegNewProperty<STRf>(
                    new STRf(20, Encoding.GetEncoding(1252)), "");
            }

            public string OldSerNum
            {
                get { return this.oldSerNum.Value; }
                set { this.oldSerNum.Value = value; }
            }

            public string NewSerNum
            {
                get { return this.newSerNum.Value; }
                set { this.newSerNum.Value = value; }
            }

        } // T_SensChangeInfo



        /// <summary>
        /// Wraps the 16-bit device state word. The eleven read-only bit properties and LockState
        /// are all computed from the one Flags value. FlagsAsEnum shows the same bits as
        /// T_DeviceStateEnum, and writing Flags or FlagsAsEnum is the only way to change any of
        /// them.
        /// </summary>
        public class T_DeviceStateFlags : BinStructBase
        {
            private Numeric<UInt16> flags;


            /// <summary>
            /// Bit 0 is read through the enum's HasFlag, the others through BitOps.GetBit with the
            /// bit index. Both test the same word, since sensorPowered is 0x0001.
            /// </summary>
            public bool B00_sensorPowered
            {
                get
                {
                    return this.FlagsAsEnum.HasFlag(T_DeviceStateEnum.sensorPowered);
                }
            }

            public bool B01_searchingSensors
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 1);
                }
            }

            public bool B02_deployaAdresses
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 2);
                }
            }

            public bool B03_SensorStartupFinished
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 3);
                }
            }

            public bool B04_sensorToConfirm
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 4);
                }
            }

            public bool B05_devicePasswordSet
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 5);
                }
            }

            /// <summary>
            /// Index 6 matches deviceLocked = 0x0040; each B number here equals the exponent of its
            /// T_DeviceStateEnum value, for example B10 and 0x0400.
            /// </summary>
            public bool B06_deviceLocked
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 6);
                }
            }

            public bool B07_RFPowered
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 7);
                }
            }

            public bool B08_UinPowered
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 8);
                }
            }

            public bool B09_PRGPowered
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 9);
                }
            }

            public bool B10_SPowered
            {
                get
                {
                    return BitOps.GetBit(this.flags.Value, 10);
                }
            }

            /// <summary>
            /// Only the password bit decides whether a lock state exists. 0x0060 (password and
            /// locked bits) gives locked, and 0x0020 gives unlocked. 0x0040 alone gives nolock,
            /// because the locked bit is ignored without a password.
            /// </summary>
            public T_LockState LockState
            {
                get
                {
                    if (this.B05_devicePasswordSet)
                    {
                        if (this.B06_deviceLocked)
                        {
                            return T_LockState.locked;
                        }
                        else
                        {
                            return T_LockState.unlocked;
                        }
                    }
                    else
                    {
                        return T_LockState.nolock;
                    }
                }
            }

            public T_DeviceStateFlags() : base()
            {
                this.flags = TypeHelper.RegNewProperty<Numeric<UInt16>>("");
            }

            /// <summary>
            /// The setter raises a notification for Flags, FlagsAsEnum, LockState and every bit
            /// property, because they all derive from this one value and have no setters of their
            /// own. A new derived property needs its name added to this list.
            /// </summary>
            public UInt16 Flags
            {
                get { return this.flags.Value; }

                set
                {
                    this.flags.Value = value;
                    this.RaisePropertyChanged("Flags");
                    this.RaisePropertyChanged("FlagsAsEnum");
                    this.RaisePropertyChanged("LockState");
                    this.RaisePropertyChanged("B00_sensorPowered");
                    this.RaisePropertyChanged("B01_searchingSensors");
                    this.RaisePropertyChanged("B02_deployaAdresses");
                    this.RaisePropertyChanged("B03_SensorStartupFinished");
                    this.RaisePropertyChanged("B04_sensorToConfirm");
                    this.RaisePropertyChanged("B05_devicePasswordSet");
                    this.RaisePropertyChanged("B06_deviceLocked");
                    this.RaisePropertyChanged("B07_RFPowered");
                    this.RaisePropertyChanged("B08_UinPowered");
                    this.RaisePropertyChanged("B09_PRGPowered");
                    this.RaisePropertyChanged("B10_SPowered");
                }
            }

            /// <summary>
            /// Get casts the word to the flags enum. Set goes through Flags rather than the field,
            /// so all the notifications above still fire. Bits 11 to 15 pass through the cast
            /// unchanged even though the enum names none of them.
            /// </summary>
            public T_DeviceStateEnum FlagsAsEnum
            {
                get
                {
                    return (T_DeviceStateEnum)this.Flags;
                }

                set
                {
                    this.Flags = (UInt16)value;
                }
            }

        }


        /// <summary>
        /// Password change record with one of two layouts, chosen at construction. In the numeric
        /// layout only two UInt16 values are registered; in the text layout only two strings of
        /// size MaxLength + 1. The unregistered pair is still created, so every property works in
        /// both layouts.
        /// </summary>
        public class T_PswChng : BinStructBase
        {
            /// <summary>
            /// Public, static and writable. It is read when each instance is built, so a change
            /// affects only records created afterwards; with 12, each string gets size 13.
            /// </summary>
            public static int MaxLength = 12;
            private Numeric<UInt16> newPswNum;
            private Numeric<UInt16> oldPswNum;
            private STRf newPsw;
            private STRf oldPsw;

            /// <summary>
            /// Defaults to the text layout.
            /// </summary>
            public T_PswChng() : this(false) { }

            public T_PswChng(bool numeric) : base()
            {
                if (numeric)
                {
                    // Numeric layout: the new value is registered before the old one.
                    this.newPswNum = TypeHelper.RegNewProperty<Numeric<UInt16>>("NewPswNum");
                    this.oldPswNum = TypeHelper.RegNewProperty<Numeric<UInt16>>("OldPswNum");
                    // In numeric mode the string pair is created unregistered, with the same size,
                    // so NewPsw and OldPsw can still hold text.
                    this.newPsw = new STRf(MaxLength + 1, Encoding.GetEncoding(1252));
                    this.oldPsw = new STRf(MaxLength + 1, Encoding.GetEncoding(1252));
                }
                else
                {
                    this.newPsw = TypeHelper.RegNewProperty<STRf>(
                        new STRf(MaxLength + 1, Encoding.GetEncoding(1252)), "");
                    this.oldPsw = TypeHelper.RegNewProperty<STRf>(
                        new STRf(MaxLength + 1, Encoding.GetEncoding(1252)), "");
                    // In text mode the numeric pair is created unregistered, so the string setters
                    // have somewhere to write their parsed values.
                    this.newPswNum = new Numeric<UInt16>();
                    this.oldPswNum = new Numeric<UInt16>();
                }
            }

            public UInt16 NewPswNum
            {
                get { return this.newPswNum.Value; }
                set { this.newPswNum.Value = value; }
            }

            public UInt16 OldPswNum
            {
                get { return this.oldPswNum.Value; }
                set { this.oldPswNum.Value = value; }
            }

            /// <summary>
            /// Set stores the text and also parses it into newPswNum, so both layouts stay filled.
            /// "1234" gives 1234, while "ABCD" or "70000" (above 65535) give 0, because
            /// UInt16.TryParse leaves 0 on failure.
            /// </summary>
            public string NewPsw
            {
                get { return this.newPsw.Value; }
                set {
                    this.newPsw.Value = value;
                    UInt16 e;
                    UInt16.TryParse(value, out e);
                    this.newPswNum.Value = e;
                }
            }

            /// <summary>
            /// Same as NewPsw for the old password: the text is stored and its parsed UInt16, or 0,
            /// goes to oldPswNum.
            /// </summary>
            public string OldPsw
            {
                get { return this.oldPsw.Value; }
                set {
                    this.oldPsw.Value = value;
                    UInt16 e;
                    UInt16.TryParse(value, out e);
                    this.oldPswNum.Value = e;
                }
            }

            /// <summary>
            /// Upper-cases the text and accepts it only if every character is A to Z or passes
            /// Conv.IsNumeric, so lower-case letters count as letters: "abc12" is true and "ab-1"
            /// false. An empty string returns true. The loop does not stop at the first bad
            /// character, but the result stays false once set. psw must not be null, because
            /// ToUpper is called on it.
            /// </summary>
            public static bool CheckPswChars(string psw)
            {
                bool b = true;
                string t = psw.ToUpper();

                for (int i = 0; i < t.Length; i++)
                {
                    char c = t[i];

                    if ((c < 'A' || c > 'Z') && !Conv.IsNumeric(c))
                    {
                        b = false;
                    }
                }

                return b;

            } // CheckPswChars


            /// <summary>
            /// this check module is neccessary, because the standard bus switches may 
            /// prepare only a uint16 password element (atoi()). RL >= 3.8.8 ! 
            /// </summary>
            /// <param name="psw"></param>
            /// <returns></returns>
            public static bool CheckPswCompatibilityNumOnly(string psw)
            {
                // n stays 0 unless parsing succeeds, which lets the final n < 1 check also reject
                // inputs that failed earlier. "0042" passes (four digits, value 42), "0000" fails
                // at n < 1, and "123" and "12345" fail on length. Four digits top out at 9999, so
                // an accepted value always fits a UInt16. psw.Length throws for null.
                int n = 0;
                bool b = true;

                // exact 4 characters password only
                if (psw.Length != 4)
                {
                    b = false;
                }

                // it must be all numeric
                if (b)
                {
                    string t = psw;

                    for (int i = 0; i < t.Length; i++)
                    {
                        if (!Conv.IsNumeric(t[i]))
                        {
                            b = false;
                        }
                    }
                }

                // it must convertable to uint16 and value must be greater than zero
                if ((b == true) && (!Int32.TryParse(psw, out n)))
                {
                    b = false;
                }

                // Runs even when b is already false. n is still 0 then, so it only confirms the
                // rejection; for a parsed value it rejects 0000.
                if (n < 1)
                {
                    b = false;
                }

                return b;

            } // CheckPswCompatibilityNumOnly

        } // T_PswChng


        /// <summary>
        /// Relay bit byte: B01_rel_2 reads bit 1 and B00_rel_1 reads bit 0, so Flags = 0x02 makes
        /// only B01_rel_2 true.
        /// </summary>
        public class T_bfInfoRel : BinStructBase
        {
            private Numeric<byte> flags = new Numeric<byte>();

            public T_bfInfoRel() : base()
            {
                this.flags = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public byte Flags
            {
                set { this.flags.Value = value; }
                get { return this.flags.Value; }
            }

            public bool B00_rel_1
            {
                get { return BitOps.GetBit(this.flags.Value, 0); }
            }

            public bool B01_rel_2
            {
                get { return BitOps.GetBit(this.flags.Value, 1); }
            }
        } // T_bf_info_rel


        /// <summary>
        /// Two relay bit bytes, Relon then Delayed, each a T_bfInfoRel replaced through
        /// ReRegProperty.
        /// </summary>
        public class T_InfoRelays : BinStructBase
        {
            private T_bfInfoRel relon;
            private T_bfInfoRel delayed;

            public T_InfoRelays()
            {
                this.relon = TypeHelper.RegNewProperty<T_bfInfoRel>("Relon");
                this.delayed = TypeHelper.RegNewProperty<T_bfInfoRel>("Delayed");
            }

            public T_bfInfoRel Relon
            {
                get { return this.relon; }
                set { this.relon = TypeHelper.ReRegProperty<T_bfInfoRel>(this.relon, value); }
            }

            public T_bfInfoRel Delayed
            {
                get { return this.delayed; }
                set { this.delayed = TypeHelper.ReRegProperty<T_bfInfoRel>(this.delayed, value); }
            }
        }


        /// <summary>
        /// Four control bits in the low nibble; bits 4 to 7 have no accessor. Flags = 0x05 gives
        /// B00_ctrl_1 and B02_ctrl_3.
        /// </summary>
        public class T_bfInfoCtrl : BinStructBase
        {
            private Numeric<byte> flags = new Numeric<byte>();

            public T_bfInfoCtrl() : base()
            {
                this.flags = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public byte Flags
            {
                set { this.flags.Value = value; }
                get { return this.flags.Value; }
            }

            public bool B00_ctrl_1
            {
                get { return BitOps.GetBit(this.flags.Value, 0); }
            }

            public bool B01_ctrl_2
            {
                get { return BitOps.GetBit(this.flags.Value, 1); }
            }

            public bool B02_ctrl_3
            {
                get { return BitOps.GetBit(this.flags.Value, 2); }
            }

            public bool B03_ctrl_4
            {
                get { return BitOps.GetBit(this.flags.Value, 3); }
            }
        } // T_bf_info_ctrl


        /// <summary>
        /// All eight bits have accessors: bits 0 to 3 for the four ranges and bits 4 to 7 for the
        /// matching _h variants, so Flags = 0x11 sets both B00_rng_1 and B04_rng_1_h.
        /// </summary>
        public class T_bfInfoRange : BinStructBase
        {
            private Numeric<byte> flags = new Numeric<byte>();

            public T_bfInfoRange() : base()
            {
                this.flags = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public byte Flags
            {
                set { this.flags.Value = value; }
                get { return this.flags.Value; }
            }

            public bool B00_rng_1
            {
                get { return BitOps.GetBit(this.flags.Value, 0); }
            }

            public bool B01_rng_2
            {
                get { return BitOps.GetBit(this.flags.Value, 1); }
            }

            public bool B02_rng_3
            {
                get { return BitOps.GetBit(this.flags.Value, 2); }
            }

            public bool B03_rng_4
            {
                get { return BitOps.GetBit(this.flags.Value, 3); }
            }

            public bool B04_rng_1_h
            {
                get { return BitOps.GetBit(this.flags.Value, 4); }
            }

            public bool B05_rng_2_h
            {
                get { return BitOps.GetBit(this.flags.Value, 5); }
            }

            public bool B06_rng_3_h
            {
                get { return BitOps.GetBit(this.flags.Value, 6); }
            }

            public bool B07_rng_4_h
            {
                get { return BitOps.GetBit(this.flags.Value, 7); }
            }
        } // T_bf_info_rng


        /// <summary>
        /// Wraps one T_bfInfoCtrl byte as CtrlOn, replaced through ReRegProperty.
        /// </summary>
        public class T_InfoCtrl : BinStructBase
        {
            private T_bfInfoCtrl ctrlOn;

            public T_InfoCtrl()
            {
                this.ctrlOn = TypeHelper.RegNewProperty<T_bfInfoCtrl>("CtrlOn");
            }

            public T_bfInfoCtrl CtrlOn
            {
                get { return this.ctrlOn; }
                set { this.ctrlOn = TypeHelper.ReRegProperty<T_bfInfoCtrl>(this.ctrlOn, value); }
            }
        }


        /// <summary>
        /// Wraps one T_bfInfoRange byte as RangeOn, replaced through ReRegProperty.
        /// </summary>
        public class T_InfoRng : BinStructBase
        {
            private T_bfInfoRange rangeOn;

            public T_InfoRng()
            {
                this.rangeOn = TypeHelper.RegNewProperty<T_bfInfoRange>("RangeOn");
            }

            public T_bfInfoRange RangeOn
            {
                get { return this.rangeOn; }
                set { this.rangeOn = TypeHelper.ReRegProperty<T_bfInfoRange>(this.rangeOn, value); }
            }
        }


        #region Overrides ---------------------------------

        /// <summary>
        /// 16-bit override word with six accessors: bits 0 to 3 for four values and bits 4 and 5
        /// for two relays; the upper ten bits have no accessor. Flags = 0x0011 makes B00_ovr_val_1
        /// and B04_ovr_rel_1 true.
        /// </summary>
        public class T_bfInfoOvr : BinStructBase
        {
            private Numeric<UInt16> flags = new Numeric<UInt16>();

            public T_bfInfoOvr() : base()
            {
                this.flags = TypeHelper.RegNewProperty<Numeric<UInt16>>("");
            }

            public UInt16 Flags
            {
                set { this.flags.Value = value; }
                get { return this.flags.Value; }
            }

            public bool B00_ovr_val_1
            {
                get { return BitOps.GetBit(this.flags.Value, 0); }
            }

            public bool B01_ovr_val_2
            {
                get { return BitOps.GetBit(this.flags.Value, 1); }
            }

            public bool B02_ovr_val_3
            {
                get { return BitOps.GetBit(this.flags.Value, 2); }
            }

            public bool B03_ovr_val_4
            {
                get { return BitOps.GetBit(this.flags.Value, 3); }
            }

            public bool B04_ovr_rel_1
            {
                get { return BitOps.GetBit(this.flags.Value, 4); }
            }

            public bool B05_ovr_rel_2
            {
                get { return BitOps.GetBit(this.flags.Value, 5); }
            }
        } // T_bf_info_ovr


        /// <summary>
        /// Wraps one T_bfInfoOvr word as OverrideOn.
        /// </summary>
        public class T_InfoOverride : BinStructBase
        {
            private T_bfInfoOvr overrideOn;

            public T_InfoOverride()
            {
                this.overrideOn = TypeHelper.RegNewProperty<T_bfInfoOvr>("OverrideOn");
            }

            public T_bfInfoOvr OverrideOn
            {
                get { return this.overrideOn; }
                set { this.overrideOn = TypeHelper.ReRegProperty<T_bfInfoOvr>(this.overrideOn, value); }
            }
        }

        /// <summary>
        /// 16-bit word in which only bits 0 to 3 have accessors, named A to D; Flags = 0x000C gives
        /// B02_ovr_dum_C and B03_ovr_dum_D.
        /// </summary>
        public class T_bfInfoVal : BinStructBase
        {
            private Numeric<UInt16> flags = new Numeric<UInt16>();

            public T_bfInfoVal() : base()
            {
                this.flags = TypeHelper.RegNewProperty<Numeric<UInt16>>("");
            }

            public UInt16 Flags
            {
                set { this.flags.Value = value; }
                get { return this.flags.Value; }
            }

            public bool B00_ovr_dum_A
            {
                get { return BitOps.GetBit(this.flags.Value, 0); }
            }

            public bool B01_ovr_dum_B
            {
                get { return BitOps.GetBit(this.flags.Value, 1); }
            }

            public bool B02_ovr_dum_C
            {
                get { return BitOps.GetBit(this.flags.Value, 2); }
            }

            public bool B03_ovr_dum_D
            {
                get { return BitOps.GetBit(this.flags.Value, 3); }
            }

        } // T_bf_info_val


        /// <summary>
        /// Wraps one T_bfInfoVal word as ValSens.
        /// </summary>
        public class T_InfoValSens : BinStructBase
        {
           private T_bfInfoVal valSens;
            

            public T_InfoValSens()
            {
                this.valSens = TypeHelper.RegNewProperty<T_bfInfoVal>("ValSens");
            }

            public T_bfInfoVal ValSens
            {
                get { return this.valSens; }
                set { this.valSens = TypeHelper.ReRegProperty<T_bfInfoVal>(this.valSens, value); }
            }
        }


        #endregion ------------------------------------------------------

        #region Konfiguration ---------------------------------

        /// <summary>
        /// Configuration error bits of one measurand channel, bits 0 to 2, read as
        /// B00_noSensAssgnd, B01_measParamNotSup and B02_sensTypeDiff. Flags = 0x06 sets the last
        /// two.
        /// </summary>
        public class T_bfInfoChannelKonfErr : BinStructBase
        {
            private Numeric<byte> flags = new Numeric<byte>();

            public T_bfInfoChannelKonfErr() : base()
            {
                this.flags = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public byte Flags
            {
                set { this.flags.Value = value; }
                get { return this.flags.Value; }
            }

            public bool B00_noSensAssgnd
            {
                get { return BitOps.GetBit((uint)this.flags.Value, 0); }
            }

            public bool B01_measParamNotSup
            {
                get { return BitOps.GetBit((uint)this.flags.Value, 1); }
            }

            public bool B02_sensTypeDiff
            {
                get { return BitOps.GetBit((uint)this.flags.Value, 2); }
            }
        } // T_bf_info_channelKonfErr


        /// <summary>
        /// Only bit 0 is read, as B00_noMPAssgnd; Flags = 0x01 sets it.
        /// </summary>
        public class T_bfInfoRelayKonfErr : BinStructBase
        {
            private Numeric<byte> flags = new Numeric<byte>();

            public T_bfInfoRelayKonfErr() : base()
            {
                this.flags = TypeHelper.RegNewProperty<Numeric<byte>>("");
            }

            public byte Flags
            {
                set { this.flags.Value = value; }
                get { return this.flags.Value; }
            }

            public bool B00_noMPAssgnd
            {
                get { return BitOps.GetBit(this.flags.Value, 0); }
            }
        } // T_bf_info_relayKonfErr


        /// <summary>
        /// Error summary: five sensor error records regardless of the counts passed in, one channel
        /// configuration error byte per measurand, and one relay configuration error byte per
        /// relay, all with fixed counts.
        /// </summary>
        public class T_InfoErrors : BinStructBase
        {
            private BinStructArray<T_SensErr> sensorError;
            private BinStructArray<T_bfInfoChannelKonfErr> konfErrorChannel;
            private BinStructArray<T_bfInfoRelayKonfErr> konfErrorRelay;

            // This constructor is used if the element count is fixed by the client app.
            // While setting or getting properties in the bin struct, the true element count is ignored.
            // The defined element count is set over and over again.
            // This value can be adapted by the design time property.
            public T_InfoErrors(int measurands, int maxRelays) : base()
            {
                // The five is written here and is not taken from measurands.
                this.sensorError = TypeHelper.RegNewProperty<BinStructArray<T_SensErr>>(new 
                    BinStructArray<T_SensErr>(5, true), "SensorError");
                this.konfErrorChannel = TypeHelper.RegNewProperty<BinStructArray<
                        T_bfInfoChannelKonfErr>>(new  BinStructArray<T_bfInfoChannelKonfErr>
                    (measurands, true), "KonfErrorChannel");
                this.konfErrorRelay = TypeHelper.RegNewProperty<BinStructArray<
                        T_bfInfoRelayKonfErr>>(new  BinStructArray<T_bfInfoRelayKonfErr>(
                    maxRelays, true), "KonfErrorRelay");
            }


            /// <summary>
            /// This property has no setter. The other two properties expose the BinStructArray
            /// objects themselves and replace them through ReRegProperty.
            /// </summary>
            public T_SensErr[] SensorError
            {
                get { return this.sensorError.ToArray(); }
            }

            public BinStructArray<T_bfInfoChannelKonfErr> KonfErrorChannel
            {
                get { return this.konfErrorChannel; }
                set { this.konfErrorChannel = TypeHelper.ReRegProperty<BinStructArray<T_bfInfoChannelKonfErr>>(this.konfErrorChannel, value); }
            }

            public BinStructArray<T_bfInfoRelayKonfErr> KonfErrorRelay
            {
                get { return this.konfErrorRelay; }
                set { this.konfErrorRelay = TypeHelper.ReRegProperty<BinStructArray<T_bfInfoRelayKonfErr>>(this.konfErrorRelay, value); }
            }
        } // T_InfoErrors


        #endregion ------------------------------------------------------


        /// <summary>
        /// Codes 0 to 6; the names of codes 1 to 6 match the six info blocks of T_DetailedInfo
        /// (Overrides, Ctrls, Ranges, Relays, Errors, Val).
        /// </summary>
        public enum T_Icontype : byte
        {
            NoIcon = 0,
            overrides = 1,
            ctrls = 2,
            ranges = 3,
            relays = 4,
            errors = 5,
            val = 6
        }


        /// <summary>
        /// One info entry: a signed count and an icon type. Unlike most records here, the
        /// properties return the Numeric wrappers themselves, so callers read .Value. A wrapper is
        /// replaced through ReRegProperty.
        /// </summary>
        public class T_Info : BinStructBase
        {
            private Numeric<SByte> infoSubsCount;
            private Numeric<T_Icontype> icontype;

            public T_Info()
            {
                // InfoSubsCount is registered before Icontype.
                infoSubsCount = TypeHelper.RegNewProperty<Numeric<SByte>>("InfoSubsCount");
                icontype = TypeHelper.RegNewProperty<Numeric<T_Icontype>>("Icontype");
            }

            public Numeric<SByte> InfoSubsCount
            {
                get { return infoSubsCount; }
                set { infoSubsCount = TypeHelper.ReRegProperty<Numeric<SByte>>(infoSubsCount, value); }
            }
            public Numeric<T_Icontype> Icontype
            {
                get { return icontype; }
                set { icontype = TypeHelper.ReRegProperty<Numeric<T_Icontype>>(icontype, value); }
            }
        }

        /// <summary>
        /// Collects the info records: five T_Info entries, then the override, control, range and
        /// relay bit blocks, the error summary sized by measurands and maxRelays, and the value
        /// bits.
        /// </summary>
        public class T_DetailedInfo : BinStructBase
        {
            private BinStructArray<T_Info> infos;
            private T_InfoOverride overrides;
            private T_InfoCtrl ctrls;
            private T_InfoRng ranges;
            private T_InfoRelays relays;
            private T_InfoErrors errors;
            private T_InfoValSens val;

            public T_DetailedInfo(int measurands, int maxRelays)
            {
                // Five info entries regardless of the counts passed in.
                this.infos = TypeHelper.RegNewProperty<BinStructArray<T_Info>>(
                    new BinStructArray<T_Info>(5, true), "Infos");
                this.overrides = TypeHelper.RegNewProperty<T_InfoOverride>("Overrides");
                this.ctrls = TypeHelper.RegNewProperty<T_InfoCtrl>("Ctrls");
                this.ranges = TypeHelper.RegNewProperty<T_InfoRng>("Ranges");
                this.relays = TypeHelper.RegNewProperty<T_InfoRelays>("Relays");
                // Errors is the only child built from an explicit instance, because T_InfoErrors
                // needs the counts; the others are created through RegNewProperty with only a
                // name.
                this.errors = TypeHelper.RegNewProperty<T_InfoErrors>(
                    new T_InfoErrors(measurands, maxRelays), "Errors");
                this.val = TypeHelper.RegNewProperty<T_InfoValSens>("Val");
            }

            /// <summary>
            /// Exposes the BinStructArray itself, not an array, so callers can index it directly;
            /// set replaces it through ReRegProperty.
            /// </summary>
            public BinStructArray<T_Info> Infos
            {
                get { return this.infos; }
                set { this.infos = TypeHelper.ReRegProperty<BinStructArray<T_Info>>(this.infos, value); }
            }

            public T_InfoOverride Overrides
            {
                get { return this.overrides; }
                set { this.overrides = TypeHelper.ReRegProperty<T_InfoOverride>(this.overrides, value); }
            }

            public T_InfoCtrl Ctrls
            {
                get { return this.ctrls; }
                set { this.ctrls = TypeHelper.ReRegProperty<T_InfoCtrl>(this.ctrls, value); }
            }

            public T_InfoRng Ranges
            {
                get { return this.ranges; }
                set { this.ranges = TypeHelper.ReRegProperty<T_InfoRng>(this.ranges, value); }
            }

            public T_InfoRelays Relays
            {
                get { return this.relays; }
                set { this.relays = TypeHelper.ReRegProperty<T_InfoRelays>(this.relays, value); }
            }

            public T_InfoErrors Errors
            {
                get { return this.errors; }
                set { this.errors = TypeHelper.ReRegProperty<T_InfoErrors>(this.errors, value); }
            }

            public T_InfoValSens Val
            {
                get { return this.val; }
                set { this.val = TypeHelper.ReRegProperty<T_InfoValSens>(this.val, value); }
            }

        } // T_detailedInfo


    } // class GenericTransmitterTypes
}
