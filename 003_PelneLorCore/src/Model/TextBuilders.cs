/*
 * Renders a device's detailed status as fixed eight-row text pages for a display, and formats
 * numbers into fixed-width fields. A shared base class holds the current page index and supplies
 * next/previous commands that wrap around, plus change notification for binding. Each subclass
 * counts its pages from the device's DetailedInfo bit fields and rebuilds the current page's text
 * every time Text is read. The error view walks sensor errors, then channel configuration errors,
 * then relay configuration errors, and treats each entry with any non-zero byte as one page. The
 * overrides and validation-sensor views turn flag masks into rows, and the overrides view formats
 * manual values through FtoA.
 */
using GenericTransmitterProfile;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using PelneLor.Core.Data;
using PelneLor.Core.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UtilsStandard;

namespace PelneLor.Core.Model
{
    public class TextBuilders
    {
        /// <summary>
        /// Page titles. Index 4 heads the error pages, 5 the validation-sensor page and 0 the
        /// overrides pages; entries 1 to 3 take a {0:d} number.
        /// </summary>
        static string[] TXT_INFOTITLES = new string[]
        { "Overrides", "Control {0:d}", "Range {0:d}", "Relay {0:d}", "Errors/Warnings", "Val. Sensors" };

        /// <summary>
        /// Sensor slot labels for slots 0 to 3, also used as the prefix before a slave's serial
        /// number.
        /// </summary>
        static string[] TXT_letters = new string[] { "A:", "B:", "C:", "D:" };
        static string[] TXT_qmarks = new string[] { "?:", "?:", "?:", "?:" };
        /// <summary>
        /// Channel labels for measurands 0 to 3.
        /// </summary>
        static string[] TXT_numb = new string[] { "1:", "2:", "3:", "4:" };

        static string TXT_DASH = " •";

        static string TXT_FLAGS = "  Flags: ";

        /// <summary>
        /// Builder picks one entry per error: 1 for lost, 2 and 3 for the capability bits, 4 for a
        /// read error, 5 for an unknown type, and 0 when Flags is zero.
        /// </summary>
        static string[] TXT_SENSERRORS = new string[]{
          " MEAS. PAR. ERROR", " SENSOR NOT FOUND",  " MASTER CAP. ERROR", " SLAVE CAP. ERROR", " SENSOR READ ERROR", " SENS. TYPE UNKNOWN"
        };

        /// <summary>
        /// Entry 0 starts the update hint. Entry 1 follows it for slave capability errors, and
        /// entry 2 for master capability and unknown-type errors.
        /// </summary>
        static string[] TXT_CERR_UPDATE = new string[]{
          " Please update the", " sensor.", " transmitter."
        };

        static string[] TXT_TITLE_CH_ERR = new string[]{
          "Channel 1", "Channel 2", "Channel 3", "Channel 4"
        };
        static string[] TXT_TITLE_REL_ERR = new string[]{
          "Relay Out 1", "Relay Out 2" };

        /// <summary>
        /// Rows stacked under a channel or relay error title; the leading space indents them below
        /// the title.
        /// </summary>
        static string[] TXT_KONFERR = new string[]{
          " NO SENSOR ASSIGNED", " ", " MEAS. PARAMETER", " NOT SUPPORTED", " TYPES DIFFERENT", " SELECTED SOURCE", " SELECTED DEPENDECY", " CHANNEL NO SOURCE"
        };

        /// <summary>
        /// Indexed by the numeric value of T_Source, so the order must match that enum; entry 0
        /// also serves as the "None" text after a slot or channel label.
        /// </summary>
        static string[] TXT_MEASSOURCE = new string[]{
          "None", "Meas.Point A", "Meas.Point B", "Meas.Point C", "Meas.Point D", "Meas.Point E","Mean", "HSA TSBcomp", "HSC TSDcomp", "Meas. P. B-A"
        };
        /// <summary>
        /// Indexed by the byte value of a quantity, so the order must match MeasSys.T_Quantity.
        /// </summary>
        static string[] TXT_QUANTITY = new string[]{
          "None","Temperature", "DVal", "Rel. Humidity", "Abs. Humidity", "Spec. Enth.", "Atm Pressure", "Rel. Pressure", "Diff. Pressure", "Dewpoint", "Dew/Frostp.", "Sat.Vap.Press.", "Vap.Part.Press.", "Mix. Ratio", "Concentration"
        };

