/*
 * Shows a caption, a value and a unit, using one inner Label for each. The three labels are
 * exposed read-only for direct access from code. The dependency properties hold the labels'
 * content and styles, plus the widths and shared size group names of the caption and value parts.
 * This class only stores those values and never reads them itself. Contents default to an empty
 * string and both widths default to one star.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserControlsLib
{
    /// <summary>
    /// Interaktionslogik für LabelValuePair.xaml
    /// </summary>
    public partial class LabelValuePair : UserControl
    {
        public LabelValuePair()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Hands callers the inner caption Label itself, for changes that the style and content
        /// properties don't cover.
        /// </summary>
        public Label LblCaption { get { return LblCapt; } }

        /// <summary>
        /// Style meant for the caption label; it is null by default, as are the value and unit
        /// styles below.
        /// </summary>
        public static readonly DependencyProperty LblCaptionStyleProperty
        = DependencyProperty.Register("LblCaptionStyle", typeof(Style), typeof(LabelValuePair),
            new UIPropertyMetadata(null));
        public Style LblCaptionStyle
        {
            get { return (Style)GetValue(LblCaptionStyleProperty); }
            set { SetValue(LblCaptionStyleProperty, value); }
        }

        public Label LblValue { get { return LblVal; } }

        public static readonly DependencyProperty LblValueStyleProperty
        = DependencyProperty.Register("LblValueStyle", typeof(Style), typeof(LabelValuePair),
            new UIPropertyMetadata(null));
        public Style LblValueStyle
        {
            get { return (Style)GetValue(LblValueStyleProperty); }
            set { SetValue(LblValueStyleProperty, value); }
        }
        public Label LblUnit { get { return LblUnit_; } }

        public static readonly DependencyProperty LblUnitStyleProperty
        = DependencyProperty.Register("LblUnitStyle", typeof(Style), typeof(LabelValuePair),
            new UIPropertyMetadata(null));
        public Style LblUnitStyle
        {
            get { return (Style)GetValue(LblUnitStyleProperty); }
            set { SetValue(LblUnitStyleProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so the caption starts out blank.
        /// </summary>
        public static readonly DependencyProperty CaptionContentProperty
        = DependencyProperty.Register("CaptionContent", typeof(object), typeof(LabelValuePair), new PropertyMetadata(""));
        public object CaptionContent
        {
            set { SetValue(CaptionContentProperty, value); }
            get { return GetValue(CaptionContentProperty); }
        }

        public static readonly DependencyProperty ValueContentProperty
        = DependencyProperty.Register("ValueContent", typeof(object), typeof(LabelValuePair), new PropertyMetadata(""));
        public object ValueContent
        {
            set { SetValue(ValueContentProperty, value); }
            get { return GetValue(ValueContentProperty); }
        }

        /// <summary>
        /// Shared size group name for the value part; null by default, meaning no group is named.
        /// </summary>
        public static readonly DependencyProperty ValWidthSharedSizeGroupProperty
        = DependencyProperty.Register("ValWidthSharedSizeGroup", typeof(string), typeof(LabelValuePair),
            new UIPropertyMetadata(null));
        public string ValWidthSharedSizeGroup
        {
            get { return (string)GetValue(ValWidthSharedSizeGroupProperty); }
            set { SetValue(ValWidthSharedSizeGroupProperty, value); }
        }
        /// <summary>
        /// Defaults to 1*, one proportional share of the available width.
        /// </summary>
        public static readonly DependencyProperty ValWidthProperty
        = DependencyProperty.Register("ValWidth", typeof(GridLength), typeof(LabelValuePair), new PropertyMetadata(new GridLength(1,GridUnitType.Star)));
        public GridLength ValWidth
        {
            get { return (GridLength)GetValue(ValWidthProperty); }
            set { SetValue(ValWidthProperty, value); }
        }

        public static readonly DependencyProperty CaptionWidthSharedSizeGroupProperty
        = DependencyProperty.Register("CaptionWidthSharedSizeGroup", typeof(string), typeof(LabelValuePair),
            new UIPropertyMetadata(null));
        public string CaptionWidthSharedSizeGroup
        {
            get { return (string)GetValue(CaptionWidthSharedSizeGroupProperty); }
            set { SetValue(CaptionWidthSharedSizeGroupProperty, value); }
        }
        /// <summary>
        /// The field is named GridLengthProperty, but it registers the name CaptionWidth, which is
        /// the name that bindings and styles must use.
        /// </summary>
        public static readonly DependencyProperty GridLengthProperty
        = DependencyProperty.Register("CaptionWidth", typeof(GridLength), typeof(LabelValuePair), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public GridLength CaptionWidth
        {
            get { return (GridLength)GetValue(GridLengthProperty); }
            set { SetValue(GridLengthProperty, value); }
        }

        /// <summary>
        /// The unit's content, an empty string by default, in the same way as the caption and the
        /// value.
        /// </summary>
        public static readonly DependencyProperty UnitProperty
        = DependencyProperty.Register("Unit", typeof(object), typeof(LabelValuePair), new PropertyMetadata(""));
        public object Unit
        {
            set { SetValue(UnitProperty, value); }
            get { return GetValue(UnitProperty); }
        }

    }
}
