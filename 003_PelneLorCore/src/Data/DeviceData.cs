/*
 * Holds one transmitter's identity, its configuration and the stored value tables, and converts
 * stored values to and from the units the user has chosen. The constructor builds the tables and
 * fills them with defaults. Stored values are kept in the standard unit of each quantity, in
 * arrays whose slot order follows Conf.DeviceQuantities.Quantities. GetMeasurandValEx and
 * SetMeasurandValEx do all the unit work: they find a measurand's slot by looking up its quantity,
 * convert between the standard unit and the measurand's unit, and round or clamp the value. The
 * analog range, manual value and control accessors pick an array and pass it through those two
 * methods. The menu helpers build lists of quantities and units from the sensor type and
 * assignment that SlaveStatesAll reports for a measure point.
 */
using CommonResources.Resx;
using GenericTransmitterProfile;
using PelneLor.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilsStandard;
using static UtilsStandard.MeasSys;
using static CommonResources.Resx.TextRes;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace PelneLor.Core.Data
{
    /// <summary>
    /// Public read/write properties without XmlIgnore are part of the XML form of this object. The
    /// XmlIgnore ones (detailed info, sensor and channel tables, EEP status, output values, device
    /// state, manual-value mode) are left out of it.
    /// </summary>
    [Serializable]
    public class DeviceData : DataBase
    {
        public string FirmwareVersion { get; set; }

        public string DeviceName { get; set; }

        public byte HWLevel { get; set; }

        public string SerialNumber { get; set; }

        public Guid DeviceGuid { get; set; }

        public Byte DeviceSubID { get; set; }

        private T_Ana_Val_StorageAll _anaValStorage;

        /// <summary>
        /// Holds From/To range arrays. GetAnaRangeVal and SetAnaRangeVal index them by the output's
        /// source measurand, not by the output number, so outputs that share a source also share a
        /// range. It is null when the constructor got zero or fewer analog channels.
        /// </summary>
        public T_Ana_Val_StorageAll AnaValStorage
        {
            get => _anaValStorage;
            set => SetProperty(ref _anaValStorage, value);
        }

        private T_Man_Val_StorageAll _manValStorage;

        /// <summary>
        /// Holds one ManVal array per measurand, indexed by T_Measurand in GetManVal and SetManVal.
        /// Each slot holds a value in the standard unit of the device quantity at that position.
        /// </summary>
        public T_Man_Val_StorageAll ManValStorage
        {
            get => _manValStorage;
            set => SetProperty(ref _manValStorage, value);
        }

        private T_Ctrl_Val_StorageAll _ctrlValStorage;

        /// <summary>
        /// Holds per control channel the Setpoint, Hyst, ThreshH and ThreshL arrays that GetCtrlArr
        /// and SetCtrlArr select from. It is null when the constructor got zero or fewer control
        /// channels.
        /// </summary>
        public T_Ctrl_Val_StorageAll CtrlValStorage
        {
            get => _ctrlValStorage;
            set => SetProperty(ref _ctrlValStorage, value);
        }

        private T_conf _conf;

        public T_conf Conf
        {
            get => _conf;
            set => SetProperty(ref _conf, value);
        }

        private T_SlaveStatAll _slaveStatAll;

        /// <summary>
        /// The menu helpers read slots 0 to 3 of this as measure points A to D to get the sensor
        /// type and assignment of each.
        /// </summary>
        public T_SlaveStatAll SlaveStatesAll
        {
            get => _slaveStatAll;
            set => SetProperty(ref _slaveStatAll, value);
        }

        private T_DetailedInfo _detailedInfo;


        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public T_DetailedInfo DetailedInfo
        {
            get => _detailedInfo;
            set => SetProperty(ref _detailedInfo, value);
        }

        private T_MSensAll _mSensAll;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public T_MSensAll MSensAll
        {
            get => _mSensAll;
            set => SetProperty(ref _mSensAll, value);
        }

        private T_MChnlAll _mChnlAll;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public T_MChnlAll MChnlAll
        {
            get => _mChnlAll;
            set => SetProperty(ref _mChnlAll, value);
        }

        private T_EEPStatus _eepStatus;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public T_EEPStatus EEPStatus
        {
            get => _eepStatus;
            set => SetProperty(ref _eepStatus, value);
        }

        private T_AoutVals _aOutVals;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public T_AoutVals AOutVals
        {
            get => _aOutVals;
            set => SetProperty(ref _aOutVals, value);
        }

        private UInt16 _deviceState;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public UInt16 DeviceState
        {
            get => _deviceState;
            set => SetProperty(ref _deviceState, value);
        }

        private T_ManValMode _manValMode;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public T_ManValMode ManValMode
        {
            get => _manValMode;
            set => SetProperty(ref _manValMode, value);
        }

        /// <summary>
        /// Builds the storage objects from the given counts and then writes defaults into the
        /// measurands, analog outputs, analog ranges, control values and manual values. Conf must
        /// exist before the default loops run, because they all write through it.
        /// </summary>
        public DeviceData(int  measurands, int analogChannels, int ctrlChannels, int maxCtrlChannels, int relays, int maxRelays)
        {
            AnaValStorage = analogChannels > 0 ? new T_Ana_Val_StorageAll(analogChannels) : null;
            ManValStorage = measurands > 0 ? new T_Man_Val_StorageAll(measurands) : null;
            CtrlValStorage = ctrlChannels > 0 ? new  T_Ctrl_Val_StorageAll( ctrlChannels) : null;
            Conf = new T_conf(measurands, analogChannels, maxCtrlChannels, maxRelays);
            SlaveStatesAll = new T_SlaveStatAll(measurands);
            
            DetailedInfo = new T_DetailedInfo(measurands, maxRelays);

            // The default device quantity list is copied into a fixed 20-slot array, and
            // QuantityCount records how many slots are filled. For example, a default list of 9
            // fills slots 0 to 8, and slots 9 to 19 keep the enum's default value.
            Conf.DeviceQuantities.QuantityCount = (byte)DeviceTypeConstants.Default.DeviceQuantities.Length;
            var quantitiesTmp = new T_Quantity[20];
            for (int i = 0; i < Conf.DeviceQuantities.QuantityCount; i++)
            {
                quantitiesTmp[i] = DeviceTypeConstants.Default.DeviceQuantities[i];
            }
            Conf.DeviceQuantities.Quantities = quantitiesTmp;

            // Messgröße 1
            Conf.Measurement.Measurands[0].Source = T_Source.s_MeasPoint_A;
            // Measurands 0 and 1 are always set, so the measurand array needs at least two
            // entries. Measurands 2 and 3 are set only when the array is longer than two, and they
            // start with source s_none.
            Conf.Measurement.Measurands[0].Quantity = T_Quantity.q_RelHum;
            Conf.Measurement.Measurands[0].Unit = T_Unit.u_relHum;
            // Messgröße 2
            Conf.Measurement.Measurands[1].Source = T_Source.s_MeasPoint_A;
            Conf.Measurement.Measurands[1].Quantity = T_Quantity.q_Temperature;
            Conf.Measurement.Measurands[1].Unit = T_Unit.u_degreeC;
            if (Conf.Measurement.Measurands.Length > 2)
            {
                // Messgröße 3
                Conf.Measurement.Measurands[2].Source = T_Source.s_none;
                Conf.Measurement.Measurands[2].Quantity = T_Quantity.q_RelHum;
                Conf.Measurement.Measurands[2].Unit = T_Unit.u_relHum;
                // Messgröße 4
                Conf.Measurement.Measurands[3].Source = T_Source.s_none;
                Conf.Measurement.Measurands[3].Quantity = T_Quantity.q_Temperature;
                Conf.Measurement.Measurands[3].Unit = T_Unit.u_degreeC;
            }
            // 1013.25 is also the default stored in the pressure slot of the control setpoints and
            // manual values below.
            Conf.Measurement.AbsPressC = 1013.25;

            // Every analog output defaults to the 4-20 mA signal. Each output channel i gets
            // measurand i as its source.
            Conf.Analout.Signal = T_aOutSignal.AOS_4_20mA;
            for (int i = 0; i < Conf.Analout.Ch.Length; i++)
            {
                Conf.Analout.Ch[i].Source = (T_Measurand)(byte)i;
                float[] inVal20 = new float[Conf.Analout.Ch[i].Adjust.InVal20.Length];
                float[] outVal20 = new float[Conf.Analout.Ch[i].Adjust.OutVal20.Length];
                float[] inVal80 = new float[Conf.Analout.Ch[i].Adjust.InVal80.Length];
                float[] outVal80 = new float[Conf.Analout.Ch[i].Adjust.OutVal80.Length];
                // The adjustment arrays are allocated at their existing lengths, and only slots 0
                // and 1 are written. In each slot the input and output points are equal, and any
                // further slots stay zero.
                inVal20[0] = 7.2f; outVal20[0] = 7.2f;
                inVal80[0] = 16.8f; outVal80[0] = 16.8f;
                inVal20[1] = 2.0f; outVal20[1] = 2.0f;
                inVal80[1] = 8.0f; outVal80[1] = 8.0f;
                Conf.Analout.Ch[i].Adjust.InVal20 = inVal20;
                Conf.Analout.Ch[i].Adjust.OutVal20 = outVal20;
                Conf.Analout.Ch[i].Adjust.InVal80 = inVal80;
                Conf.Analout.Ch[i].Adjust.OutVal80 = outVal80;
                // This is stored as 1.0. With the 4-20 mA default, GetOnFail shows it as 2.0.
                Conf.Analout.Ch[i].Onfail = 1.0f;
            }

            // AnaValStorage is null when analogChannels is zero; like the control loop, this loop
            // then does nothing.
            for (int i = 0; i < AnaValStorage?.AnaStorage.Length; i++)
            {
                // Slots 0 to 8 of each range array are filled below. Any slots past 8 stay zero.
                float[] from = new float[AnaValStorage.AnaStorage[i].From.Length];
                float[] to = new float[AnaValStorage.AnaStorage[i].To.Length];

                // The trailing labels name the quantity of each slot. The slot order must match
                // the order of Conf.DeviceQuantities.Quantities, because GetMeasurandValEx and
                // SetMeasurandValEx find a measurand's slot by the position of its quantity in
                // that list. Values are in the standard unit.
                from[0] = -20.0f; to[0] = 80.0f;          //t_degreeC
                from[1] = 0.0f; to[1] = 100.0f;           //t_relHum
                from[2] = 0.0f; to[2] = 100.0f;           //t_absHum_m
                from[3] = 0.0f; to[3] = 500.0f;           //t_mixRat_m
                from[4] = 913.25f; to[4] = 1113.25f;      //t_atmPress
                from[5] = -50.0f; to[5] = 80.0f;          //t_dewPoint
                from[6] = 0.0f; to[6] = 50000.0f;         //t_satVapPress
                from[7] = 0.0f; to[7] = 500.0f;           //t_concentration
                from[8] = 0.0f; to[8] = 2000.0f;          //t_specEnth_m

                AnaValStorage.AnaStorage[i].From = from;
                AnaValStorage.AnaStorage[i].To = to;
            }

            // The loop bound comes from the control storage length, not from Conf.Ctrl.Ch. Each
            // control channel i gets measurand i as its source, just as the analog outputs do.
            for (int i = 0; i < CtrlValStorage?.CtrlStorage.Length; i++)
            {
                Conf.Ctrl.Ch[i].Source = (T_Measurand)(byte)i;
                float[] sp = new float[CtrlValStorage.CtrlStorage[i].Setpoint.Length];
                float[] hys = new float[CtrlValStorage.CtrlStorage[i].Hyst.Length];
                float[] high = new float[CtrlValStorage.CtrlStorage[i].ThreshH.Length];
                float[] low = new float[CtrlValStorage.CtrlStorage[i].ThreshL.Length];

                // Hysteresis is read and written through the differential conversion in GetCtrlVal
                // and SetCtrlVal. Its default is 1.0 in slots 0 to 7 and 10.0 in the last slot.
                sp[0] = 25.0f; hys[0] = 1.0f; high[0] = 50.0f; low[0] = 0.0f;       //t_degreeC
                sp[1] = 40.0f; hys[1] = 1.0f; high[1] = 60.0f; low[1] = 20.0f;      //t_relHum
                sp[2] = 20.0f; hys[2] = 1.0f; high[2] = 30.0f; low[2] = 10.0f;      //t_absHum_m
                sp[3] = 45.0f; hys[3] = 1.0f; high[3] = 90.0f; low[3] = 10.0f;      //t_mixRat_m
                sp[4] = 1013.25f; hys[4] = 1.0f; high[4] = 1100.0f; low[4] = 950.0f; //t_atmPress
                sp[5] = 10.0f; hys[5] = 1.0f; high[5] = 50.0f; low[5] = 10.0f;      //t_dewPoint
                sp[6] = 30.0f; hys[6] = 1.0f; high[6] = 200.0f; low[6] = 2.0f;      //t_satVapPress
                sp[7] = 8.0f; hys[7] = 1.0f; high[7] = 200.0f; low[7] = 2.0f;      //t_concentration
                sp[8] = 200.0f; hys[8] = 10.0f; high[8] = 1000.0f; low[8] = 100.0f;  //t_specEnth_m

                CtrlValStorage.CtrlStorage[i].Setpoint = sp;
                CtrlValStorage.CtrlStorage[i].Hyst = hys;
                CtrlValStorage.CtrlStorage[i].ThreshH = high;
                CtrlValStorage.CtrlStorage[i].ThreshL = low;
            }

            // The manual value defaults repeat the control setpoint defaults, slot for slot, in
            // the standard units.
            for (int i = 0; i < ManValStorage.ManStorage.Length; i++)
            {
                float[] ManValue = new float[ManValStorage.ManStorage[i].ManVal.Length];

                ManValue[0] = 25.0f;     //t_degreeC
                ManValue[1] = 40.0f;     //t_relHum
                ManValue[2] = 20.0f;     //t_absHum_m
                ManValue[3] = 45.0f;     //t_mixRat_m
                ManValue[4] = 1013.25f;  //t_atmPress
                ManValue[5] = 10.0f;   //t_dewPoint
                ManValue[6] = 30.0f;   //t_satVapPress
                ManValue[7] = 8.0f;    //t_concentration
                ManValue[8] = 200.0f;  //t_specEnth_m
                ManValStorage.ManStorage[i].ManVal = ManValue;
            }
        }


        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object. This one
        /// leaves every member of this class at its default, so the storages and Conf are null
        /// until they are assigned.
        /// </summary>
        public DeviceData() : base()
        {
        }

        public void SetInstrumentInfo(Guid guid, string serialNumber, string deviceName)
        {
            SerialNumber = serialNumber;
            DeviceName = deviceName;
            DeviceGuid = guid;
        }

        public void SetFirmwareVersionInfo(string swVer, UInt16 cap)
        {
            // The capability is padded to at least three digits. For example, swVer "2.1" with cap
            // 7 gives "2.1 C007", and cap 1234 gives "2.1 C1234".
            FirmwareVersion = string.Format(@"{0} C{1:d3}", swVer, cap);
        }

        public int GetQuantityOutIndex(T_Quantity q, T_Quantity[] def)
        {
            // Returns the position of the first match, or -1 when q is not in def. Callers treat
            // -1 as "quantity not stored".
            return Array.IndexOf(def, q);
        }

        /// <summary>
        /// Reads the stored value of the measurand's quantity from qa and converts it from the
        /// quantity's standard unit into the measurand's configured unit. If diffVal is true and
        /// the unit supports it, the differential converter is used, which GetCtrlVal requests for
        /// hysteresis. The result is then rounded to the unit's Nkmax decimal places.
        /// </summary>
        public double GetMeasurandValEx(T_Measurand measurand, ref float[] qa, bool diffVal)
        {
            double value;

            T_MeasurandSet set = Conf.Measurement.Measurands[(int)measurand ];
            // qa is addressed by the quantity's position in the device quantity list, not by the
            // measurand number.
            int index = GetQuantityOutIndex(set.Quantity, Conf.DeviceQuantities.Quantities);
            if(index >= 0)
            {
                value = qa[index];

                // If diffVal is true but the unit is not diff-convertible, the value falls back to
                // the normal conversion.
                if (diffVal && MeasSys.MS_DiffConvertibleUnit(set.Unit))
                {
                    value = MeasSys.MS_UnitDiffConverter(value, MeasSys.GetStandardUnitFromQuantity(set.Quantity), set.Unit);
                }
                else
                {
                    value = MeasSys.MS_UnitConverter(value, MeasSys.GetStandardUnitFromQuantity(set.Quantity), set.Unit);
                }
            }
            else
            {
                // When the quantity is not in the device list, nothing is read, and the method
                // returns 0 after rounding.
                value = 0;
            }

            // The number of decimals comes from the edit limits of the configured unit. Midpoints
            // round away from zero, so 21.25 with one decimal gives 21.3 and -21.25 gives -21.3.
            value = Math.Round(value, DeviceTypeConstants.Default.TEditLimits.Limits[(int)set.Unit].Nkmax, MidpointRounding.AwayFromZero);

            return value;
        }

        /// <summary>
        /// Does the reverse of GetMeasurandValEx. It clamps the value in the measurand's configured
        /// unit, converts it to the quantity's standard unit, and writes it as a float into the
        /// quantity's slot of qa. Callers then store qa back into the table it came from.
        /// </summary>
        public void SetMeasurandValEx(double value, T_Measurand measurand, ref float[] qa, bool diffVal)
        {
            T_MeasurandSet set = Conf.Measurement.Measurands[(int)measurand];

            // The entered value is clamped to the From/To edit limits of the measurand's unit
            // before it is converted to the standard unit.
            value = Ranges.Limit(value, DeviceTypeConstants.Default.TEditLimits.Limits[(int)set.Unit].From, DeviceTypeConstants.Default.TEditLimits.Limits[(int)set.Unit].To);
            if (diffVal && MeasSys.MS_DiffConvertibleUnit(set.Unit))
            {
                value = MeasSys.MS_UnitDiffConverter(value, set.Unit, MeasSys.GetStandardUnitFromQuantity(set.Quantity));
            }
            else
            {
                value = MeasSys.MS_UnitConverter(value, set.Unit, MeasSys.GetStandardUnitFromQuantity(set.Quantity));
            }

            // When the quantity is not in the device list, the converted value is dropped and qa
            // is left unchanged.
            int index = GetQuantityOutIndex(set.Quantity, Conf.DeviceQuantities.Quantities);
            if (index >= 0)
            {
                qa[index]   = (float)value;
            }
        }

        /// <summary>
        /// The dew point and frost point quantities have their own texts for the °C, °F and K
        /// units. Every other quantity uses the general unit texts. A pair that matches no case,
        /// such as dew point with a humidity unit, returns the empty string.
        /// </summary>
        public static string GetUnitText(T_Quantity q, T_Unit unit)
        {
            string txt = "";

            switch (q)
            {
                case T_Quantity.q_DewPoint:
                    switch (unit)
                    {
                        case T_Unit.u_degreeC: txt = Unit_q_dewpoint_u_degreeC; break;
                        case T_Unit.u_degreeF: txt = TextRes.Unit_q_dewpoint_u_degreeF; break;
                        case T_Unit.u_kelvin: txt = TextRes.Unit_q_dewpoint_u_kelvin; break;
                    }
                    break;
                case T_Quantity.q_FrostPoint:
                    switch (unit)
                    {
                        case T_Unit.u_degreeC: txt = TextRes.Unit_q_frostpoint_u_degreeC; break;
                        case T_Unit.u_degreeF: txt = TextRes.Unit_q_frostpoint_u_degreeF; break;
                        case T_Unit.u_kelvin: txt = TextRes.Unit_q_frostpoint_u_kelvin; break;
                    } 
                    break;
                default:
                    switch (unit)
                    {
                        case T_Unit.u_degreeC: txt = TextRes.Unit_u_degreeC; break;
                        case T_Unit.u_degreeF: txt = TextRes.Unit_u_degreeF; break;
                        case T_Unit.u_kelvin: txt = TextRes.Unit_u_kelvin; break;
                        case T_Unit.u_dVal: txt = TextRes.Unit_u_dVal; break;
                        case T_Unit.u_relHum: txt = TextRes.Unit_u_relHum; break;
                        case T_Unit.u_absHum_m: txt = TextRes.Unit_u_absHum_m; break;
                        case T_Unit.u_absHum_i: txt = TextRes.Unit_u_absHum_i; break;
                        case T_Unit.u_mixRat_m: txt = TextRes.Unit_u_mixRat_m; break;
                        case T_Unit.u_mixRat_i: txt = TextRes.Unit_u_mixRat_i; break;
                        case T_Unit.u_specEnth_m: txt = TextRes.Unit_u_specEnth_m; break;
                        case T_Unit.u_specEnth_i: txt = TextRes.Unit_u_specEnth_i; break;
                        case T_Unit.u_p_hPa: txt = TextRes.Unit_u_p_hPa; break;
                        case T_Unit.u_p_Pa: txt = TextRes.Unit_u_p_Pa; break;
                        case T_Unit.u_p_kPa: txt = TextRes.Unit_u_p_kPa; break;
                        case T_Unit.u_p_bar: txt = TextRes.Unit_u_p_bar; break;
                        case T_Unit.u_p_mbar: txt = TextRes.Unit_u_p_mbar; break;
                        case T_Unit.u_p_mmHG: txt = TextRes.Unit_u_p_mmHG; break;
                        case T_Unit.u_p_mmH2O: txt = TextRes.Unit_u_p_mmH2O; break;
                        case T_Unit.u_p_psi: txt = TextRes.Unit_u_p_psi; break;
                        case T_Unit.u_p_inHG: txt = TextRes.Unit_u_p_inHG; break;
                        case T_Unit.u_p_inH2O: txt = TextRes.Unit_u_p_inH2O; break;
                        case T_Unit.u_c_ppm: txt = TextRes.Unit_u_c_ppm; break;
                    }
                    break;
            }

            return txt;
        }

        /// <summary>
        /// This wrapper always uses the normal conversion. Only the control accessors request the
        /// differential conversion.
        /// </summary>
        public double GetMeasurandVal(T_Measurand measurand, ref float[] qa)
        {
            return GetMeasurandValEx(measurand, ref qa, false);
        }

        /// <summary>
        /// This wrapper is private. Outside code sets values through SetAnaRangeVal, SetManVal or
        /// SetCtrlVal.
        /// </summary>
        private void SetMeasurandVal(double value, T_Measurand measurand, ref float[] qa)
        {
            SetMeasurandValEx(value, measurand, ref qa, false);
        }

        public T_Measurand GetAnOutSource(int channel)
        {
            return Conf.Analout.Ch[channel].Source;
        }

        /// <summary>
        /// If hrange is true, this reads the upper range value (To), otherwise the lower (From).
        /// The value is read from the source measurand's range arrays and shown in that measurand's
        /// unit. It needs AnaValStorage, which is null when the device has no analog channels.
        /// </summary>
        public double GetAnaRangeVal(int ao, bool hrange)
        {
            float[] qa;
            T_Measurand source = GetAnOutSource(ao);

            if (hrange)
            {
                qa = AnaValStorage.AnaStorage[(int)source].To;
            }
            else
            {
                qa = AnaValStorage.AnaStorage[(int)source].From;
            }

            return GetMeasurandVal(source, ref qa);
        }

        public void SetAnaRangeVal(double value, int ao, bool hrange)
        {
            float[] qa;
            T_Measurand source = GetAnOutSource(ao);

            if (hrange)
            {
                qa = AnaValStorage.AnaStorage[(int)source].To;
            }
            else
            {
                qa = AnaValStorage.AnaStorage[(int)source].From;
            }

            // The selected array is updated in place and then assigned back through the same
            // property. This puts the write through the storage's setter.
            SetMeasurandVal(value, source, ref qa);

            if (hrange)
            {
                AnaValStorage.AnaStorage[(int)source].To = qa;
            }
            else
            {
                AnaValStorage.AnaStorage[(int)source].From = qa;
            }
        }

        public string GetAOUnitText(int ao)
        {
            T_Measurand source = GetAnOutSource(ao);
            return GetMeasurandUnitText(source);
        }

        /// <summary>
        /// Both current signals share one unit text and both voltage signals share the other. Any
        /// other signal value gives the empty string.
        /// </summary>
        public string GetSignalUnitText()
        {
            string txt = @"";

            switch (Conf.Analout.Signal)
            {
                case T_aOutSignal.AOS_0_20mA:
                case T_aOutSignal.AOS_4_20mA:
                    txt = Unit_ao_iout;
                    break;
                case T_aOutSignal.AOS_0_10V:
                case T_aOutSignal.AOS_2_10V:
                    txt = Unit_ao_uout;
                    break;
            }

            return txt;
        }

        /// <summary>
        /// The on-fail value is stored halved for current signals and shown doubled. For example, a
        /// stored 1.0 shows as 2.0 under 4-20 mA and as 1.0 under 0-10 V, rounded to one decimal.
        /// </summary>
        public double GetOnFail(int ao)
        {
            double value = Conf.Analout.Ch[ao].Onfail;

            switch (Conf.Analout.Signal)
            {
                case T_aOutSignal.AOS_0_20mA:
                case T_aOutSignal.AOS_4_20mA:
                    value *= 2;
                    break;
            }
            return Math.Round(value, 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// This mirrors GetOnFail. Entering 3.0 under a current signal stores 1.5, and under a
        /// voltage signal stores 3.0. The value is neither clamped nor rounded.
        /// </summary>
        public void SetOnFail(double value, int ao)
        {
            switch (Conf.Analout.Signal)
            {
                case T_aOutSignal.AOS_0_20mA:
                case T_aOutSignal.AOS_4_20mA:
                    value /= 2;
                    break;
            }
            Conf.Analout.Ch[ao].Onfail = (float)value;
        }

        public string GetMeasurandUnitText(T_Measurand measurand)
        {
            T_MeasurandSet MeasSet = Conf.Measurement.Measurands[(int)measurand];
            return GetUnitText(MeasSet.Quantity, MeasSet.Unit);
        }

        /// <summary>
        /// Returns the quantities the measurement menu offers for a source. A measure point whose
        /// sensor type is not handled below gets an empty list, and so does any source other than
        /// the measure points and s_slave.
        /// </summary>
        public List<T_Quantity> GetAllowedQuantitiesMeasMenuAsList(T_Source source)
        {
            List<T_Quantity> asList = new List<T_Quantity>();

            INSens NSensTmp = null;

            // s_slave is handled as measure point B in this method and in GetAllowedUnitsBySource.
            if (source == T_Source.s_slave)
                source = T_Source.s_MeasPoint_B;

            if (source == T_Source.s_MeasPoint_A || source == T_Source.s_MeasPoint_B || source == T_Source.s_MeasPoint_C || source == T_Source.s_MeasPoint_D)
            {

                // Sources s_MeasPoint_A to s_MeasPoint_D map to slave slots 0 to 3, so the enum values of
                // these sources must start at 1 and stay contiguous.
                var slaveStat = SlaveStatesAll.SlaveStatAll[(byte)(source - 1)]?.SlaveStatCtrl;
                //if inputs are neigther GT_shield nor NSen_HT: return untouched list
                var slaveSensorType = slaveStat.SensorType;
                // A GT_shield input offers every device quantity. The T and HT sensor types are
                // limited only when a sensor is assigned.
                switch (slaveSensorType)
                {
                    case T_SType.GT_shield:
                        asList = new List<T_Quantity>(Conf.DeviceQuantities.Quantities);
                        break;
                    case T_SType.st_T___XX:
                    case T_SType.NSen_H:
                    case T_SType.st_HT__XX:
                    case T_SType.NSen_HTP:
                        if (slaveStat.Assigned)
                        {
                            //if sensor is assigned, check sensor->allowed quantities
                            switch (slaveSensorType)
                            {
                                case T_SType.st_T___XX:
                                    NSensTmp = (INSens)Const.KnownNSenses.OfType<NSens_T>().First();
                                    break;
                                case T_SType.NSen_H:
                                case T_SType.st_HT__XX:
                                case T_SType.NSen_HTP:
                                    NSensTmp = (INSens)Const.KnownNSenses.OfType<NSens_HT>().First();
                                    break;

                            }

                            // Intersect keeps the sensor's order and drops duplicates. A quantity
                            // appears only if both the sensor and the device list contain it.
                            if (NSensTmp != null)
                                asList = NSensTmp.AllowedQuantities.Intersect(new List<T_Quantity>(Conf.DeviceQuantities.Quantities)).ToList();
                        }
                        else
                        {
                            // take default
                            asList = new List<T_Quantity>(Conf.DeviceQuantities.Quantities);
                        }

                        break;
                }
            }


            // Returns a new list on every path, so callers may change it freely.
            return asList;
        }

        /// <summary>
        /// Returns a list with allowed units resulting from a certain quantity.
        /// </summary>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public List<T_Unit> GetUnitsFromQuantity(T_Quantity quantity)
        {
            // Each known quantity maps to its own list in QuantityUnits. Quantities without a case
            // get a new empty list.
            List<T_Unit> asList;

            switch (quantity) {
                case T_Quantity.q_none:
                    asList = QuantityUnits.q_none;
                    break;
                case T_Quantity.q_Temperature:
                    asList = QuantityUnits.q_Temperature;
                    break;
                case T_Quantity.q_DVal:
                    asList = QuantityUnits.q_DVal;
                    break;
                case T_Quantity.q_RelHum:
                    asList = QuantityUnits.q_RelHum;
                    break;
                case T_Quantity.q_AbsHum:
                    asList = QuantityUnits.q_AbsHum;
                    break;
                case T_Quantity.q_SpecEnth:
                    asList = QuantityUnits.q_SpecEnth;
                    break;
                case T_Quantity.q_AtmPress:
                    asList = QuantityUnits.q_AtmPress;
                    break;
                case T_Quantity.q_RelPress:
                    asList = QuantityUnits.q_RelPress;
                    break;
                case T_Quantity.q_DiffPress:
                    asList = QuantityUnits.q_DiffPress;
                    break;
                case T_Quantity.q_DewPoint:
                    asList = QuantityUnits.q_DewPoint;
                    break;
                case T_Quantity.q_FrostPoint:
                    asList = QuantityUnits.q_FrostPoint;
                    break;
                case T_Quantity.q_SatVapPress:
                    asList = QuantityUnits.q_SatVapPress;
                    break;
                case T_Quantity.q_VapPartPress:
                    asList = QuantityUnits.q_VapPartPress;
                    break;
                case T_Quantity.q_MixRat:
                    asList = QuantityUnits.q_MixRat;
                    break;
                case T_Quantity.q_Concentration:
                    asList = QuantityUnits.q_Concentration;
                    break;
                default:
                    asList = new List<T_Unit>();
                    break;
            }
            return asList;
        }

        /// <summary>
        /// Returns list in which a list of units resulting from the quantity is intersected with a list of units resulting from the source
        /// </summary>
        /// <param name="quantity"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public List<T_Unit> GetAllowedUnitsMeasMenuAsList(T_Quantity quantity, T_Source source)
        {
            // The quantity's units are the base list. The source's units narrow it only when the
            // source yields a non-empty list. For example, temperature units {°C, °F, K} with a
            // sensor list {°C, %rh} give {°C}, and an empty sensor list leaves all three.
            List<T_Unit> asList = new List<T_Unit>();
            List<T_Unit> quantityList = new List<T_Unit>();
            quantityList = GetUnitsFromQuantity(quantity);
            //get not lists that depend on quantity, but units that depend on source. 
            //because a sensor may have a list that is empty, the quantity list take precednece in this case
            asList = GetAllowedUnitsBySource(source);
            if (asList.Count > 0)
            {
                quantityList = quantityList.Intersect(asList).ToList();
            }


            return quantityList;
        }

        /// <summary>
        /// Returns a list with allowed units resulting from a certain source.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public List<T_Unit> GetAllowedUnitsBySource(T_Source source)
        {
            // A measure point with no assigned sensor, a GT_shield input or any non-measure-point
            // source yields an empty list. GetAllowedUnitsMeasMenuAsList reads an empty list as
            // "no restriction".
            List<T_Unit> asList = new List<T_Unit>();
            if (source == T_Source.s_slave)
                source = T_Source.s_MeasPoint_B;


            if (source == T_Source.s_MeasPoint_A || source == T_Source.s_MeasPoint_B || source == T_Source.s_MeasPoint_C || source == T_Source.s_MeasPoint_D)
            {
                var slaveStat = SlaveStatesAll.SlaveStatAll[(byte)(source - 1)].SlaveStatCtrl;
                // Source values s_MeasPoint_A to s_MeasPoint_D are reduced by one to get slave
                // slots 0 to 3, as in GetAllowedQuantitiesMeasMenuAsList.
                switch (slaveStat.SensorType)
                {
                    case T_SType.NSen_H:
                    case T_SType.st_HT__XX:
                    case T_SType.NSen_HTP:
                        if (slaveStat.Assigned)
                            asList = ((INSens)Const.KnownNSenses.OfType<NSens_HT>().First()).AllowedUnits;
                        break;
                    case T_SType.st_T___XX:
                        if (slaveStat.Assigned)
                            asList = ((INSens)Const.KnownNSenses.OfType<NSens_T>().First()).AllowedUnits;
                        break;
                }
            }

            return asList;
        }

        /// <summary>
        /// Manual values are indexed by measurand and read with the normal, non-differential
        /// conversion.
        /// </summary>
        public double GetManVal(T_Measurand measurand)
        {
            float[] qa = ManValStorage.ManStorage[(int)measurand].ManVal;
            return GetMeasurandVal(measurand, ref qa);
        }

        /// <summary>
        /// The value is clamped, converted and written into the measurand's ManVal array, and the
        /// array is then assigned back to its storage entry.
        /// </summary>
        public void SetManVal(double value, T_Measurand measurand)
        {
            float[] qa = ManValStorage.ManStorage[(int)measurand].ManVal;
            SetMeasurandVal(value, measurand, ref qa);
            ManValStorage.ManStorage[(int)measurand].ManVal = qa;
        }

        public string GetManValUnitText(T_Measurand measurand)
        {
            return GetMeasurandUnitText(measurand);
        }

        public T_Measurand GetCtrlRngSource(int channel)
        {
            return Conf.Ctrl.Ch[channel].Source;
        }

        public string GetCtrlRngUnitText(int channel)
        {
            T_Measurand source = GetCtrlRngSource(channel);
            return GetMeasurandUnitText(source);
        }

        /// <summary>
        /// Returns the storage array itself for the chosen parameter. A parameter outside the four
        /// cases returns null.
        /// </summary>
        public float[] GetCtrlArr(int channel, T_CtrlRngParameter param)
        {
            switch (param)
            {
                case T_CtrlRngParameter.crp_setpoint:
                    return CtrlValStorage.CtrlStorage[channel].Setpoint;
                case T_CtrlRngParameter.crp_threshL:
                    return CtrlValStorage.CtrlStorage[channel].ThreshL;
                case T_CtrlRngParameter.crp_threshH:
                    return CtrlValStorage.CtrlStorage[channel].ThreshH;
                case T_CtrlRngParameter.crp_hyst:
                    return CtrlValStorage.CtrlStorage[channel].Hyst;
            }

            return null;
        }

        /// <summary>
        /// A parameter outside the four cases changes nothing.
        /// </summary>
        public void SetCtrlArr(float[] value, int channel, T_CtrlRngParameter param)
        {
            switch (param)
            {
                case T_CtrlRngParameter.crp_setpoint:
                    CtrlValStorage.CtrlStorage[channel].Setpoint = value;
                    break;
                case T_CtrlRngParameter.crp_threshL:
                    CtrlValStorage.CtrlStorage[channel].ThreshL = value;
                    break;
                case T_CtrlRngParameter.crp_threshH:
                    CtrlValStorage.CtrlStorage[channel].ThreshH = value;
                    break;
                case T_CtrlRngParameter.crp_hyst:
                    CtrlValStorage.CtrlStorage[channel].Hyst = value;
                    break;
            }
        }

        /// <summary>
        /// The hysteresis parameter is the only one read with the differential conversion. Setpoint
        /// and thresholds use the normal conversion.
        /// </summary>
        public double GetCtrlVal(int channel, T_CtrlRngParameter param)
        {
            T_Measurand source = GetCtrlRngSource(channel);
            float[] tmp = GetCtrlArr(channel, param);
            return GetMeasurandValEx(source, ref tmp, param == T_CtrlRngParameter.crp_hyst);
        }

        /// <summary>
        /// The array is fetched and changed in place by SetMeasurandValEx, then written back with
        /// SetCtrlArr. The differential conversion is used only for hysteresis, matching
        /// GetCtrlVal.
        /// </summary>
        public void SetCtrlVal(double value, int channel, T_CtrlRngParameter param)
        {
            float[] tmp = GetCtrlArr(channel, param);
            T_Measurand source = GetCtrlRngSource(channel);
            SetMeasurandValEx(value, source, ref tmp, param == T_CtrlRngParameter.crp_hyst);
            SetCtrlArr(tmp, channel, param);
        }
    }
}