        /// <summary>
        /// Indexed by the numeric value of T_ChannelLink, so the order must match that enum.
        /// </summary>
        static string[] TXT_RELCHLINK = new string[]{
          "None (Off)", "Ctrl/Rng 1", "Ctrl/Rng 2","Ctrl/Rng 3","Ctrl/Rng 4",
                "Ctrl/Rng 1and2", "Ctrl/Rng 1or2", "Ctrl/Rng 3and4", "Ctrl/Rng 3or4", "On Error", "On System OK"
        };

        /// <summary>
        /// Only entries 3 (placeholder for a page with no rows), 5 and 7 (list headers) are read in
        /// this code.
        /// </summary>
        static string[] TXT_INFOTEXTDEC = new string[]{
          "{0:d}/{1:d}", "•", " set due to:", "unknown", " ", " are active:", " are pending:", " are connected:"
        };
        /// <summary>
        /// Indexed by T_RelOver; the timed entries take the minutes as {0:d}.
        /// </summary>
        static string[] TXT_RELOVER = new string[]{
                "Automatic", "Off", "On",
                "Off {0:d}min", "On {0:d}min"
        };

        /// <summary>
        /// Entry 0 takes the relay number and mode text, and entry 1 the manual-value mode text;
        /// entry 2 has no placeholder.
        /// </summary>
        static string[] TXT_INFOOVRR = new string[]{
          "Relay {0:d}({1})", "Man.Val({0})", "Sim. values from"
        };

        /// <summary>
        /// Indexed by T_ManValMode; the timed entry takes the minutes as {0:d}.
        /// </summary>
        static string[] TXT_MANVAL = new string[]{
          "No", "Yes", "Yes {0:d}min"
        };

        /// <summary>
        /// Returns only the text. Call FtoA_ when you also need the number of decimals actually
        /// shown.
        /// </summary>
        public static string FtoA(double n, int stellen, int nkstellen, int nullfill, bool forceZeroNeg, bool forceLoosePoint)
        {
            string s;
            FtoA_(out s, n, stellen, nkstellen, nullfill, forceZeroNeg, forceLoosePoint);

            return s;
        }

        /// <summary>
        /// Right-aligns abs(n) into stellen characters, not counting the point or the sign, and
        /// drops decimals one at a time until it fits; returns the decimal count used. Example:
        /// 123.456 with stellen 4 and nkstellen 2 first gives "123.46", which is 6 characters
        /// against a limit of 5 including the point; "123.5" then fits and 1 is returned. If the
        /// number is too wide even with zero decimals, the result is stellen dashes, so 12345 in a
        /// width of 4 gives "----".
        /// </summary>
        public static int FtoA_(out string s,
          double n, int stellen, int nkstellen, int nullfill, bool forceZeroNeg, bool forceLoosePoint)
        {
            bool hasPoint;
            int i = stellen;
            // A new NumberFormatInfo uses '.' as the separator, which the IndexOf checks rely on.
            // Formatting the absolute value keeps the sign out of the width test.
            s = string.Format(new System.Globalization.NumberFormatInfo
                        { NumberDecimalDigits = nkstellen }, "{0:F}", Math.Abs(n));

            hasPoint = s.IndexOf('.') >= 0;
            // The point does not take a digit position, so the limit grows by one while a point is
            // present.
            if (hasPoint)
                i++;
            while ((nkstellen > 0) && (s.Length > i))
            {
                nkstellen--;
                s = string.Format(new System.Globalization.NumberFormatInfo
                        { NumberDecimalDigits = nkstellen }, "{0:F}", Math.Abs(n));
            }
            hasPoint = s.IndexOf('.') >= 0;
            // At zero decimals the point is gone, so the extra position is taken back.
            if (!hasPoint && (i > stellen))
                i--;

            if (s.Length > i)
            {
                s =  "".PadLeft(stellen, '-');
            }
            else
            {
                // With forceLoosePoint a bare trailing point is shown even when no decimals
                // remain, e.g. "12.".
                if (forceLoosePoint && nkstellen == 0)
                {
                    s += '.';
                    hasPoint = true;
                }

                // Reversing lets the zero padding and the sign be appended at the end; the second
                // reversal then puts them in front. For example, 5 with nullfill 3 becomes "005",
                // and -5 becomes "-005".
                s = new string(Enumerable.Reverse(s).ToArray());
                if (hasPoint)
                    nullfill++;

                while (s.Length < nullfill)
                    s += "0";
                // forceZeroNeg shows a minus sign even for exactly zero.
                if ((n == 0.0 && forceZeroNeg) || (n < 0.0))
                    s += '-';

                s = new string(Enumerable.Reverse(s).ToArray());
            }
            // On the dash path this is 0, because the shrinking loop only ends with text that is
            // still too wide once the decimals have run out.
            return nkstellen;
        }

