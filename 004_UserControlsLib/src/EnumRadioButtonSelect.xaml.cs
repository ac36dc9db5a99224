/*
 * Shows one selectable item per value of the enum type in EnumType, inside the panel sp1:
 * RadioButtons for an ordinary enum, and CheckBoxes when the type carries FlagsAttribute so that
 * flag values can be combined. Changing EnumType or ValueConverterForLabel rebuilds every item.
 * Each item keeps its enum value in Tag, takes its style from RbStyle or CbStyle, and takes its
 * visibility from ItemVisibilityConverter. The selection lives in Checked, which binds two-way by
 * default: its change callback pushes the value into the items and raises CheckedChanged, while
 * clicks on items go through ItemCheckedChanged back into Checked. The radBut_CheckedDisable flag
 * stops these two directions from feeding each other.
 */
using Utils;
using WPF_Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Reflection;
using System.ComponentModel;

namespace UserControlsLib
{
    /// <summary>
    /// Interaktionslogik für EnumRadioButtonSelect.xaml
    /// </summary>
    public partial class EnumRadioButtonSelect : UserControl
    {
        /// <summary>
        /// Passed with RbGenerated for each new item, so a handler can adjust the item before it
        /// joins the panel.
        /// </summary>
        public class RbGeneratedEventArgs : EventArgs
        {
            public RbGeneratedEventArgs(object Button, Enum EnumVal) { this.Button = Button; this.EnumVal = EnumVal; }
            public object Button { get; private set; }
            public Enum EnumVal { get; private set; }
        }
        [Category(CategoryName)]
        public event EventHandler<RbGeneratedEventArgs> RbGenerated;

