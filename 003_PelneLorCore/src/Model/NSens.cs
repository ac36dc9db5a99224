/*
 * Describes, for two sensor kinds, which quantities may be shown, which units they may be shown
 * in, and which quantities the sensor measures itself. Each class fills its three lists once in
 * its constructor and exposes them through get-only INSens properties. In both classes every
 * measured quantity also appears in the allowed quantities.
 */
using System.Collections.Generic;
using UtilsStandard;
using static PelneLor.Core.Model.QuantityUnits;
using static UtilsStandard.MeasSys;

namespace PelneLor.Core.Model
{
    /// <summary>
    /// T_Rel_H __F
    /// </summary>
    public class NSens_HT : INSens
    {
        public List<T_Quantity> AllowedQuantities { get; }
        public List<T_Unit> AllowedUnits { get; }
        public List<T_Quantity> MeasuredQuantities { get; }
        public NSens_HT()
        {
            AllowedQuantities = new List<T_Quantity>
            {
                T_Quantity.Temp_ITS90,
                T_Quantity.VapPartP,
                T_Quantity.RelHumidity,
                T_Quantity.AbsHumidity,
                T_Quantity.SatVapP,
                T_Quantity.D_Val,
                T_Quantity.SpecEnthVap,
                T_Quantity.MixRatio,
                T_Quantity.DewPoint,
            };

            // Holds the units of QuantityUnits for each allowed quantity (absolute humidity,
            // temperature, D value, mixing ratio, relative humidity, enthalpy, vapour pressures),
            // except Kelvin, which is left out.
            AllowedUnits = new List<T_Unit>
            {
                T_Unit.mgPerM3,
                T_Unit.PPM,
                T_Unit.degCelsius,
                T_Unit.degFahrenheit,
                T_Unit.D,
                T_Unit.gPerKgInd,
                T_Unit.gPerKg,
                T_Unit.PercRH,
                T_Unit.kJPerKgInd,
                T_Unit.kJPerKg,
                T_Unit.hPa,
                T_Unit.Pa,
                T_Unit.Torr,
                T_Unit.mbar,
                T_Unit.psi04mps,
            };

            // Three of the nine allowed quantities, all taken from AllowedQuantities.
            MeasuredQuantities = new List<T_Quantity>
            {
                T_Quantity.RelHumidity,
                T_Quantity.Temp_ITS90,
                T_Quantity.VapPartP,
            };
        }
    }
    /// <summary>
    /// T_ITS90_ __F
    /// </summary>
    public class NSens_T : INSens
    {
        public List<T_Quantity> AllowedQuantities { get; }
        public List<T_Unit> AllowedUnits { get; }
        public List<T_Quantity> MeasuredQuantities { get; }
        public NSens_T()
        {
            AllowedQuantities = new List<T_Quantity>
            {
                T_Quantity.Temp_ITS90,
            };
            // Only Celsius and Fahrenheit: unlike QuantityUnits.q_Temperature, Kelvin is not
            // offered.
            AllowedUnits = new List<T_Unit>
            {
                T_Unit.degCelsius,
                T_Unit.degFahrenheit,
            };

            MeasuredQuantities = new List<T_Quantity>
            {
                T_Quantity.Temp_ITS90,
            };
        }
    }
}
