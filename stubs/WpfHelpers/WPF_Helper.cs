// Stand-in for the maker's WPF_Helper library (not available): the WPF helpers and converters the controls call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using Utils.Ranges;

namespace WPF_Helper
{
    public static class WpfHelper
    {
        public static bool IsInDesignTime() => (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;

        public static void ScrollToEnd(this DataGrid dataGrid)
        {
            if (dataGrid.Items.Count > 0) dataGrid.ScrollIntoView(dataGrid.Items[dataGrid.Items.Count - 1]);
        }

        /// <summary>Clears every locally set value, so each property shows its default again.</summary>
        public static void ClearAllValues(this DependencyObject obj)
        {
            var props = new List<DependencyProperty>();
            for (var e = obj.GetLocalValueEnumerator(); e.MoveNext();)
                if (!e.Current.Property.ReadOnly) props.Add(e.Current.Property);
            foreach (var p in props) obj.ClearValue(p);
        }

        /// <summary>Like FrameworkElement.FindResource: the resource under key, throwing when there is none.</summary>
        public static object FindResource(this ResourceDictionary dictionary, object key) =>
            dictionary[key] ?? throw new ResourceReferenceKeyNotFoundException("Resource not found: " + key, key);
    }

    /// <summary>A WPF window as owner of a Windows Forms dialog.</summary>
    public class IWin32WindowWrp : System.Windows.Forms.IWin32Window
    {
        public IWin32WindowWrp(Window window) { Handle = new WindowInteropHelper(window).Handle; }
        public IntPtr Handle { get; private set; }
    }

    /// <summary>Shows a double with a fixed number of decimals; text back to double, coerced into a range if one is set.</summary>
    public class DoubleToStringConverter : IValueConverter
    {
        public class ConvertBackEventArgs : EventArgs
        {
            public object result;
        }

        readonly int Decimals;

        public DoubleToStringConverter(int decimals) { Decimals = decimals; }
        public DoubleRangeCoerce DoubleRangeCoerce { get; set; }
        public event EventHandler<ConvertBackEventArgs> ConvertBackEvent;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is double d ? d.ToString("F" + Decimals, culture) : DependencyProperty.UnsetValue;

        /// <summary>Text that is no number gives UnsetValue.</summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = DependencyProperty.UnsetValue;
            if (double.TryParse(value as string, NumberStyles.Float, culture, out double d))
                result = DoubleRangeCoerce != null ? DoubleRangeCoerce.Coerce(d) : d;
            ConvertBackEvent?.Invoke(this, new ConvertBackEventArgs() { result = result });
            return result;
        }
    }

    /// <summary>Shows an enum member by its Description attribute, or by its name when it has none.</summary>
    public class EnumToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FieldInfo field = value?.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