        /// <summary>
        /// Any change to RbAutoWidth reruns the width equalisation on the items that exist now;
        /// items created later are handled by the call at the end of each GenerateItems loop step.
        /// </summary>
        public static readonly DependencyProperty RbAutoWidthProperty
         = DependencyProperty.Register("RbAutoWidth", typeof(bool?), typeof(EnumRadioButtonSelect),
             new PropertyMetadata(null,
                 (se, ea) =>
                 {
                     var th = (se as EnumRadioButtonSelect);
                     th.RbSetWidth((bool?)ea.NewValue);
                 }));
        /// <summary>
        /// when the RadioButtons are generated, optionally set all their widths to the maximum
        /// </summary>
        [Category(CategoryName)]
        public bool? RbAutoWidth
        {
            set { SetValue(RbAutoWidthProperty, value); }
            get { return (bool?)GetValue(RbAutoWidthProperty); }
        }
        /// <summary>
        /// With null nothing changes. Otherwise every item's Width is reset to NaN (automatic) and
        /// items never laid out are measured and arranged with unlimited space, so ActualWidth
        /// holds their natural width; then the largest width is taken. With true every item gets
        /// that width, so natural widths 40, 65 and 52 all become 65. With false the items stay
        /// automatic. Every child must be a Control for the Cast to succeed.
        /// </summary>
        void RbSetWidth(bool? on)
        {
            if (on.HasValue)
            {
                var rbts = sp1.Children.Cast<Control>();
                // Max throws on an empty sequence, so an empty panel is skipped.
                if (rbts.Count() > 0)
                {
                    double wMax = rbts.Max(x => { x.Width = double.NaN; if (x.ActualWidth == 0) { x.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity)); x.Arrange(new Rect(0, 0, x.DesiredSize.Width, x.DesiredSize.Height)); } return x.ActualWidth; });
                    if (on == true)
                        foreach (Control bt in rbts)
                            bt.Width = wMax;
                }
            }
        }
        /// <summary>
        /// Style for generated CheckBoxes; while it is null, the binding set up in
        /// GenerateItems&lt;T&gt; falls back to the CbDefaultStyle resource.
        /// </summary>
        public static readonly DependencyProperty CbStyleProperty
           = DependencyProperty.Register("CbStyle", typeof(Style), typeof(EnumRadioButtonSelect),
               new PropertyMetadata(null));
        [Category(CategoryName)]
        public Style CbStyle
        {
            set { SetValue(CbStyleProperty, value); }
            get { return (Style)GetValue(CbStyleProperty); }
        }

        /// <summary>
        /// Style for generated RadioButtons; while it is null, the binding set up in
        /// GenerateItems&lt;T&gt; falls back to the RbDefaultStyle resource.
        /// </summary>
        public static readonly DependencyProperty RbStyleProperty
           = DependencyProperty.Register("RbStyle", typeof(Style), typeof(EnumRadioButtonSelect),
               new PropertyMetadata(null));
        [Category(CategoryName)]
        public Style RbStyle
        {
            set { SetValue(RbStyleProperty, value); }
            get { return (Style)GetValue(RbStyleProperty); }
        }

        public static readonly DependencyProperty RbOrientationProperty
            = DependencyProperty.Register("RbOrientation", typeof(Orientation), typeof(EnumRadioButtonSelect),
                new PropertyMetadata(Orientation.Vertical));
        [Category(CategoryName)]
        public Orientation RbOrientation
        {
            set { SetValue(RbOrientationProperty, value); }
            get { return (Orientation)GetValue(RbOrientationProperty); }
        }

        public static readonly DependencyProperty HorizontalScrollbarVisibilityProperty
            = DependencyProperty.Register("HorizontalScrollbarVisibility", typeof(ScrollBarVisibility), typeof(EnumRadioButtonSelect),
                new PropertyMetadata(ScrollBarVisibility.Auto));
        /// <summary>
        /// sets the value of the internal ScrollViewer's HorizontalScrollBarVisibility. 
        /// </summary>
        [Category(CategoryName)]
        public ScrollBarVisibility HorizontalScrollbarVisibility
        {
            set { SetValue(HorizontalScrollbarVisibilityProperty, value); }
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollbarVisibilityProperty); }
        }

        public static readonly DependencyProperty VerticalScrollbarVisibilityProperty
            = DependencyProperty.Register("VerticalScrollbarVisibility", typeof(ScrollBarVisibility), typeof(EnumRadioButtonSelect),
                new PropertyMetadata(ScrollBarVisibility.Auto));
        /// <summary>
        /// sets the value of the internal ScrollViewer's VerticalScrollBarVisibility. 
        /// </summary>
        [Category(CategoryName)]
        public ScrollBarVisibility VerticalScrollbarVisibility
        {
            set { SetValue(VerticalScrollbarVisibilityProperty, value); }
            get { return (ScrollBarVisibility)GetValue(VerticalScrollbarVisibilityProperty); }
        }
        /// <summary>
        /// Picks the item type. With FlagsAttribute on EnumType each value becomes a CheckBox, so
        /// several can be on at once; otherwise each becomes a RadioButton. A null EnumType takes
        /// the RadioButton path, which only clears the panel.
        /// </summary>
        void GenerateItems()
        {
            bool hasFlagsAttribute = false;
            if (EnumType != null)
            {
                hasFlagsAttribute = Attribute.GetCustomAttribute(EnumType, typeof(FlagsAttribute)) != null;
            }
            if (hasFlagsAttribute)
            {
                GenerateItems<CheckBox>();
            }
            else
            {
                GenerateItems<RadioButton>();
            }
        }
        /// <summary>
        /// Clears sp1 and adds one T per value from Enum.GetValues, in that order; an item's
        /// position is the index that the visibility mask refers to. T is reached through
        /// reflection, so it must have Content, Tag, IsChecked and Checked members, plus Unchecked
        /// for CheckBox.
        /// </summary>
        void GenerateItems<T>() where T : new()
        {
            sp1.Children.Clear();
            if (EnumType != null)
            {
                foreach (var Enum in Enum.GetValues(EnumType))
                {
                    object Value = Enum;
                    // The label comes from the converter when one is set, by default an
                    // EnumToTextConverter; with a null converter the value's name is used.
                    if (ValueConverterForLabel != null)
                    {
                        Value = ValueConverterForLabel.Convert(Value, null, null, System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        Value = Enum.ToString();
                    }
                    var bt = new T();
                    var typ = bt.GetType();

                    typ.GetProperty("Content").SetValue(bt, Value);
                    // Tag keeps the boxed enum value. ItemCheckedChanged, the Checked callback and
                    // ItemVisibilityConverter all read the item's value from here.
                    typ.GetProperty("Tag").SetValue(bt, Enum);
                    // The new item shows the current Checked value as the Checked callback would;
                    // this comes before the handlers are attached, so it does not write back.
                    if (Checked != null)
                        typ.GetProperty("IsChecked").SetValue(bt, typeof(T) == typeof(CheckBox) ? (Convert.ToUInt64(Enum) & Convert.ToUInt64(Checked)) == Convert.ToUInt64(Enum) : Convert.ToUInt64(Enum) == Convert.ToUInt64(Checked));
                    // Radio buttons report only Checked, because selecting one already replaces
                    // the previous selection; check boxes also report Unchecked, because clearing
                    // a flag changes the value.
                    typ.GetEvent("Checked").AddEventHandler(bt, new RoutedEventHandler(ItemCheckedChanged));
                    if (typeof(T) == typeof(CheckBox))
                    {
                        typ.GetEvent("Unchecked").AddEventHandler(bt, new RoutedEventHandler(ItemCheckedChanged));
                    }
                    // The Binding has no Source, so RbStyle or CbStyle is resolved against the
                    // item's DataContext, and a null result is replaced by the default style
                    // resource. FindResource throws if that resource cannot be found.
                    var b1 = new Binding();
                    if (bt.GetType() == typeof(RadioButton))
                    {
                        var bt2 = (RadioButton)Convert.ChangeType(bt, typeof(RadioButton));
                        b1.Path = new PropertyPath("RbStyle");
                        b1.TargetNullValue = FindResource("RbDefaultStyle");
                        BindingOperations.SetBinding(bt2, FrameworkElement.StyleProperty, b1);
                    }
                    else
                    {
                        var bt2 = (CheckBox)Convert.ChangeType(bt, typeof(CheckBox));
                        b1.Path = new PropertyPath("CbStyle");
                        b1.TargetNullValue = FindResource("CbDefaultStyle");
                        BindingOperations.SetBinding(bt2, FrameworkElement.StyleProperty, b1);
                    }
                    // Raised before the visibility binding is set and before the item is added to
                    // the panel.
                    RbGenerated?.Invoke(this, new RbGeneratedEventArgs(bt, Enum as Enum));
                    // Visibility is computed from three inputs, in the order
                    // ItemVisibilityConverter expects: the panel's Children, the item's own Tag,
                    // and EnumVisibilityMask, which again has no Source and so resolves through
                    // DataContext.
                    var mb = new MultiBinding();
                    mb.Mode = BindingMode.OneWay;
                    b1 = new Binding("Children");
                    b1.ElementName = "sp1";
                    mb.Bindings.Add(b1);
                    b1 = new Binding("Tag");
                    b1.RelativeSource = RelativeSource.Self;
                    mb.Bindings.Add(b1);
                    b1 = new Binding("EnumVisibilityMask");
                    mb.Bindings.Add(b1);
                    mb.Converter = new ItemVisibilityConverter();
                    BindingOperations.SetBinding((UIElement)Convert.ChangeType(bt, typeof(T)), UIElement.VisibilityProperty, mb);

                    sp1.Children.Add(bt as UIElement);
                    // This is called after the new item is added to the panel, so it equalises all
                    // items added so far, the new one included.
                    RbSetWidth(this.RbAutoWidth);
                }
            }
        }
        /// <summary>
        /// Turns a click on an item into a new Checked value. It is skipped while the Checked
        /// callback is itself setting IsChecked, so those programmatic changes are not written
        /// back.
        /// </summary>
        void ItemCheckedChanged(Object sender, RoutedEventArgs e)
        {
            if (!radBut_CheckedDisable)
            {
                if (sender.GetType() == typeof(RadioButton))
                {
                    // For a radio button the new value is simply the clicked item's Tag.
                    Checked = ((RadioButton)sender).Tag;
                }
                else
                {
                    // For check boxes the value is rebuilt as the OR of the Tags of every checked
                    // box. Example with A=1, B=2 and composite AB=3 all checked: unchecking A
                    // leaves B|AB = 3, and the clearing step below removes A's bit, giving 2. The
                    // Checked callback then unchecks AB, because 2 & 3 is not 3.
                    ulong EnumVal = 0;
                    foreach (var ctl in sp1.Children)
                    {
                        if (ctl is CheckBox)
                        {
                            var item = (CheckBox)ctl;
                            if (item.IsChecked == true)
                                EnumVal |= Convert.ToUInt64(item.Tag);
                        }
                    }
                    // An unchecked flag is cleared even where a checked composite flag holds its
                    // bits, otherwise that composite would check it again.
                    if (((CheckBox)sender).IsChecked != true)
                        EnumVal &= ~Convert.ToUInt64(((CheckBox)sender).Tag);
                    // Enum.Parse accepts the numeric string, so a combination without a name of
                    // its own still becomes a value of EnumType.
                    Checked = Enum.Parse(EnumType, EnumVal.ToString());
                }
            }
        }
        /// <summary>
        /// The default is one EnumToTextConverter instance, held in the metadata. Any change,
        /// including a change to null, rebuilds all items so that their labels are redone.
        /// </summary>
        public static readonly DependencyProperty ValueConverterForLabelProperty
            = DependencyProperty.Register("ValueConverterForLabel", typeof(global::System.Windows.Data.IValueConverter), typeof(EnumRadioButtonSelect),
                new UIPropertyMetadata(new EnumToTextConverter(), new PropertyChangedCallback((se, ea) =>
                {
                    var th = ((EnumRadioButtonSelect)se);
                    th.GenerateItems();
                })));
        [Category(CategoryName)]
        public System.Windows.Data.IValueConverter ValueConverterForLabel
        {
            set { SetValue(ValueConverterForLabelProperty, value); }
            get { return (System.Windows.Data.IValueConverter)GetValue(ValueConverterForLabelProperty); }
        }
        /// <summary>
        /// Null shows every item. Otherwise ItemVisibilityConverter passes each item's index in
        /// panel order to GetBit on this mask.
        /// </summary>
        public static readonly DependencyProperty EnumVisibilityMaskProperty
         = DependencyProperty.Register("EnumVisibilityMask", typeof(ulong?), typeof(EnumRadioButtonSelect),
          new PropertyMetadata(null));
        /// <summary>
        /// must be specified as hexadecimal. Bitflags determine which items are visible. 
        /// </summary>
        [Category(CategoryName)]
        public ulong? EnumVisibilityMask
        {
            set { SetValue(EnumVisibilityMaskProperty, value); }
            get { return (ulong?)GetValue(EnumVisibilityMaskProperty); }
        }

        /// <summary>
        /// Setting a new enum type rebuilds the items. Checked is not reset, and its current value
        /// is applied to the new items by number.
        /// </summary>
        public static readonly DependencyProperty EnumTypeProperty
         = DependencyProperty.Register("EnumType", typeof(Type), typeof(EnumRadioButtonSelect),
             new UIPropertyMetadata(null, new PropertyChangedCallback((se, ea) =>
             {
                 var th = ((EnumRadioButtonSelect)se);
                 th.GenerateItems();
             })));
        [Category(CategoryName)]
        public Type EnumType
        {
            set { SetValue(EnumTypeProperty, value); }
            get { return (Type)GetValue(EnumTypeProperty); }
        }

        /// <summary>
        /// NewValue and OldValue are null when the stored object is not an Enum, for example while
        /// Checked is still null.
        /// </summary>
        public class CheckedChangedEventArgs : EventArgs
        {
            public CheckedChangedEventArgs(Enum newValue, Enum oldValue) { NewValue = newValue; OldValue = oldValue; }
            public Enum NewValue { get; private set; }
            public Enum OldValue { get; private set; }
        }
        [Category(CategoryName)]
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
        /// <summary>
        /// True only while the Checked callback updates the items; the try/finally there clears it
        /// again even if an exception is thrown, so later clicks are not ignored.
        /// </summary>
        bool radBut_CheckedDisable = false;
        /// <summary>
        /// The callback runs only when the value actually changes, and a null value converts to 0.
        /// A radio button is checked when its Tag equals the new value as an unsigned number; the
        /// rest are then unchecked by WPF's grouping of radio buttons that share a parent. A check
        /// box is checked when all of its bits are in the value: value 3 checks flags 1, 2 and 3,
        /// but value 1 checks only flag 1. A flag whose value is 0 is always checked.
        /// </summary>
        public static readonly DependencyProperty CheckedProperty
        = DependencyProperty.Register("Checked", typeof(object), typeof(EnumRadioButtonSelect),
            new FrameworkPropertyMetadata(null, (se, ea) =>
            {
                var th = (EnumRadioButtonSelect)se;
                th.radBut_CheckedDisable = true;
                try
                {
                    foreach (var ctl in th.sp1.Children)
                    {
                        var t1 = ctl as RadioButton;
                        if (t1 != null && Convert.ToUInt64(t1.Tag) == Convert.ToUInt64(ea.NewValue))
                        {
                            t1.IsChecked = true;
                        }
                        var t2 = ctl as CheckBox;
                        if (t2 != null)
                        {
                            ulong flagVal = Convert.ToUInt64(t2.Tag);
                            t2.IsChecked = (flagVal & Convert.ToUInt64(ea.NewValue)) == flagVal;
                        }
                    }
                    // CheckedChanged is raised after the items show the new value, while the flag
                    // is still set.
                    th.CheckedChanged?.Invoke(th, new CheckedChangedEventArgs(ea.NewValue as Enum, ea.OldValue as Enum));
                }
                finally
                {
                    th.radBut_CheckedDisable = false;
                }
            })
            { BindsTwoWayByDefault = true });
        [Category(CategoryName)]
        public object Checked
        {
            set { SetValue(CheckedProperty, value); }
            get { return GetValue(CheckedProperty); }
        }
        const string CategoryName = "Custom";
        /// <summary>
        /// BordDesign stays visible only in the designer.
        /// </summary>
        public EnumRadioButtonSelect()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                BordDesign.Visibility = Visibility.Hidden;
            }
        }
    }
    /// <summary>
    /// Returns Visible unless a mask is given. With a mask, the item whose Tag is the same object
    /// as values[1] is located in a snapshot of Children, and its index is passed to GetBit on the
    /// mask. Any failure in that lookup is swallowed, which leaves the item Visible.
    /// </summary>
    public class ItemVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            Visibility vis = Visibility.Visible;
            if ((values[2] as ulong?).HasValue)
            {
                if (values?.Length == 3)
                {
                    //target, controltag, bitflags
                    try
                    {
                        var items = (UIElementCollection)values[0];
                        UIElement[] uie = new UIElement[items.Count];
                        items.CopyTo(uie, 0);
                        // The == on two objects is a reference check. It matches because the
                        // binding hands back the same boxed value that is stored in the item's
                        // Tag.
                        int idx = Array.FindIndex(uie, x => ((Control)x).Tag == values[1]);
                        vis = ((ulong)values[2]).GetBit(idx) ? Visibility.Visible : Visibility.Collapsed;
                    }catch { }
                }
            }
            return vis;
        }

        /// <summary>
        /// Visibility flows one way only, so converting back is not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, global::System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
