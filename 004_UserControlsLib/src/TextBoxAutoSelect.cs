/*
 * A TextBox that selects all its text when it gains focus, again on the first mouse-up after that,
 * and on the first text change while AutoSelectOnNextTextChanged is set. Pressing Enter can push
 * Text to its binding source and can be marked handled. Any key press cancels both pending
 * selections, so typed text is not selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UserControlsLib
{
    public class TextBoxAutoSelect : TextBox
    {
        /// <summary>
        /// Defaults to true. Enter then commits the text to the bound source without leaving the
        /// box; with no binding on Text the call is skipped.
        /// </summary>
        public static readonly DependencyProperty UpdateSourceOnEnterProperty = DependencyProperty.Register("UpdateSourceOnEnter", typeof(bool), typeof(TextBoxAutoSelect), new UIPropertyMetadata(true));
        public bool UpdateSourceOnEnter
        {
            get => (bool)GetValue(UpdateSourceOnEnterProperty);
            set => SetValue(UpdateSourceOnEnterProperty, value);
        }

        /// <summary>
        /// Defaults to true. Enter's KeyDown is then marked handled, so bubbling handlers that do
        /// not ask for handled events never see it.
        /// </summary>
        public static readonly DependencyProperty EnterKeyAsHandledProperty = DependencyProperty.Register("EnterKeyAsHandled", typeof(bool), typeof(TextBoxAutoSelect), new UIPropertyMetadata(true));
        public bool EnterKeyAsHandled
        {
            get => (bool)GetValue(EnterKeyAsHandledProperty);
            set => SetValue(EnterKeyAsHandledProperty, value);
        }

        // se - sender, ea - event arguments
        public TextBoxAutoSelect()
        {
            // One-shot: the first change while the flag is set selects everything and clears the
            // flag. Because it defaults to true, the first text, for example from a binding,
            // arrives selected.
            TextChanged += (se, ea) =>
            {
                if (AutoSelectOnNextTextChanged)
                {
                    SelectAll();
                    AutoSelectOnNextTextChanged = false;
                }
            };
            // LostFocus is raised whenever keyboard focus leaves, even if logical focus stays, so
            // handlers of LostFocus also run in that case.
            LostKeyboardFocus += (s, e) => { RaiseEvent(new RoutedEventArgs(LostFocusEvent, e.OldFocus)); };
            KeyDown += (se, ea) =>
            {
                // Any key press clears the one-shot flag, so text changed by typing is not
                // selected and overwritten by the next key.
                AutoSelectOnNextTextChanged = false;
                if (ea.Key == Key.Return)
                {
                    ea.Handled = EnterKeyAsHandled;
                    if (UpdateSourceOnEnter) GetBindingExpression(TextProperty)?.UpdateSource();
                }
            };
        }

        public static readonly DependencyProperty AutoSelectOnNextTextChangedProperty = DependencyProperty.Register("AutoSelectOnNextTextChanged", typeof(bool), typeof(TextBoxAutoSelect), new UIPropertyMetadata(true));
        public bool AutoSelectOnNextTextChanged
        {
            get => (bool)GetValue(AutoSelectOnNextTextChangedProperty);
            set => SetValue(AutoSelectOnNextTextChangedProperty, value);
        }

        public static readonly DependencyProperty AutoSelectOnFocusProperty = DependencyProperty.Register("AutoSelectOnFocus", typeof(bool), typeof(TextBoxAutoSelect), new UIPropertyMetadata(true));
        public bool AutoSelectOnFocus
        {
            get => (bool)GetValue(AutoSelectOnFocusProperty);
            set => SetValue(AutoSelectOnFocusProperty, value);
        }

#region private
        /// <summary>
        /// Set on focus and cleared by the next mouse-up or key press. It lets only the click that
        /// focused the box reselect the text.
        /// </summary>
        private bool selectOnMouseUp = false;
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (AutoSelectOnFocus)
            {
                ((TextBoxAutoSelect)e.Source).SelectAll();
                selectOnMouseUp = true;
            }
        }

        /// <summary>
        /// The focusing click moves the caret on mouse down, so selecting again here keeps all text
        /// selected. Clearing the flag on every mouse-up means later clicks place the caret
        /// normally.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (AutoSelectOnFocus && selectOnMouseUp && e.Source is TextBoxAutoSelect)
                ((TextBoxAutoSelect)e.Source).SelectAll();
            selectOnMouseUp = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // A key press after focus cancels the pending mouse-up selection.
            selectOnMouseUp = false;
        }
#endregion
    }
}