        /// <summary>
        /// Base for a paged info view. Subclasses supply the page count and the text of the page at
        /// Subinfo; the base adds the page indicator, visibility and the next/previous commands.
        /// </summary>
        public abstract class MenuDrawTexter: INotifyPropertyChanged
        {
            private string title;
            private int _subinfo;
            public abstract int GetSubInfoCount();
            protected string _text;
            protected T_DetailedInfo _info;
            protected DeviceBase Device;

            public string Text
            {
                // Rebuilt from the device data on every read, so a bound view refreshes the text
                // by raising a change for Text.
                get { return Builder(); }
            }

            public int Subinfo
            {
                get => _subinfo;
                set
                {
                    // SetProperty raises Subinfo only when the value changes, but the three
                    // derived names are raised on every set, so setting the same index still
                    // refreshes the bound text.
                    this.SetProperty(ref _subinfo, value);
                    RaisePropertyChanged("Text");
                    RaisePropertyChanged("TitlePP");
                    RaisePropertyChanged("PP");
                }
            }

            public string PP
            {
                // Shown 1-based: Subinfo 0 with three pages gives " (1/3)".
                get => " (" + (Subinfo + 1) + "/" + SubInfoCount + ")";
            }

            public string TitlePP
            {
                get => title + PP;
            }

            public string Title
            {
                get => title;
                set => title = value;
            }
            public CommandBase CloseCommand { get; set; }

            public NextSubInfoCommand NextSubInfo { get; set; }
            public PreviousSubInfoCommand PreviousSubInfo { get; set; }

            
            /// <summary>
            /// Each command keeps this instance so it can move the page index.
            /// </summary>
            protected MenuDrawTexter()
            {
                NextSubInfo = new NextSubInfoCommand(this);
                PreviousSubInfo = new PreviousSubInfoCommand(this);
            }


            public int SubInfoCount
            {
                // Recounted from the device data on each read, so it can change between two calls.
                get => GetSubInfoCount();
            }





            private bool _visible;

            public bool IsVisible
            {
                get => _visible;
                set => this.SetProperty(ref _visible, value);
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            internal void RaisePropertyChanged([CallerMemberName] string propertyName = "")
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Assigns and notifies only when the value differs. The name comes from the calling
            /// member, e.g. "Subinfo" or "IsVisible".
            /// </summary>
            protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = "")
            {
                if (!EqualityComparer<T>.Default.Equals(field, value))
                {
                    field = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
                }
            }

            /// <summary>
            /// Must return the text of the page at Subinfo; it runs each time Text is read.
            /// </summary>
            protected abstract string Builder();

            public class NextSubInfoCommand : CommandBase
            {
                private MenuDrawTexter texter;

                public NextSubInfoCommand(MenuDrawTexter texter)
                {
                    this.texter = texter;
                }

                public void RegisterChangedEvents()
                {
                }

                public override bool CanExecute(object parameter)
                {
                    return true;
                }

                public async override void Execute(object parameter)
                {

                    
                        // Moves to the first page after the last one. With zero pages the index
                        // stays 0.
                        if(texter.Subinfo >= (texter.SubInfoCount-1))
                        {
                            texter.Subinfo = 0;
                        } else
                        {
                            texter.Subinfo++;
                        }
                }
            }

            public class PreviousSubInfoCommand : CommandBase
            {
                private MenuDrawTexter texter;

                public PreviousSubInfoCommand(MenuDrawTexter texter)
                {
                    this.texter = texter;
                }

                public void RegisterChangedEvents()
                {
                }

                public override bool CanExecute(object parameter)
                {
                    return true;
                }

