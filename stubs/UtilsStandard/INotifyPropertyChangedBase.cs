// Stand-in for the maker's UtilsStandard library (not available): change notification helper.
using System;
using System.Collections.Generic;

namespace UtilsStandard
{
    public static class INotifyPropertyChangedBase
    {
        /// <summary>Stores value and calls changed when it differs from field.</summary>
        public static void SetProperty<T>(ref T field, T value, Action changed)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            changed?.Invoke();
        }
    }
}
