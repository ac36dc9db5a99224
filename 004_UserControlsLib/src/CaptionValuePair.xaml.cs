/*
 * A caption, a value and a unit are held as three content properties, each with its own optional
 * style. The control also stores column widths and shared size group names for these parts. The
 * three ContentPresenters from the markup are exposed read-only, so callers can reach them
 * directly. No property has a change callback and the constructor only loads the markup, so each
 * value takes effect through whatever binds to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace UserControlsLib {
   public partial class CaptionValuePair : UserControl {
      /// <summary>
      /// Style defaults are null, which leaves the presenters with their ordinary styling until a
      /// style is assigned.
      /// </summary>
      public static readonly DependencyProperty LblCaptionStyleProperty = DependencyProperty.Register("LblCaptionStyle", typeof(Style), typeof(CaptionValuePair),
         new UIPropertyMetadata(null));
      public static readonly DependencyProperty LblValueStyleProperty = DependencyProperty.Register("LblValueStyle", typeof(Style), typeof(CaptionValuePair),
         new UIPropertyMetadata(null));
      public static readonly DependencyProperty LblUnitStyleProperty = DependencyProperty.Register("LblUnitStyle", typeof(Style), typeof(CaptionValuePair),
         new UIPropertyMetadata(null));

      /// <summary>
      /// Returns the presenter instance itself, so a caller can change its properties directly,
      /// bypassing this control's dependency properties.
      /// </summary>
      public ContentPresenter LblCaption {
         get { return LblCapt; }
      }

      public Style LblCaptionStyle {
         get { return (Style)GetValue(LblCaptionStyleProperty); }
         set { SetValue(LblCaptionStyleProperty, value); }
      }

      public ContentPresenter LblValue {
         get { return LblVal; }
      }

      public Style LblValueStyle {
         get { return (Style)GetValue(LblValueStyleProperty); }
         set { SetValue(LblValueStyleProperty, value); }
      }

      public ContentPresenter LblUnit {
         get { return LblUnit_; }
      }

      public Style LblUnitStyle {
         get { return (Style)GetValue(LblUnitStyleProperty); }
         set { SetValue(LblUnitStyleProperty, value); }
      }

      /// <summary>
      /// Caption, value and unit default to an empty string rather than null, so an unset part
      /// holds empty text.
      /// </summary>
      public static readonly DependencyProperty CaptionContentProperty =
               DependencyProperty.Register("CaptionContent", typeof(Object), typeof(CaptionValuePair), new PropertyMetadata(""));
      public static readonly DependencyProperty ValueContentProperty =
               DependencyProperty.Register("ValueContent", typeof(Object), typeof(CaptionValuePair), new PropertyMetadata(""));
      /// <summary>
      /// Stretch by default, so the value content fills its area horizontally unless another
      /// alignment is set.
      /// </summary>
      public static readonly DependencyProperty ValueContentHorizontalAlignmentProperty =
               DependencyProperty.Register("ValueContentHorizontalAlignment", typeof(HorizontalAlignment), typeof(CaptionValuePair), new PropertyMetadata(HorizontalAlignment.Stretch));
      /// <summary>
      /// When bound to a column definition, a null group name leaves that column unshared. Columns
      /// of several instances that carry the same name inside one shared size scope receive equal
      /// widths.
      /// </summary>
      public static readonly DependencyProperty ValWidthSharedSizeGroupProperty =
               DependencyProperty.Register("ValWidthSharedSizeGroup", typeof(String), typeof(CaptionValuePair), new UIPropertyMetadata(null));
      /// <summary>
      /// Value and caption widths both default to one star, so as star columns they split leftover
      /// space evenly.
      /// </summary>
      public static readonly DependencyProperty ValWidthProperty =
               DependencyProperty.Register("ValWidth", typeof(GridLength), typeof(CaptionValuePair), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
      public static readonly DependencyProperty UnitWidthSharedSizeGroupProperty =
               DependencyProperty.Register("UnitWidthSharedSizeGroup", typeof(String), typeof(CaptionValuePair), new PropertyMetadata(null));
      public static readonly DependencyProperty CaptionWidthSharedSizeGroupProperty =
               DependencyProperty.Register("CaptionWidthSharedSizeGroup", typeof(String), typeof(CaptionValuePair), new UIPropertyMetadata(null));
      /// <summary>
      /// The field is named GridLengthProperty but registers the name CaptionWidth. XAML and
      /// bindings therefore use CaptionWidth, which the CLR property below wraps.
      /// </summary>
      public static readonly DependencyProperty GridLengthProperty =
               DependencyProperty.Register("CaptionWidth", typeof(GridLength), typeof(CaptionValuePair), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
      public static readonly DependencyProperty UnitProperty =
               DependencyProperty.Register("Unit", typeof(Object), typeof(CaptionValuePair), new PropertyMetadata(""));

      public Object CaptionContent {
         get { return GetValue(CaptionContentProperty); }
         set { SetValue(CaptionContentProperty, value); }
      }
      public HorizontalAlignment ValueContentHorizontalAlignment {
         get { return (HorizontalAlignment)GetValue(ValueContentHorizontalAlignmentProperty); }
         set { SetValue(ValueContentHorizontalAlignmentProperty, value); }
      }
      public Object ValueContent {
         get { return GetValue(ValueContentProperty); }
         set { SetValue(ValueContentProperty, value); }
      }
      public string ValWidthSharedSizeGroup {
         get { return (string)GetValue(ValWidthSharedSizeGroupProperty); }
         set { SetValue(ValWidthSharedSizeGroupProperty, value); }
      }
      public GridLength ValWidth {
         get { return (GridLength)GetValue(ValWidthProperty); }
         set { SetValue(ValWidthProperty, value); }
      }
      public string UnitWidthSharedSizeGroup {
         get { return (string)GetValue(UnitWidthSharedSizeGroupProperty); }
         set { SetValue(UnitWidthSharedSizeGroupProperty, value); }
      }
      public string CaptionWidthSharedSizeGroup {
         get { return (string)GetValue(CaptionWidthSharedSizeGroupProperty); }
         set { SetValue(CaptionWidthSharedSizeGroupProperty, value); }
      }
      public GridLength CaptionWidth {
         get { return (GridLength)GetValue(GridLengthProperty); }
         set { SetValue(GridLengthProperty, value); }
      }
      public Object Unit {
         get { return GetValue(UnitProperty); }
         set { SetValue(UnitProperty, value); }
      }

      public CaptionValuePair() {
         InitializeComponent();
      }
   }
}
