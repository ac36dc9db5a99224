/*
 * Holds the state of a popup dialog as WPF dependency properties that the popup's XAML can bind
 * to, and adds a scroll viewer whose position can be bound. PopupWindowViewModell works out which
 * of the Ok, Cancel, Yes and No buttons are visible from MessageBoxButtons. It also keeps the
 * button contents, message, caption and an optional extra editor, and its Init methods fill these
 * for a plain message, a password prompt or a numeric input. Button presses arrive through
 * PopUpWindowCommands.ButtonPressed, whose CanExecute follows OkYesBtnEnabled and which passes the
 * press on to the ButtonClick event. The numeric editor clears OkYesBtnEnabled while its text
 * cannot be converted, and that change reaches the command as CanExecuteChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Utils;
using Utils.Ranges;
using WPF_Helper;

namespace UserControlsLib
{
    /// <summary>
    /// View model for a popup window. The constructor loads the resource dictionary that the Init
    /// methods use to look up labels and icons, then configures itself for design time or run time
    /// and creates its commands.
    /// </summary>
    public class PopupWindowViewModell : DependencyObject
    {

        /// <summary>
        /// Carries the new value of OkYesBtnEnabled to subscribers of OkYesBtnEnabledChanged.
        /// </summary>
        public class OkYesBtnEnabledChangedEventArgs : EventArgs
        {
            public bool OkYesBtnEnabled { get; private set; }
            public OkYesBtnEnabledChangedEventArgs(bool OkYesBtnEnabled)
            {
                this.OkYesBtnEnabled = OkYesBtnEnabled;
            }
        }

        #region OkYesBtnEnabled


        /// <summary>
        /// Whether the Ok and Yes buttons may be pressed; defaults to true.
        /// ButtonPressedCommand.CanExecute returns this value for those two buttons, and the
        /// numeric editor from InitAsNumericValEditor sets it false while the typed text fails to
        /// convert.
        /// </summary>
        public bool OkYesBtnEnabled
        {
            get { return (bool)GetValue(OkYesBtnEnabledProperty); }
            set { SetValue(OkYesBtnEnabledProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OkYesBtnEnabled.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OkYesBtnEnabledProperty =
            DependencyProperty.Register("OkYesBtnEnabled", typeof(bool), typeof(PopupWindowViewModell), new UIPropertyMetadata(true, (se, ea) =>
            {
                // WPF runs this change callback only when the value actually differs, so the event
                // fires once per real change, with the new value unboxed from the change
                // arguments.
                PopupWindowViewModell viewModell = (PopupWindowViewModell)se;
                if (viewModell.OkYesBtnEnabledChanged != null)
                    viewModell.OkYesBtnEnabledChanged(viewModell, new OkYesBtnEnabledChangedEventArgs((bool)ea.NewValue));
            }));


        /// <summary>
        /// Raised from the property change callback; ButtonPressedCommand subscribes to it to raise
        /// CanExecuteChanged.
        /// </summary>
        public event EventHandler<OkYesBtnEnabledChangedEventArgs> OkYesBtnEnabledChanged;
        #endregion

        /// <summary>
        /// The button that stands for closing the dialog; defaults to BtnCancel.
        /// SetDefaultButtonFromMessageBoxButtons sets it equal to the default button, and
        /// InitAsPasswordView sets it to Cancel.
        /// </summary>
        public Buttons CloseButton
        {
            get { return (Buttons)GetValue(CloseButtonProperty); }
            set { SetValue(CloseButtonProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CloseButton.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CloseButtonProperty =
            DependencyProperty.Register("CloseButton", typeof(Buttons), typeof(PopupWindowViewModell), new UIPropertyMetadata(Buttons.BtnCancel));


        /// <summary>
        /// The button treated as default; defaults to BtnCancel and is set by SetButtonsAndImage,
        /// SetDefaultButtonFromMessageBoxButtons and the password and numeric Init methods.
        /// </summary>
        public Buttons DefaultButton
        {
            get { return (Buttons)GetValue(DefaultButtonProperty); }
            set { SetValue(DefaultButtonProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DefaultButton.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DefaultButtonProperty =
            DependencyProperty.Register("DefaultButton", typeof(Buttons), typeof(PopupWindowViewModell), new UIPropertyMetadata(Buttons.BtnCancel));

        #region MessageBoxButtons
        /// <summary>
        /// Which standard button set the dialog shows; defaults to OK. Its change callback rewrites
        /// the four IsButton...Visible properties, so those follow this value.
        /// </summary>
        public MessageBoxButton MessageBoxButtons
        {
            get { return (MessageBoxButton)GetValue(MessageBoxButtonsProperty); }
            set { SetValue(MessageBoxButtonsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MessageBoxButtons.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MessageBoxButtonsProperty =
            DependencyProperty.Register("MessageBoxButtons", typeof(MessageBoxButton), typeof(PopupWindowViewModell), new UIPropertyMetadata(MessageBoxButton.OK, MessageBoxButtonsPropertyChanged));

        /// <summary>
        /// Maps the new button set to visibilities: OK shows only Ok, OKCancel shows Ok and Cancel,
        /// YesNo shows Yes and No, and YesNoCancel shows Yes, No and Cancel. Every button not named
        /// is Collapsed. The constructor calls this directly once, because WPF does not run the
        /// callback for the unchanged default value.
        /// </summary>
        static void MessageBoxButtonsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MessageBoxButton newValue = (MessageBoxButton)e.NewValue;
            d.SetValue(IsButtonCancelVisibleProperty, (newValue == MessageBoxButton.OKCancel || newValue == MessageBoxButton.YesNoCancel) ? Visibility.Visible : Visibility.Collapsed);
            d.SetValue(IsButtonNoVisibleProperty, (newValue == MessageBoxButton.YesNoCancel || newValue == MessageBoxButton.YesNo) ? Visibility.Visible : Visibility.Collapsed);
            d.SetValue(IsButtonOkVisibleProperty, (newValue == MessageBoxButton.OKCancel || newValue == MessageBoxButton.OK) ? Visibility.Visible : Visibility.Collapsed);
            d.SetValue(IsButtonYesVisibleProperty, (newValue == MessageBoxButton.YesNo || newValue == MessageBoxButton.YesNoCancel) ? Visibility.Visible : Visibility.Collapsed);

        }
        #endregion


        /// <summary>
        /// Visibility of the Yes button, written by MessageBoxButtonsPropertyChanged through
        /// SetValue. Its setter is private, while the setters of the other three visibilities are
        /// public.
        /// </summary>
        public Visibility IsButtonYesVisible
        {
            get { return (Visibility)GetValue(IsButtonYesVisibleProperty); }
            private set { SetValue(IsButtonYesVisibleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsButtonYesVisible.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsButtonYesVisibleProperty =
            DependencyProperty.Register("IsButtonYesVisible", typeof(Visibility), typeof(PopupWindowViewModell), new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Visibility of the No button; the Visible default is replaced as soon as
        /// MessageBoxButtonsPropertyChanged runs.
        /// </summary>
        public Visibility IsButtonNoVisible
        {
            get { return (Visibility)GetValue(IsButtonNoVisibleProperty); }
            set { SetValue(IsButtonNoVisibleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsButtonNoVisible.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsButtonNoVisibleProperty =
            DependencyProperty.Register("IsButtonNoVisible", typeof(Visibility), typeof(PopupWindowViewModell), new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Visibility of the Ok button, derived from MessageBoxButtons like its siblings.
        /// </summary>
        public Visibility IsButtonOkVisible
        {
            get { return (Visibility)GetValue(IsButtonOkVisibleProperty); }
            set { SetValue(IsButtonOkVisibleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsButtonOkVisible.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsButtonOkVisibleProperty =
            DependencyProperty.Register("IsButtonOkVisible", typeof(Visibility), typeof(PopupWindowViewModell), new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Visibility of the Cancel button, derived from MessageBoxButtons like its siblings.
        /// </summary>
        public Visibility IsButtonCancelVisible
        {
            get { return (Visibility)GetValue(IsButtonCancelVisibleProperty); }
            set { SetValue(IsButtonCancelVisibleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsButtonCancelVisible.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsButtonCancelVisibleProperty =
            DependencyProperty.Register("IsButtonCancelVisible", typeof(Visibility), typeof(PopupWindowViewModell), new UIPropertyMetadata(Visibility.Visible));



        #region BtmOkContent

        /// <summary>
        /// Text of the Ok button as a string. Its callback copies every new value into
        /// BtnOkContent, and BtnOkContent's callback copies a string back here. The exchange ends
        /// because WPF skips the callback when a property is set to the value it already has.
        /// Example: setting "Save" here sets BtnOkContent to "Save", whose callback sets "Save"
        /// here again; that value is unchanged, so nothing further happens.
        /// </summary>
        public string BtnOkText
        {
            get { return (string)GetValue(BtnOkTextProperty); }
            set { SetValue(BtnOkTextProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BtnOkText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BtnOkTextProperty =
            DependencyProperty.Register("BtnOkText", typeof(string), typeof(PopupWindowViewModell), new UIPropertyMetadata("BtnOkText", (d, e) => (d as PopupWindowViewModell).BtnOkContent = e.NewValue));



        /// <summary>
        /// Content shown on the Ok button. Its default is looked up once, under the key BtnOk in
        /// PopupWindow.LocalResources, when the type's static fields are initialised, so every
        /// instance shares that object until it is set.
        /// </summary>
        public object BtnOkContent
        {
            get { return GetValue(BtnOkContentProperty); }
            set { SetValue(BtnOkContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BtnOkContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BtnOkContentProperty =
            DependencyProperty.Register("BtnOkContent", typeof(object), typeof(PopupWindowViewModell), new PropertyMetadata((object)PopupWindow.LocalResources.FindResource("BtnOk"), (d, e) => (d as PopupWindowViewModell).BtnOkText = e.NewValue as string));
        #endregion

        /// <summary>
        /// Content of the Yes button, with its default looked up under BtnYes; the No and Cancel
        /// contents below work the same way. BtnSetContent and BtnGetContent reach all four
        /// properties by button.
        /// </summary>
        public object BtnYesContent
        {
            get { return GetValue(BtnYesContentProperty); }
            set { SetValue(BtnYesContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BtnYesContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BtnYesContentProperty =
            DependencyProperty.Register("BtnYesContent", typeof(object), typeof(PopupWindowViewModell), new PropertyMetadata(PopupWindow.LocalResources.FindResource("BtnYes")));



        public object BtnNoContent
        {
            get { return GetValue(BtnNoContentProperty); }
            set { SetValue(BtnNoContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BtnNoContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BtnNoContentProperty =
            DependencyProperty.Register("BtnNoContent", typeof(object), typeof(PopupWindowViewModell), new PropertyMetadata(PopupWindow.LocalResources.FindResource("BtnNo")));



        public object BtnCancelContent
        {
            get { return GetValue(BtnCancelContentProperty); }
            set { SetValue(BtnCancelContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BtnCancelContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BtnCancelContentProperty =
            DependencyProperty.Register("BtnCancelContent", typeof(object), typeof(PopupWindowViewModell), new PropertyMetadata(PopupWindow.LocalResources.FindResource("BtnCancel")));

        /// <summary>
        /// Writes content to the property that matches the button; any value other than Ok, Cancel,
        /// Yes and No throws ArgumentException.
        /// </summary>
        public void BtnSetContent(Buttons button, object content)
        {
            switch (button)
            {
                case Buttons.BtnOk:
                    BtnOkContent = content;
                    break;
                case Buttons.BtnCancel:
                    BtnCancelContent = content;
                    break;
                case Buttons.BtnYes:
                    BtnYesContent = content;
                    break;
                case Buttons.BtnNo:
                    BtnNoContent = content;
                    break;
                default:
                    throw new ArgumentException("Unknown", "button");
            }
        }

        /// <summary>
        /// Reads the content of the matching button property; any other value leaves the switch and
        /// reaches the ArgumentException below.
        /// </summary>
        public object BtnGetContent(Buttons button)
        {
            switch (button)
            {
                case Buttons.BtnOk:
                    return BtnOkContent;
                case Buttons.BtnCancel:
                    return BtnCancelContent;
                case Buttons.BtnYes:
                    return BtnYesContent;
                case Buttons.BtnNo:
                    return BtnNoContent;
                default:
                    break;
            }

            throw new ArgumentException("Unknown", "button");
        }


        /// <summary>
        /// Visibility of the button area as a whole; defaults to Visible.
        /// </summary>
        public Visibility ButtonVisibility
        {
            get { return (Visibility)GetValue(ButtonVisibilityProperty); }
            set { SetValue(ButtonVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ButtonVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register("ButtonVisibility", typeof(Visibility), typeof(PopupWindowViewModell), new PropertyMetadata((object)Visibility.Visible));

        #region BtnOkMinWidth
        /// <summary>
        /// Default minimum width for the Ok button, used as the metadata default of BtnOkMinWidth.
        /// </summary>
        public const double BtnMinWithDefault = 60.00;

        public double BtnOkMinWidth
        {
            get { return (double)GetValue(BtnOkMinWidthProperty); }
            set { SetValue(BtnOkMinWidthProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BtnOkMinWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BtnOkMinWidthProperty =
            DependencyProperty.Register("BtnOkMinWidth", typeof(double), typeof(PopupWindowViewModell), new UIPropertyMetadata(BtnMinWithDefault));

        #endregion



        /// <summary>
        /// Window title; defaults to an empty string, whereas Caption defaults to null.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Title.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(PopupWindowViewModell), new UIPropertyMetadata(""));

        #region Caption


        /// <summary>
        /// Caption text; InitAsMessageView resets it to null.
        /// </summary>
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Caption.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(PopupWindowViewModell), new UIPropertyMetadata(null));


        public HorizontalAlignment CaptionHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(CaptionHorizontalAlignmentProperty); }
            set { SetValue(CaptionHorizontalAlignmentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CaptionHorizontalAlignment.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CaptionHorizontalAlignmentProperty =
            DependencyProperty.Register("CaptionHorizontalAlignment", typeof(HorizontalAlignment), typeof(PopupWindowViewModell), new PropertyMetadata(HorizontalAlignment.Left));


        /// <summary>
        /// Maximum width for the message, defaulting to 400 device-independent units.
        /// </summary>
        public double MessageMaxWidth
        {
            get { return (double)GetValue(MessageMaxWidthProperty); }
            set { SetValue(MessageMaxWidthProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MessageMaxWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MessageMaxWidthProperty =
            DependencyProperty.Register("MessageMaxWidth", typeof(double), typeof(PopupWindowViewModell), new UIPropertyMetadata(400.00));



        /// <summary>
        /// Message as a Span of inline text elements; defaults to null.
        /// </summary>
        public Span Message
        {
            get { return (Span)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Message.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(Span), typeof(PopupWindowViewModell), new UIPropertyMetadata(null));

        public Thickness MarginForMessage
        {
            get { return (Thickness)GetValue(MarginForMessageProperty); }
            set { SetValue(MarginForMessageProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MarginForMessage.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MarginForMessageProperty =
            DependencyProperty.Register("MarginForMessage", typeof(Thickness), typeof(PopupWindowViewModell), new UIPropertyMetadata(new Thickness(5)));

        public TextWrapping MessageTextWrapping
        {
            get { return (TextWrapping)GetValue(MessageTextWrappingProperty); }
            set { SetValue(MessageTextWrappingProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MessageTextWrapping.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MessageTextWrappingProperty =
            DependencyProperty.Register("MessageTextWrapping", typeof(TextWrapping), typeof(PopupWindowViewModell), new UIPropertyMetadata(TextWrapping.Wrap));

        /// <summary>
        /// Message given as any object instead of a Span; defaults to null.
        /// </summary>
        public object MessageAsContent
        {
            get { return (object)GetValue(MessageAsContentProperty); }
            set { SetValue(MessageAsContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MessageAsContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MessageAsContentProperty =
            DependencyProperty.Register("MessageAsContent", typeof(object), typeof(PopupWindowViewModell), new UIPropertyMetadata(null));

        #endregion

        #region AdditionalContent

        /// <summary>
        /// Extra UI for the dialog, such as the editors built by InitAsPasswordView and
        /// InitAsNumericValEditor; the value they edit lives in AdditionalContentValue.
        /// </summary>
        public object AdditionalContent
        {
            get { return GetValue(AdditionalContentProperty); }
            set { SetValue(AdditionalContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for AdditionalContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AdditionalContentProperty =
            DependencyProperty.Register("AdditionalContent", typeof(object), typeof(PopupWindowViewModell), new UIPropertyMetadata(null));



        /// <summary>
        /// Picks a system icon and a button set from infoKind: Error, Info and Warning get OK,
        /// Question gets YesNo, and any other kind leaves both unchanged. If msgButtons is given,
        /// it then overrides the button set. Only after that is the default button taken from
        /// defaultButton, or derived from the final set. Example: Question with both nullable
        /// arguments null gives YesNo, with BtnNo as both default and close button.
        /// </summary>
        public void SetButtonsAndImage(InfoKind infoKind, MessageBoxButton? msgButtons, Buttons? defaultButton)
        {
            switch (infoKind)
            {
                case InfoKind.Error:
                    ImageLeftContent = Utils.SystemIconsWpf.GetSystemInconAsImage(System.Drawing.SystemIcons.Error);
                    MessageBoxButtons = MessageBoxButton.OK;
                    break;
                case InfoKind.Info:
                    ImageLeftContent = Utils.SystemIconsWpf.GetSystemInconAsImage(System.Drawing.SystemIcons.Information);
                    MessageBoxButtons = MessageBoxButton.OK;
                    break;
                case InfoKind.Question:
                    ImageLeftContent = Utils.SystemIconsWpf.GetSystemInconAsImage(System.Drawing.SystemIcons.Question);
                    MessageBoxButtons = MessageBoxButton.YesNo;
                    break;
                case InfoKind.Warning:
                    ImageLeftContent = Utils.SystemIconsWpf.GetSystemInconAsImage(System.Drawing.SystemIcons.Warning);
                    MessageBoxButtons = MessageBoxButton.OK;
                    break;
                default:
                    break;
            }
            // Must come before the default-button step, which reads MessageBoxButtons.
            if (msgButtons.HasValue)
                MessageBoxButtons = msgButtons.Value;
            if (defaultButton.HasValue)
                DefaultButton = defaultButton.Value;
            else
                SetDefaultButtonFromMessageBoxButtons();
        }

        /// <summary>
        /// The value edited in AdditionalContent: the password string for InitAsPasswordView, or
        /// the value bound through the converter for InitAsNumericValEditor.
        /// </summary>
        public object AdditionalContentValue
        {
            get { return GetValue(AdditionalContentValueProperty); }
            set { SetValue(AdditionalContentValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for AdditionalContentValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AdditionalContentValueProperty =
            DependencyProperty.Register("AdditionalContentValue", typeof(object), typeof(PopupWindowViewModell), new UIPropertyMetadata(null));
        #endregion

        #region Initialisierung

        /// <summary>
        /// Configures a plain message dialog: clears any caption, then sets icon, buttons and
        /// default button through SetButtonsAndImage.
        /// </summary>
        public void InitAsMessageView(InfoKind infoKind, MessageBoxButton? msgButtons, Buttons? defaultButton)
        {
            Caption = null;
            SetButtonsAndImage(infoKind, msgButtons, defaultButton);
        }

        /// <summary>
        /// Builds a password prompt: a PasswordBox seeded from and written back to
        /// AdditionalContentValue, an optional wrong-password line above it, OK and Cancel buttons
        /// with Cancel closing and Ok as default, focus on the box, and a key icon.
        /// </summary>
        public void InitAsPasswordView(int maxLength, string wrongPasswordText, Color? wrongPasswordColor)
        {

            LabelValuePair caption = new LabelValuePair();
            caption.CaptionContent = Resources.FindResource("LblPassword");
            PasswordBox password = new PasswordBox();
            password.MaxLength = maxLength;
            password.MinWidth = 100.00;
            // AdditionalContentValue is cast to string, so it must be null or a string when this
            // runs.
            password.Password = (string)AdditionalContentValue;
            // Every change is copied back, so AdditionalContentValue holds the current password
            // whenever ButtonClick is handled.
            password.PasswordChanged += (se, ea) => AdditionalContentValue = ((PasswordBox)se).Password; ;
            caption.ValueContent = password;

            StackPanel stackPanel = new StackPanel();

            Grid gg = new Grid();
            // The stack panel is the shared size scope, so the grid's first column and the
            // caption's column, both in group A, get the same width. The wrong-password text in
            // column 1 then lines up above the password box.
            stackPanel.SetValue(Grid.IsSharedSizeScopeProperty, true);
            caption.CaptionWidthSharedSizeGroup = "A";
            ColumnDefinition column1 = new ColumnDefinition();
            column1.SharedSizeGroup = "A";
            gg.ColumnDefinitions.Add(column1);
            ColumnDefinition column2 = new ColumnDefinition();
            column2.Width = new System.Windows.GridLength(1, GridUnitType.Star);
            gg.ColumnDefinitions.Add(column2);

            // Shown only when a text and a color are both given; with no color, the text stays
            // collapsed even if it is non-empty.
            TextBlock tb_wrongPassword = new TextBlock() { Text = wrongPasswordText, HorizontalAlignment = HorizontalAlignment.Center, Visibility = string.IsNullOrEmpty(wrongPasswordText) || !wrongPasswordColor.HasValue ? Visibility.Collapsed : Visibility.Visible };
            tb_wrongPassword.Margin = new Thickness(5, 5, 5, 0);
            if (wrongPasswordColor.HasValue)
                tb_wrongPassword.Foreground = new SolidColorBrush(wrongPasswordColor.Value);
            gg.Children.Add(tb_wrongPassword);
            Grid.SetColumn(tb_wrongPassword, 1);
            stackPanel.Children.Add(gg);
            // The grid is added before the caption, so the wrong-password line sits above the
            // input row.
            stackPanel.Children.Add(caption);
            AdditionalContent = stackPanel;

            MessageBoxButtons = MessageBoxButton.OKCancel;
            CloseButton = Buttons.BtnCancel;
            DefaultButton = Buttons.BtnOk;
            FocusAfterOpen = password;

            // The key icon comes from Resources, and the looked-up value is cast to ImageSource.
            ImageLeftContent = new Image() { Source = (ImageSource)Resources.FindResource("IcoKey") };
        }

        /// <summary>
        /// Builds a numeric editor: a text box bound to AdditionalContentValue through a
        /// DoubleToStringConverter created with nachkommStellen and optionally limited to range,
        /// with caption and unit beside it. It also sets OK and Cancel buttons, Ok as default and
        /// focus on the box. CloseButton keeps whatever value it had.
        /// </summary>
        public void InitAsNumericValEditor(DoubleRange range, int nachkommStellen, object TextBoxCaptionContent, object TextBoxUnitContent)
        {

            LabelValuePair caption = new LabelValuePair();
            TextBoxAutoSelect textBox = new TextBoxAutoSelect();
            textBox.EnterKeyAsHandled = false;
            textBox.UpdateSourceOnEnter = true;
            textBox.MinWidth = 40;
            DoubleToStringConverter converter = new DoubleToStringConverter(nachkommStellen);
            // With a null range, the converter gets no DoubleRangeCoerce.
            if (range != null)
                converter.DoubleRangeCoerce = new DoubleRangeCoerce(range);
            // When converting the typed text back yields DependencyProperty.UnsetValue, the Ok and
            // Yes buttons are disabled, and any other result enables them again. Through
            // OkYesBtnEnabledChanged, this updates the command's CanExecute.
            converter.ConvertBackEvent += (se, ea) => OkYesBtnEnabled = !(ea.result == DependencyProperty.UnsetValue);
            // No Source is set, so the path resolves against the text box's DataContext, which
            // must be this view model for the value to reach AdditionalContentValue.
            Binding binding = new Binding() { Path = new PropertyPath("AdditionalContentValue"), Converter = converter };
            textBox.SetBinding(TextBox.TextProperty, binding);
            caption.ValueContent = textBox;
            caption.CaptionContent = TextBoxCaptionContent;
            caption.Unit = TextBoxUnitContent;

            AdditionalContent = caption;
            MessageBoxButtons = MessageBoxButton.OKCancel;
            DefaultButton = Buttons.BtnOk;
            FocusAfterOpen = textBox;
        }

        /// <summary>
        /// Calls ClearAllValues on this object, then sets the Ok button text from Resources;
        /// through its change callback, BtnOkText also fills BtnOkContent.
        /// </summary>
        public void InitToDefault()
        {
            this.ClearAllValues();
            BtnOkText = (string)Resources.FindResource("BtnOk");
        }


        /// <summary>
        /// The dictionary is loaded first because both branches below look up resources through it.
        /// </summary>
        public PopupWindowViewModell()
        {

            resources = new ResourceDictionary();
            resources.Source = new Uri("pack://application:,,,/UserControlsLib;component/Resources.xaml");

            // In the designer, a sample password dialog with a sample value is set up so the
            // layout can be previewed.
            if (WpfHelper.IsInDesignTime())
            {
                InitAsPasswordView(Int16.MaxValue, "Falsches Passwort!", Color.FromRgb(Byte.MaxValue, 0, 0));
                AdditionalContentValue = "123";
            }
            else
            {
                InitToDefault();
                // Runs the MessageBoxButtons callback for the current value by hand. The callback
                // otherwise runs only on a change, so without this call the four visibility
                // properties could keep their Visible defaults while MessageBoxButtons is OK.
                MessageBoxButtonsPropertyChanged(this, new DependencyPropertyChangedEventArgs(MessageBoxButtonsProperty, null, GetValue(MessageBoxButtonsProperty)));
            }
            // Created last, with this object passed in, so the command can subscribe to
            // OkYesBtnEnabledChanged.
            Commands = new PopUpWindowCommands(this);
        }

        /// <summary>
        /// Resource dictionary loaded in the constructor from the library's Resources.xaml; it has
        /// no setter.
        /// </summary>
        public ResourceDictionary Resources
        {
            get
            {
                return resources;
            }
        }

        private ResourceDictionary resources;

        #endregion

        public PopUpWindowCommands Commands
        {
            get { return (PopUpWindowCommands)GetValue(CommandsProperty); }
            set { SetValue(CommandsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Commands.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CommandsProperty =
            DependencyProperty.Register("Commands", typeof(PopUpWindowCommands), typeof(PopupWindowViewModell), new UIPropertyMetadata(null));


        /// <summary>
        /// Raised for each executed ButtonPressed command, carrying the pressed button.
        /// </summary>
        public event EventHandler<ButtonClickEventArgs> ButtonClick;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed in between
        /// cannot lead to a call on null.
        /// </summary>
        internal virtual void OnButtonClick(Buttons btn)
        {
            EventHandler<ButtonClickEventArgs> handler = ButtonClick;
            if (handler != null)
                handler(this, new ButtonClickEventArgs() { Button = btn });
        }

        /// <summary>
        /// Event data for ButtonClick; Button holds the pressed button.
        /// </summary>
        public class ButtonClickEventArgs : EventArgs
        {
            public bool abort;
            public Buttons Button;
        }

        /// <summary>
        /// Element to receive focus once the popup is open; the password and numeric Init methods
        /// set it to their input control.
        /// </summary>
        public IInputElement FocusAfterOpen
        {
            get { return (IInputElement)GetValue(FocusAfterOpenProperty); }
            set { SetValue(FocusAfterOpenProperty, value); }
        }

        // Using a DependencyProperty as the backing store for FocusAfterOpen.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FocusAfterOpenProperty =
            DependencyProperty.Register("FocusAfterOpen", typeof(IInputElement), typeof(PopupWindowViewModell), new UIPropertyMetadata(null));

        #region ImageLeftContent

        /// <summary>
        /// Icon shown beside the message; SetButtonsAndImage sets it from system icons, and
        /// InitAsPasswordView sets a key image.
        /// </summary>
        public object ImageLeftContent
        {
            get { return GetValue(ImageLeftContentProperty); }
            set { SetValue(ImageLeftContentProperty, value); }
        }

        public static readonly DependencyProperty ImageLeftContentProperty =
            DependencyProperty.Register("ImageLeftContent", typeof(object), typeof(PopupWindowViewModell), new UIPropertyMetadata(null));

        #endregion



        /// <summary>
        /// Derives the default button from MessageBoxButtons and sets CloseButton to the same
        /// button: OK gives Ok, OKCancel and YesNoCancel give Cancel, and YesNo gives No. For any
        /// other value, CloseButton stays unchanged and the default falls back to Cancel.
        /// </summary>
        public void SetDefaultButtonFromMessageBoxButtons()
        {
            Buttons defaultBtn = Buttons.BtnCancel;
            switch (MessageBoxButtons)
            {
                case MessageBoxButton.OK:
                    defaultBtn = Buttons.BtnOk;
                    CloseButton = defaultBtn;
                    break;
                case MessageBoxButton.OKCancel:
                    defaultBtn = Buttons.BtnCancel;
                    CloseButton = defaultBtn;
                    break;
                case MessageBoxButton.YesNo:
                    defaultBtn = Buttons.BtnNo;
                    CloseButton = defaultBtn;
                    break;
                case MessageBoxButton.YesNoCancel:
                    defaultBtn = Buttons.BtnCancel;
                    CloseButton = defaultBtn;
                    break;
                default:
                    break;
            }
            DefaultButton = defaultBtn;
        }

        /// <summary>
        /// True only for Ok and Yes, the two buttons gated by OkYesBtnEnabled.
        /// </summary>
        public static bool IsOkYesBtn(Buttons button)
        {
            bool _tmp = false;
            if (button == Buttons.BtnOk || button == Buttons.BtnYes)
                _tmp = true;
            return _tmp;
        }
    }
    /// <summary>
    /// Groups the commands the popup's buttons bind to; each instance is tied to the view model
    /// passed to its constructor.
    /// </summary>
    public class PopUpWindowCommands
    {
        public ButtonPressedCommand ButtonPressed { get; private set; }

        public PopUpWindowCommands(PopupWindowViewModell vmLoc)
        {
            ButtonPressed = new ButtonPressedCommand(vmLoc);
        }
        /// <summary>
        /// One command serves all buttons; the pressed button is passed as the command parameter.
        /// </summary>
        public class ButtonPressedCommand : ICommand
        {
            private PopupWindowViewModell vmLoc;

            #region ICommand-Implement
            /// <summary>
            /// A parameter that is not a Buttons value, including null, gives false; Ok and Yes
            /// follow OkYesBtnEnabled; every other button value can always execute.
            /// </summary>
            public bool CanExecute(object parameter)
            {

                bool _tmp = parameter is Buttons;
                if (_tmp && PopupWindowViewModell.IsOkYesBtn((Buttons)parameter))
                    _tmp = vmLoc.OkYesBtnEnabled;
                return _tmp;
            }
            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// The cast and the event raise share one try, so both a parameter that is not a
            /// Buttons value and an exception thrown by a ButtonClick handler surface as
            /// ArgumentException.
            /// </summary>
            public void Execute(object parameter)
            {
                try
                {
                    Buttons btn = (Buttons)parameter;
                    vmLoc.OnButtonClick(btn);
                }
                catch
                {
                    throw new ArgumentException("parameter");
                }
            }
            #endregion


            /// <summary>
            /// Passes every OkYesBtnEnabled change on as CanExecuteChanged, so bound buttons query
            /// CanExecute again.
            /// </summary>
            public ButtonPressedCommand(PopupWindowViewModell vmLoc)
            {
                this.vmLoc = vmLoc;
                vmLoc.OkYesBtnEnabledChanged += (se, ea) =>
                  {
                      if (CanExecuteChanged != null)
                          CanExecuteChanged(this, ea);
                  };
            }
        }


    }

    /// <summary>
    /// ScrollViewer whose horizontal and vertical offsets are settable dependency properties, so a
    /// binding can both set and follow the scroll position.
    /// </summary>
    public class ScrollViewerEx : ScrollViewer
    {

        /// <summary>
        /// Declares its own HorizontalOffset, hiding the read-only one of ScrollViewer; writing it
        /// scrolls the viewer, and scrolling writes it back.
        /// </summary>
        public double HorizontalOffset
        {
            get => (double)GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }

        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        /// <summary>
        /// On a new value, the layout is updated first so the scroll uses the current content size;
        /// then the viewer scrolls to the new offset.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ScrollViewerEx), new PropertyMetadata(0d, (se, ea) =>
            {
                var viewer = (ScrollViewerEx)se;
                (viewer).UpdateLayout();
                var offset = (double)ea.NewValue;
                (viewer).ScrollToHorizontalOffset(offset);
            }));

        // Using a DependencyProperty as the backing store for VerticalOffsetProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollViewerEx), new PropertyMetadata(0d, (se, ea) =>
            {
                var viewer = (ScrollViewerEx)se;
                (viewer).UpdateLayout();
                var offset = (double)ea.NewValue;
                (viewer).ScrollToVerticalOffset(offset);
            }));

        /// <summary>
        /// Subscribes to its own ScrollChanged, so both properties follow scrolling done by the
        /// user or by code.
        /// </summary>
        public ScrollViewerEx()
            : base()
        {
            this.ScrollChanged += new ScrollChangedEventHandler(ScrollViewerEx_ScrollChanged);
        }

        /// <summary>
        /// Copies the actual offsets into the properties. Their callbacks then scroll to the
        /// position the viewer already has, and a value equal to the stored one raises no callback
        /// at all.
        /// </summary>
        void ScrollViewerEx_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.HorizontalOffset = e.HorizontalOffset;
            this.VerticalOffset = e.VerticalOffset;
        }

    }
}
