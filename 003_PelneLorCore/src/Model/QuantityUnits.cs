/*
 * Lists, per quantity, the units a value of that quantity may be given in, as public static fields
 * shared by all code using the class. Each field is its own list instance, so lists with equal
 * contents, such as the three temperature-like ones, can be changed independently. A change to any
 * one list is seen by every user of that field.
 */
using UtilsStandard;
using System.Collections.Generic;
using static UtilsStandard.MeasSys;

namespace PelneLor.Core.Model
{
    public static class QuantityUnits
    {
        /// <summary>
        /// For quantities without a unit this holds the single entry T_Unit.none rather than being
        /// empty.
        /// </summary>
        public static List<T_Unit> q_none = new List<T_Unit>
        {
            T_Unit.none,
        };
        public static List<T_Unit> q_Temperature = new List<T_Unit>
        {
            T_Unit.degCelsius,
            T_Unit.degFahrenheit,
            T_Unit.Kelvin,
        };
        public static List<T_Unit> q_DVal = new List<T_Unit>
        {
            T_Unit.D,
        };
        public static List<T_Unit> q_RelHum = new List<T_Unit>
        {
            T_Unit.PercRH,
        };
        public static List<T_Unit> q_AbsHum = new List<T_Unit>
        {
            T_Unit.PPM,
            T_Unit.mgPerM3,
        };
        public static List<T_Unit> q_MixRat = new List<T_Unit>
        {
            T_Unit.gPerKg,
            T_Unit.gPerKgInd,
        };
        public static List<T_Unit> q_SpecEnth = new List<T_Unit>
        {
            T_Unit.kJPerKg,
            T_Unit.kJPerKgInd,
        };
        /// <summary>
        /// The same three units as q_Temperature, because dew and frost points are temperatures.
        /// </summary>
        public static List<T_Unit> q_DewPoint = new List<T_Unit>
        {
            T_Unit.degCelsius,
            T_Unit.degFahrenheit,
            T_Unit.Kelvin,
        };
        public static List<T_Unit> q_FrostPoint = new List<T_Unit>
        {
            T_Unit.degCelsius,
            T_Unit.degFahrenheit,
            T_Unit.Kelvin,
        };
        /// <summary>
        /// The same five units as q_VapPartPress, listed in a different order.
        /// </summary>
        public static List<T_Unit> q_SatVapPress = new List<T_Unit>
        {
            T_Unit.hPa,
            T_Unit.mbar,
            T_Unit.Pa,
            T_Unit.Torr,
            T_Unit.psi04mps,
        };
        public static List<T_Unit> q_VapPartPress = new List<T_Unit>
        {
            T_Unit.hPa,
            T_Unit.Pa,
            T_Unit.Torr,
            T_Unit.mbar,
            T_Unit.psi04mps,
        };
        /// <summary>
        /// The widest pressure list: it adds water-column, mercury-column and bar units to hPa, Pa,
        /// mbar and psi04mps.
        /// </summary>
        public static List<T_Unit> q_DiffPress = new List<T_Unit>
        {
            T_Unit.hPa,
            T_Unit.Pa,
            T_Unit.mmWC,
            T_Unit.mbar,
            T_Unit.InchesWC,
            T_Unit.inHg,
            T_Unit.psi04mps,
            T_Unit.FtH20,
            T_Unit.bar,
        };
        /// <summary>
        /// Atmospheric and relative pressure share the same three units.
        /// </summary>
        public static List<T_Unit> q_AtmPress = new List<T_Unit>
        {
            T_Unit.hPa,
            T_Unit.mbar,
            T_Unit.psi04mps,
        };
        public static List<T_Unit> q_RelPress = new List<T_Unit>
        {
            T_Unit.hPa,
            T_Unit.mbar,
            T_Unit.psi04mps,
        };
        /// <summary>
        /// Uses T_Unit.ppm, which is a different member from the PPM used by q_AbsHum, because C#
        /// names are case-sensitive.
        /// </summary>
        public static List<T_Unit> q_Concentration = new List<T_Unit>
        {
            T_Unit.ppm,
        };
    }
}
