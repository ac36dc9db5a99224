/*
 * Extension methods that clamp values through UtilsStandard.Ranges.Limit.
 */
using System;

namespace ExtensionMethods
{
    public static class PelneLorExtensions
    {
        /// <summary>
        /// Gibt es mehr Tage, dann werden nur ganze Tage uebernommen, ansonsten nur Sekunden. 
        /// </summary>
        public static int Clamp(this TimeSpan timeSpan, int min, int max)
        {
            int val = 0;

            // The unit of the result depends on the span: one day or more clamps whole days, less
            // clamps whole seconds. One day and five hours with a max of 30 gives 1; 90 seconds
            // gives 90.
            if (timeSpan.Days > 0)
            {
                val = UtilsStandard.Ranges.Limit(((int)timeSpan.TotalDays), min, max);
            }
            else
            {
                val = UtilsStandard.Ranges.Limit(((int)timeSpan.TotalSeconds), min, max);
            }

            return val;
        }
        
        public static double Clamp(this double value, double min, double max)
        {
            return UtilsStandard.Ranges.Limit(value, min, max);
        }
    }
}
