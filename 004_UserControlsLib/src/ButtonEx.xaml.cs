/*
 * A button swaps its displayed content by enabled state. Whenever Content, ContentIsEnabled,
 * ContentIsNotEnabled or IsEnabled changes, OnIsEnabledChanged writes base.Content from the object
 * for the current state, falling back to Content when that object is null.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserControlsLib {
   public partial class ButtonEx : Button {
      /// <summary>
      /// This registration hides the inherited Content, so the value set here is only a source.
      /// What is displayed is the base Content written by OnIsEnabledChanged.
      /// </summary>
      public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ButtonEx),
           new UIPropertyMetadata(null, delegate(DependencyObject se, DependencyPropertyChangedEventArgs ea) { ((ButtonEx)se).OnIsEnabledChanged(); }));
      public static readonly DependencyProperty ContentIsEnabledProperty = DependencyProperty.Register("ContentIsEnabled", typeof(object), typeof(ButtonEx),
         new UIPropertyMetadata(null, delegate(DependencyObject se, DependencyPropertyChangedEventArgs ea) { ((ButtonEx)se).OnIsEnabledChanged(); }));
      public static readonly DependencyProperty ContentIsNotEnabledProperty = DependencyProperty.Register("ContentIsNotEnabled", typeof(object), typeof(ButtonEx),
         new UIPropertyMetadata(null, delegate(DependencyObject se, DependencyPropertyChangedEventArgs ea) { ((ButtonEx)se).OnIsEnabledChanged(); }));

      public object Content {
         get { return GetValue(ContentProperty); }
         set { SetValue(ContentProperty, value); }
      }

      public object ContentIsEnabled {
         get { return GetValue(ContentIsEnabledProperty); }
         set { SetValue(ContentIsEnabledProperty, value); }
      }

      public object ContentIsNotEnabled {
         get { return GetValue(ContentIsNotEnabledProperty); }
         set { SetValue(ContentIsNotEnabledProperty, value); }
      }

      public ButtonEx() {
         InitializeComponent();
         // IsEnabled is inherited and has no callback in this class, so this handler is what
         // refreshes the content when the button is enabled or disabled.
         IsEnabledChanged += ButtonEx_IsEnabledChanged;
      }

      /// <summary>
      /// Example: while disabled with ContentIsNotEnabled null, Content is shown. Once
      /// ContentIsNotEnabled is set, it replaces Content for as long as the button stays disabled.
      /// </summary>
      private void OnIsEnabledChanged() {
         if (IsEnabled)
            base.Content = ContentIsEnabled ?? Content;
         else
            base.Content = ContentIsNotEnabled ?? Content;
      }

      private void ButtonEx_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
         OnIsEnabledChanged();
      }
   }
}
