/*
 * Exposes lists of allowed quantities, allowed units and measured quantities, typed with MeasSys
 * T_Quantity and T_Unit.
 */
using System.Collections.Generic;
using static UtilsStandard.MeasSys;

namespace PelneLor.Core.Model
{
    public interface INSens
    {
        List<T_Quantity> AllowedQuantities { get; }
        List<T_Unit> AllowedUnits { get; }
        List<T_Quantity> MeasuredQuantities { get; }
    }
}
