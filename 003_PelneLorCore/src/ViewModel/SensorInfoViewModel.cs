/*
 * Shows read-back information for one measurement point. Type, serial number, software version,
 * last fatal value and units are taken from the device's ReadData slave state at that index. Units
 * come from a known sensor description chosen by sensor type. Update tells bindings to re-read
 * everything.
 */
using PelneLor.Core.Data;
using PelneLor.Core.Model;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UtilsStandard;
using static UtilsStandard.MeasSys;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace PelneLor.Core.ViewModel
{
    public class SensorInfoViewModel : BaseViewModel
    {
        public string Type => Device.ReadData.SlaveStatesAll.SlaveStatAll[MeaspointNumber].DeviceName;
        public string Serialnumber => Device.ReadData.SlaveStatesAll.SlaveStatAll[MeaspointNumber].Serialnumber;
        public string SwVers
        {
            get
            {
                var slaveState = Device.ReadData.SlaveStatesAll.SlaveStatAll[MeaspointNumber];
                // The version text is empty unless the slave reports DevOnline; d3 pads the
                // capability to three digits, so 7 shows as C007.
                if (slaveState.SlaveStatCtrl.Online != T_BC_MEMBER_ST.DevOnline)
                    return "";
                else
                    return $"{slaveState.SwVers} C{slaveState.CapabilityS:d3}";
            }
        }
        public int LastFatal => Device.ReadData.SlaveStatesAll.SlaveStatAll[MeaspointNumber].OptProps.LastFatal;


        public DeviceBase Device { get; }
        public int MeaspointNumber { get; }
        public void Update()
        {
            RaisePropertyChanged(string.Empty);
        }
        public SensorInfoViewModel(DeviceBase Device, int measpointNumber)
        {
            this.Device = Device;
            MeaspointNumber = measpointNumber;
            Title = $"Meas. Point {(char)(MeaspointNumber + 65)}: ";
        }
        public SensorInfoViewModel() : this(new NLinkAnalog(), 0) // for better viewing in designer
        {
        }

        private T_Unit GetSensorUnits(int measpoint, int i)
        {
            INSens sens = null;
            T_Unit un = 0;
            // Each handled sensor type picks the first matching entry of Const.KnownNSenses; other
            // types leave sens null, and the result is 0.
            switch (Device.ReadData.SlaveStatesAll.SlaveStatAll[measpoint].SlaveStatCtrl.SensorType)
            {
                case T_SType.st_HT__XX:
                case T_SType.Sensor_T_HT_batt:
                    sens = Const.KnownNSenses.OfType<NSens_HT>().First();
                    break;
                case T_SType.Sensor_HT_CO2:
                    sens = Const.KnownNSenses.OfType<NSens_HT>().First();
                    // For the CO2 variant, indexes above 1 are pushed to Count so the range check
                    // below fails and 0 is returned; with i = 2 or 3 no unit is given.
                    if (i > 1)
                    {
                        i = sens.MeasuredQuantities.Count;
                    }
                    break;
                case T_SType.st_T___XX:
                    sens = Const.KnownNSenses.OfType<NSens_T>().First();
                    break;
            }

            if (sens != null && i < sens.MeasuredQuantities.Count)
            {
                un = MeasSys.GetStandardUnitFromQuantity(sens.MeasuredQuantities[i]);
            }
            return un;
        }
        /// <summary>
        /// The four unit properties ask for quantity indexes 0 to 3 of the point's sensor.
        /// </summary>
        public T_Unit MeasVal0Unit => GetSensorUnits(MeaspointNumber, 0);
        public T_Unit MeasVal1Unit => GetSensorUnits(MeaspointNumber, 1);
        public T_Unit MeasVal2Unit => GetSensorUnits(MeaspointNumber, 2);
        public T_Unit MeasVal3Unit => GetSensorUnits(MeaspointNumber, 3);

        /// <summary>
        /// Same test as the assignment model uses, but on ReadData rather than LocalData.
        /// </summary>
        public bool HasSensorAssigned => Device.IsKnownSensor(Device.ReadData.SlaveStatesAll.SlaveStatAll[MeaspointNumber]) && Device.ReadData.SlaveStatesAll.SlaveStatAll[MeaspointNumber].SlaveStatCtrl.Assigned;

    }
}