                public async override void Execute(object parameter)
                {

                        // Moves from the first page to the last one. With zero pages the index
                        // becomes 0 instead of -1.
                        if (texter.Subinfo <= 0)
                        {
                            texter.Subinfo = (texter.SubInfoCount == 0) ? 0 : texter.SubInfoCount - 1;
                        }
                        else
                        {
                            texter.Subinfo--;
                        }
                }
            }
        }

        /// <summary>
        /// Pages through every sensor error, channel configuration error and relay configuration
        /// error entry that has any non-zero byte, in that order.
        /// </summary>
        public class MenuDrawTexterErrors:MenuDrawTexter
        {

            public MenuDrawTexterErrors(DeviceBase device)
            {
                Device = device;
                _info = Device.ReadData.DetailedInfo;
                Title = "Error";
            }
            
            public override int GetSubInfoCount()
            {
                // Counts exactly the entries that Builder's three scans count, so each page index
                // from 0 to the count minus one selects one error.
                int num = 0;
                foreach (T_SensErr p in _info.Errors.SensorError)
                {
                    if (p.ToByteBuff().Any(x => x != 0))
                        num++;
                }

                foreach (T_bfInfoChannelKonfErr p in _info.Errors.KonfErrorChannel.ToArray())
                {
                    if (p.ToByteBuff().Any(x => x != 0))
                        num++;
                }

                foreach (T_bfInfoRelayKonfErr p in _info.Errors.KonfErrorRelay.ToArray())
                {
                    if (p.ToByteBuff().Any(x => x != 0))
                        num++;
                }

                return num;
            }
            protected override string Builder()
            {
                int i = 0;
                int j = 0;
                int k = 0;
                int num = 0;
                int num2 = 0;
                int num3 = 0;
                // The eight rows are joined at the end. Row 0 is the title, row 1 a 20-space
                // spacer, and the error text starts at row 2.
                List<string> sb1 = new List<string>()
                {
                    "", 
                    "                    ",
                    "",
                    "", 
                    "",
                    "",
                    "",
                    ""
                };
                int line = 1;
                string s2;
                // Row count; the relay rows advance the row index only while it is below this.
                int num4 = 8;
                line++;
                // Finds the sensor entry that matches the page, i.e. the (Subinfo+1)-th entry with
                // any non-zero byte. The do-while reads entry 0 before testing the length, so
                // SensorError must not be empty. Example: with non-zero entries at 1 and 3 and
                // Subinfo 1, the scan stops with i at 4 and num at 2.
                do
                {
                    if (_info.Errors.SensorError[i].ToByteBuff().Any(x => x != 0))
                        num++;
                    i++;
                }
                while ((i < _info.Errors.SensorError.Count()) && (num < (this.Subinfo + 1)));

                // This page is a sensor error only if enough sensor errors were found; otherwise
                // num carries their count into the channel scan. In the example, i-- gives slot 3,
                // shown as "D:".
                if ((num > 0) && (this.Subinfo < num))
                {
                    i--;
                    sb1[line] = TXT_letters[i];
                    // Serial number of the slave at the same slot index as the error entry.
                    sb1[line++] += Device.ReadData.SlaveStatesAll.SlaveStatAll[i].Serialnumber;
                    var v = Device.ReadData.SlaveStatesAll.SlaveStatAll[i].SlaveStatCtrl.SensorType;
                    switch (v)
                    {
                        // For this sensor type only the unknown-type and lost bits produce text,
                        // and unknown takes precedence.
                        case T_SType.st_T___XX:
                            if(_info.Errors.SensorError[i].B04_unknown)
                            {
                                sb1[line++] = TXT_SENSERRORS[5];
                                sb1[line++] = TXT_CERR_UPDATE[0];
                                
                                sb1[line++] = TXT_CERR_UPDATE[2];
                                
                            } else if (_info.Errors.SensorError[i].B00_lost)
                            {
                                sb1[line++] = TXT_SENSERRORS[1];
                            }
                            break;
                        case T_SType.NSen_H:
                        case T_SType.NSens_T2:
                        case T_SType.NSens_DP:
                        case T_SType.st_HT__XX:
                            {
                                
                                
                                // Non-zero Flags select one message in priority order: master
                                // capability, slave capability, lost, then read error.
                                if (_info.Errors.SensorError[i].Flags > 0)
                                {
                                    if (_info.Errors.SensorError[i].B01_capM)
                                    {
                                        sb1[line++] = TXT_SENSERRORS[2];
                                        sb1[line++] = TXT_CERR_UPDATE[0];

                                        sb1[line++] = TXT_CERR_UPDATE[2];
                                    }
                                    else if (_info.Errors.SensorError[i].B02_capS)
                                    {
                                        sb1[line++] = TXT_SENSERRORS[3];
                                        sb1[line++] = TXT_CERR_UPDATE[0];

                                        sb1[line++] = TXT_CERR_UPDATE[1];
                                    }
                                    else if (_info.Errors.SensorError[i].B00_lost)
                                    {
                                        sb1[line++] = TXT_SENSERRORS[1];
                                    }
                                    else if (_info.Errors.SensorError[i].B03_readErr)
                                    {
                                        sb1[line++] = TXT_SENSERRORS[4];
                                    }
                                }
                                else
                                {
                                    // With Flags zero the entry was counted because of its other
                                    // bytes. It is shown as a measurement-parameter error,
                                    // followed by one row for each parameter marked invalid.
                                    sb1[line++] = TXT_SENSERRORS[0];
                                    sb1[line] = TXT_FLAGS;
                                    sb1[line++] += "not yet supported";
                                    
                                    // NSens_T2 is checked against pSensor_ISENS_T___XX and the
                                    // other types in this case against pSensor_ISENS_HT__XX;
                                    // position m in that list pairs with ParamErr[m].
                                    var v2 = v == T_SType.NSens_T2 ? MeasSys.pSensor_ISENS_T___XX : MeasSys.pSensor_ISENS_HT__XX;

                                    for (int m = 0; m < v2.Length; m++) { 
                                        if (_info.Errors.SensorError[i].ParamErr[m].B00_invalidVal)
                                        {
                                            var val = v2[m];
                                            // The parameter's quantity byte selects the
                                            // TXT_QUANTITY text.
                                            String txt = TXT_QUANTITY[(int)(byte)val];

                                            sb1[line] = TXT_DASH;
                                            sb1[line++] += txt;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Keeps counting with the channel entries; num2 + num is the running total
                    // across both lists. Example: with two sensor errors and Subinfo 2, the scan
                    // stops at the first non-zero channel entry.
                    do
                    {
                        if (_info.Errors.KonfErrorChannel[j].ToByteBuff().Any(x => x != 0))
                            num2++;
                        j++;
                    }
                    while (j < _info.Errors.KonfErrorChannel.Length && (num2 + num) < (this.Subinfo + 1));

                    // j-- steps back to the matching entry, whose index also selects the channel
                    // title and the measurand.
                    if ((num2 > 0) && (this.Subinfo < (num2 + num)))
                    {
                        j--;
                        sb1[line++] = TXT_TITLE_CH_ERR[j];
                        T_Source ss = Device.ReadData.Conf.Measurement.Measurands[j].Source;
                        switch (ss)
                        {
                            case T_Source.s_MeasPoint_A:
                            case T_Source.s_MeasPoint_B:
                            case T_Source.s_MeasPoint_C:
                            case T_Source.s_MeasPoint_D:
                                // Meas.Point A sits at index 1 of TXT_MEASSOURCE, so the source
                                // value minus one gives sensor slot 0 to 3 for the letter and
                                // serial lookups.
                                i = (byte)((int)ss - 1);
                                if (_info.Errors.KonfErrorChannel[j].B00_noSensAssgnd)
                                {
                                    sb1[line++] = TXT_KONFERR[5];
                                    sb1[line++] = TXT_DASH + TXT_MEASSOURCE[(int)ss];
                                    sb1[line++] = TXT_KONFERR[0];
                                    sb1[line++] = TXT_DASH + TXT_letters[i] + TXT_MEASSOURCE[0];
                                }
                                else if (_info.Errors.KonfErrorChannel[j].B01_measParamNotSup)
                                {
                                    sb1[line++] = TXT_KONFERR[2];
                                    sb1[line++] = TXT_KONFERR[3];
                                    MeasSys.T_Quantity ssss = Device.ReadData.Conf.Measurement.Measurands[j].Quantity;
                                    sb1[line++] = TXT_DASH + TXT_QUANTITY[(byte)ssss];
                                    sb1[line++] = TXT_DASH + TXT_letters[i] + Device.ReadData.SlaveStatesAll.SlaveStatAll[i].Serialnumber;
                                }

                                break;
                            // This source uses slots A and B together.
                            case T_Source.s_MeasPoint_B_A:
                                if (_info.Errors.KonfErrorChannel[j].B00_noSensAssgnd)
                                {
                                    sb1[line++] = TXT_KONFERR[5];
                                    sb1[line++] = TXT_DASH + TXT_MEASSOURCE[(int)ss];
                                    sb1[line++] = TXT_KONFERR[0];
                                    // Lists each of slots 0 and 1 that is not assigned. The row
                                    // index advances only after slot 0, so two unassigned slots
                                    // take two rows and an unassigned B alone takes one.
                                    for (int l = 0; l < 2; l++)
                                    {
                                        if (!this.Device.ReadData.SlaveStatesAll.SlaveStatAll[l].SlaveStatCtrl.Assigned)
                                        {
                                            sb1[line] = TXT_DASH + TXT_letters[l];
                                            sb1[line] += TXT_MEASSOURCE[(int)(byte)T_Source.s_none];
                                            if (l == 0) line++;
                                        }
                                    }
                                }
                                else if (_info.Errors.KonfErrorChannel[j].B02_sensTypeDiff)
                                {
                                    sb1[line++] = TXT_KONFERR[4];
                                    // Shows both serial numbers so the two differing sensors can
                                    // be identified.
                                    for (int l = 0; l < 2; l++)
                                    {
                                        sb1[line] = TXT_DASH + TXT_letters[l];
                                        sb1[line++] += this.Device.ReadData.SlaveStatesAll.SlaveStatAll[l].Serialnumber;
                                    }
                                }

                                break;
                        }
                    }
                    else
                    {
                        // Same scan over the relay entries; the running total now spans all three
                        // lists.
                        do
                        {
                            if (_info.Errors.KonfErrorRelay[k].ToByteBuff().Any(x => x != 0))
                                num3++;
                            k++;
                        }
                        while (k < _info.Errors.KonfErrorRelay.Length && (num3 + num2 + num) < (this.Subinfo + 1));
                        if ((num3 > 0) && (this.Subinfo < (num3 + num2 + num)))
                        {
                            k--;
                            sb1[line++] = TXT_TITLE_REL_ERR[k];
                            // The relay's channel link decides which channels are checked for a
                            // missing source.
                            T_ChannelLink sss = Device.ReadData.Conf.Relays.Ch[k].ChLink;
                            if (_info.Errors.KonfErrorRelay[k].B00_noMPAssgnd)
                            {
                                sb1[line++] = TXT_KONFERR[6];
                                sb1[line++] = TXT_DASH + TXT_RELCHLINK[(int)sss];
                                sb1[line++] = TXT_KONFERR[7];
                                switch (sss)
                                {
                                    case T_ChannelLink.CL_CTRL0:
                                    case T_ChannelLink.CL_CTRL1:
                                    case T_ChannelLink.CL_CTRL2:
                                    case T_ChannelLink.CL_CTRL3:
                                        // The link's numeric value minus one is the channel it
                                        // refers to. Only that channel is listed, and only if its
                                        // source is s_none.
                                        for (int l = 0; l < this.Device.ReadData.Conf.Measurement.Measurands.Length; l++)
                                        {
                                            if (((byte)((int)sss - 1)) == l)
                                            {
                                                if (this.Device.ReadData.Conf.Measurement.Measurands[l].Source == T_Source.s_none)
                                                {
                                                    sb1[line] = TXT_DASH + TXT_numb[l] + TXT_MEASSOURCE[0];
                                                    if (line < num4) line++;
                                                }
                                            }
                                        }
                                        break;
                                    case T_ChannelLink.CL_CTRL0AND1:
                                    case T_ChannelLink.CL_CTRL0OR1:
                                    case T_ChannelLink.CL_CTRL2AND3:
                                    case T_ChannelLink.CL_CTRL2OR3:
                                        for (int l = 0; l < this.Device.ReadData.Conf.Measurement.Measurands.Length; l++)
                                        {
                                            // Paired links check channels 0 and 1, or channels 2
                                            // and 3, and list each of them that has no source.
                                            if ((((sss == T_ChannelLink.CL_CTRL0AND1) || (sss == T_ChannelLink.CL_CTRL0OR1)) && ((l == 0) || (l == 1))) ||
                                                (((sss == T_ChannelLink.CL_CTRL2AND3) || (sss == T_ChannelLink.CL_CTRL2OR3)) && ((l == 2) || (l == 3))))
                                            {
                                                if (this.Device.ReadData.Conf.Measurement.Measurands[l].Source == T_Source.s_none)
                                                {
                                                    sb1[line] = TXT_DASH + TXT_numb[l] + TXT_MEASSOURCE[0];
                                                    if (line < num4) line++;
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                // The title is written last and is the same on every error page.
                sb1[0] = TXT_INFOTITLES[4].PadRight(20, ' ');
                s2 = String.Join("\r\n", sb1);
                return s2;

            }
        }
        /// <summary>
        /// Has up to two pages: relay overrides when OverrideOn has bits in 0x30, and manual
        /// measurand values when it has bits in 0x0F.
        /// </summary>
        public class MenuDrawTexterOverrides:MenuDrawTexter
        {

            public MenuDrawTexterOverrides(DeviceBase device)
            {
                Device = device;
                _info = Device.ReadData.DetailedInfo;
                Title = "Overrides";
            }

            public override int GetSubInfoCount()
            {
                int num = 0;
                // 0x0F holds the bits the manual-value page tests as 0x01 << measurand, and 0x30
                // gates the relay page. Each group with a set bit adds one page.
                T_bfInfoOvr bfPumpen = new T_bfInfoOvr()
                {
                    Flags = 0x0F
                };
                T_bfInfoOvr bfMan = new T_bfInfoOvr()
                {
                    Flags = 0x30
                };
                if ((_info.Overrides.OverrideOn.Flags & bfPumpen.Flags) > 0)
                    num++;
                if ((_info.Overrides.OverrideOn.Flags & bfMan.Flags) > 0)
                    num++;

                return num;
            }
            protected override string Builder()
            {
                int num;
                int line = 1;
                List<string> sb1 = new List<string>()
                {
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    ""
                };
                int num2 = 8;

                T_bfInfoOvr bfPumpen = new T_bfInfoOvr()
                {
                    Flags = 0x0F
                };
                T_bfInfoOvr bfRelOvrr1 = new T_bfInfoOvr()
                {
                    Flags = 0x01
                };
                T_bfInfoOvr bfMan = new T_bfInfoOvr()
                {
                    Flags = 0x30
                };
                bool b0_1 = ((_info.Overrides.OverrideOn.Flags & bfMan.Flags) > 0);
                bool b0_0 = ((_info.Overrides.OverrideOn.Flags & bfPumpen.Flags) > 0);

                // The relay page takes page 0 whenever its bits are set; the title index is 0 here
                // because Subinfo is 0.
                if ((Subinfo == 0) && b0_1)
                {
                    sb1[0] = TXT_INFOTITLES[SubInfoCount == 0 ? 0 : Subinfo].PadRight(20, ' ');
                    sb1[line++] = TXT_INFOTEXTDEC[5];
                    line++;
                    for (num = 0; num < Device.ReadData.Conf.Relays.Ch.Length; num++)
                    {
                        // Relay 0 is tested with B04_ovr_rel_1 and every other index with
                        // B05_ovr_rel_2.
                        if (num == 0 ? _info.Overrides.OverrideOn.B04_ovr_rel_1 : _info.Overrides.OverrideOn.B05_ovr_rel_2)
                        {
                            // The mode is the constant RO_AUT and its text is formatted with 10
                            // minutes. A row is added only when the mode's numeric value is above
                            // zero.
                            var relay = T_RelOver.RO_AUT;
                            String s5 = String.Format(TXT_RELOVER[(int)relay], 10);
                            if ((int)relay > 0)
                                sb1[line++] = String.Format(TXT_INFOOVRR[0], num + 1, s5);
                        }

                    }
                }
                else if (((Subinfo == 0) || ((Subinfo == 1) && (SubInfoCount >= 2)) && b0_1) && b0_0)
                {

                    // This branch needs the manual bits plus either Subinfo 0 with no relay bits,
                    // or Subinfo 1 with both groups set, because && binds tighter than ||.
                    // Example: flags 0x31 give two pages, relays on page 0 and this page on page
                    // 1; flags 0x01 give one page, shown here.
                    sb1[0] = TXT_INFOTITLES[0].PadRight(20, ' ');
                    sb1[line++] = TXT_INFOTEXTDEC[5];
                    line++;
                    // Rows follow only when the manual-value mode's numeric value is above zero;
                    // the timed text is formatted with 10 minutes.
                    T_ManValMode sss = Device.ReadData.ManValMode;
                    String s4 = String.Format(TXT_MANVAL[(int)sss], 10);
                    if ((int)sss > 0)
                    {
                        sb1[line++] = String.Format(TXT_INFOOVRR[1], s4);

                        var measurands = Device.ReadData.Conf.Measurement.Measurands;

                        for (num = 0; num < measurands.Length; num++)
                        {
                            // Bit num of OverrideOn marks measurand num as manually set.
                            if ((_info.Overrides.OverrideOn.Flags & (bfRelOvrr1.Flags << num)) > 0)
                            {
                                sb1[line] = TXT_DASH + TXT_numb[num];


                                // The measurand's unit selects the edit limits whose maximum width
                                // and decimals format the value, with no zero fill.
                                T_EditLimit editLimit = DeviceTypeConstants.Default.TEditLimits.Limits[(int)measurands[num].Unit];
                                double val = Device.ReadData.GetManVal((T_Measurand)(byte)num);
                                String valText = TextBuilders.FtoA(val, editLimit.Stellenmax, editLimit.Nkmax, 0, false, false);
                                sb1[line] += valText + " ";
                                sb1[line] += Device.ReadData.GetManValUnitText((T_Measurand)(byte)num);
                                // Advances only while the index is below the eight-row count.
                                if (line < num2) line++;
                            }
                        }
                    }
                }

                // A row index of 3 means only the header and the blank row were written, so a
                // placeholder is shown. If neither branch ran, the index is still 1 and every row
                // stays empty.
                if (line == 3)
                    sb1[line++] = TXT_INFOTEXTDEC[3];

                String s2 = String.Join("\r\n", sb1);
                return s2;
            }
        }

        /// <summary>
        /// A single page that lists the sensor slots whose bit is set in ValSens.
        /// </summary>
        public class MenuDrawTexterValSensors:MenuDrawTexter
        {
            public MenuDrawTexterValSensors(DeviceBase device)
            {
                Device = device;
                _info = Device.ReadData.DetailedInfo;
                Title = "Val-Sensors";
            }

            public override int GetSubInfoCount()
            {
                int num = 0;
                // Any set bit gives one page; zero flags give none.
                if (_info.Val.ValSens.Flags > 0)
                    num++;

                return num;
            }
            protected override string Builder()
            { 
                int line = 1; 
                List<string> sb1 = new List<string>()
                {
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    ""
                };
                String s2;
                String s1 = "";
                int num2 = 8;
                T_bfInfoVal bfLsB_CH1 = new T_bfInfoVal()
                {
                    Flags = 0x01
                };
                int num;

                sb1[0] = TXT_INFOTITLES[5].PadRight(20, ' ');
                sb1[line++] = TXT_INFOTEXTDEC[7];
                line++;

                // TXT_INFOOVRR[2] has no placeholder, so this row is that entry unchanged.
                sb1[line++] = String.Format(TXT_INFOOVRR[2], s1);


                for (num = 0; num < Device.ReadData.Conf.Measurement.Measurands.Length; num++)
                {
                    // Bit num selects slot num, shown as its letter and the serial number of the
                    // matching slave.
                    if ((_info.Val.ValSens.Flags & (bfLsB_CH1.Flags << num)) > 0)
                    {
                        sb1[line] = TXT_DASH + TXT_letters[num] + Device.ReadData.SlaveStatesAll.SlaveStatAll[num].Serialnumber;
                        if (line < num2) line++;
                    }
                }

                if (line == 3)
                    sb1[line++] = TXT_INFOTEXTDEC[3];

                s2 = String.Join("\r\n", sb1);
                return s2;
            }
        }
    }
}
