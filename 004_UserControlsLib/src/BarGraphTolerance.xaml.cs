/*
 * A gauge-like control stores a value with its minimum and maximum as dependency properties. It
 * also holds brushes for the pointer, the zero-difference indicator and the low, ok and high
 * zones, plus star widths for the low and high zones. PointerPosConverter turns six bound doubles
 * into a pointer offset. It scales the value across the width, halves it, and keeps it within
 * bounds that are symmetric about zero apart from the two pointer widths. The control class only
 * loads its markup, so all positioning depends on the converter receiving the value, the range and
 * the widths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data; // IMultiValueConverter
using System.Windows.Media;
using Utils;

namespace UserControlsLib {
   public partial class BarGraphTolerance : UserControl {
      private const double BgHighLowWidthDef = 0.20; // default value for the % width of the low and high bar graphs

      /// <summary>
      /// The default range of -100 to 100 with a value of 0 puts an unset value exactly halfway
      /// between the bounds.
      /// </summary>
      public static readonly DependencyProperty BgMinValProperty = DependencyProperty.Register("BgMinVal", typeof(double), typeof(BarGraphTolerance), new PropertyMetadata(-100d));
      public static readonly DependencyProperty BgMaxValProperty = DependencyProperty.Register("BgMaxVal", typeof(double), typeof(BarGraphTolerance), new PropertyMetadata(100d));
      public static readonly DependencyProperty BgValProperty    = DependencyProperty.Register("BgVal",    typeof(double), typeof(BarGraphTolerance), new PropertyMetadata(0d));
      public double BgMinVal { get { return (double)GetValue(BgMinValProperty);  } set { SetValue(BgMinValProperty, value);  } }
      public double BgMaxVal { get { return (double)GetValue(BgMaxValProperty);  } set { SetValue(BgMaxValProperty, value);  } }
      public double BgVal    { get { return (double)GetValue(BgValProperty);     } set { SetValue(BgValProperty, value);     } }

      /// <summary>
      /// Each default brush is a single object created once at registration and shared by every
      /// instance that does not assign its own brush.
      /// </summary>
      public static readonly DependencyProperty BgPointerBrushProperty            = DependencyProperty.Register("BgPointerBrush",            typeof(Brush),     typeof(BarGraphTolerance), new PropertyMetadata(new SolidColorBrush(Colors.Black)));
      public static readonly DependencyProperty BgZeroDiffIndicatorBrushProperty  = DependencyProperty.Register("BgZeroDiffIndicatorBrush",  typeof(Brush),     typeof(BarGraphTolerance), new PropertyMetadata(new SolidColorBrush(Colors.DarkGray)));
      public static readonly DependencyProperty BgHighBrushProperty               = DependencyProperty.Register("BgHighBrush",               typeof(Brush),     typeof(BarGraphTolerance), new PropertyMetadata(new SolidColorBrush(Colors.Red)));
      /// <summary>
      /// Low and high widths default to 0.20 star units, so they are proportional shares of the
      /// available space rather than fixed sizes.
      /// </summary>
      public static readonly DependencyProperty BgLowWidthProperty                = DependencyProperty.Register("BgLowWidth",                typeof(GridLength), typeof(BarGraphTolerance), new PropertyMetadata(new GridLength(BgHighLowWidthDef, GridUnitType.Star)));
      public static readonly DependencyProperty BgLowBrushProperty                = DependencyProperty.Register("BgLowBrush",                typeof(Brush),     typeof(BarGraphTolerance), new PropertyMetadata(new SolidColorBrush(Colors.Red)));
      public static readonly DependencyProperty BgHighWidthProperty               = DependencyProperty.Register("BgHighWidth",               typeof(GridLength), typeof(BarGraphTolerance), new PropertyMetadata(new GridLength(BgHighLowWidthDef, GridUnitType.Star)));
      public static readonly DependencyProperty BgOkBrushProperty                 = DependencyProperty.Register("BgOkBrush",                 typeof(Brush),     typeof(BarGraphTolerance), new PropertyMetadata(new SolidColorBrush(Colors.Green)));

      public Brush BgPointerBrush           { get { return (Brush)     GetValue(BgPointerBrushProperty);     } set { SetValue(BgPointerBrushProperty,     value); } }
      public Brush BgZeroDiffIndicatorBrush { get { return (Brush)     GetValue(BgZeroDiffIndicatorBrushProperty);  } set { SetValue(BgZeroDiffIndicatorBrushProperty,  value); } }
      public Brush BgHighBrush              { get { return (Brush)     GetValue(BgHighBrushProperty);        } set { SetValue(BgHighBrushProperty,        value); } }
      public GridLength BgLowWidth          { get { return (GridLength)GetValue(BgLowWidthProperty);         } set { SetValue(BgLowWidthProperty,         value); } }
      public Brush BgLowBrush               { get { return (Brush)     GetValue(BgLowBrushProperty);         } set { SetValue(BgLowBrushProperty,         value); } }
      public GridLength BgHighWidth         { get { return (GridLength)GetValue(BgHighWidthProperty);        } set { SetValue(BgHighWidthProperty,        value); } }
      public Brush BgOkBrush                { get { return (Brush)     GetValue(BgOkBrushProperty);          } set { SetValue(BgOkBrushProperty,          value); } }

      public BarGraphTolerance() {
         InitializeComponent();
      }
   }

   public class PointerPosConverter : IMultiValueConverter {
      public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
         // All six inputs must be doubles. If any is missing or of another type, UnsetValue is
         // returned, which makes the binding use its fallback instead of an offset.
         if (values.Length >= 6
          && values[0] is double && values[1] is double && values[2] is double && values[3] is double && values[4] is double && values[5] is double
         ) {
            double v   = (double)values[0];       // value
            double mnv = (double)values[1];       // minValue
            double mxv = (double)values[2];       // maxValue
            double w   = (double)values[3];       // width
            double rp  = (double)values[4];       // rectPointerWidth
            double rpf = (double)values[5];       // rectPointerFormerWidth

            double hw = w / 2;
            // Calc.LinApprox receives the minimum paired with -w and the maximum paired with w.
            // Its result is halved, putting the offset on the same scale as the half-width hw.
            double p  = Calc.LinApprox(v, mnv, -w, mxv, w) / 2;
            // A NaN result is replaced by an extreme. A value below the minimum becomes
            // Double.MinValue, any other value unequal to the minimum becomes Double.MaxValue, and
            // equality gives 0. The bounds applied next then bring these extremes back to an edge.
            if (Double.IsNaN(p)) {
               if (v < mnv) p = Double.MinValue;
               else if (v > mnv) p = Double.MaxValue;
               else p = 0;
            }
            // The bounds passed to Ranges.Limit extend each side of hw by the matching pointer
            // width, less one. For w = 200, rp = 10 and rpf = 8, hw is 100 and the bounds are -109
            // and 107.
            Ranges.Limit(ref p, -(hw + rp) + 1, hw + rpf - 1);
            return p;
         }
         return System.Windows.DependencyProperty.UnsetValue;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
         throw new NotSupportedException();  // because OneWay Binding is selected
      }
   }
}
