/*
 * Implements a modal popup dialog used as a message box, a numeric value editor or a password
 * prompt. Each one is built by creating a fresh PopupWindowViewModell, assigning it to PopWindVm
 * and calling ShowDialog. Assigning PopWindVm sets the grid's DataContext and subscribes
 * OnButtonClick, which records the pressed button and sets DialogResult. On Loaded, the BevoreShow
 * event lets callers alter the view model; on Closing, the BevoreClose event may abort the close.
 * Optional sounds are chosen per InfoKind, first from an instance handler table and then from a
 * static default table.
 */
using System;
using System.Windows;

using Utils;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.Generic;
using static UserControlsLib.PopupWindowViewModell;
using System.Media;
using Utils.Ranges;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;

namespace UserControlsLib
{
  /// <summary>
  /// Interaction logic for PopupWindow.xaml
  /// </summary>
  public partial class PopupWindow : Window
  {
    /// <summary>
    /// Used by PlaySoundIsEnabled whenever the instance PlaySoundEnabled is null.
    /// </summary>
    public static bool PlaySoundEnabledDefault { get; set; } = false;

    /// <summary>
    /// Public and mutable, so callers may replace or edit its entries; PlaySound falls back to it
    /// when the instance table has no delegate for a kind.
    /// </summary>
    public static  Dictionary<InfoKind, PlaySoundDelagate> PlaySoundDefaultHandler;
    /// <summary>
    /// Called from the static constructor. Info and Question map to the asterisk sound, Warning and
    /// Error to the exclamation sound.
    /// </summary>
    private static void PlaySoundResetDefaultHandler()
    {
      PlaySoundDefaultHandler = new Dictionary<InfoKind, PlaySoundDelagate>();

      PlaySoundDefaultHandler.Add(InfoKind.Info, () => SystemSounds.Asterisk.Play());
      PlaySoundDefaultHandler.Add(InfoKind.Question, () => SystemSounds.Asterisk.Play());
      PlaySoundDefaultHandler.Add(InfoKind.Warning, () => SystemSounds.Exclamation.Play());
      PlaySoundDefaultHandler.Add(InfoKind.Error, () => SystemSounds.Exclamation.Play());
    }

    /// <summary>
    /// Per-window overrides consulted before PlaySoundDefaultHandler; a key mapped to null also
    /// falls through to the default.
    /// </summary>
    public Dictionary<InfoKind, PlaySoundDelagate> PlaySoundHandler
    {
      get { return (Dictionary<InfoKind, PlaySoundDelagate>)GetValue(PlaySoundHandlerProperty); }
      set { SetValue(PlaySoundHandlerProperty, value); }
    }
    public static readonly DependencyProperty PlaySoundHandlerProperty = DependencyProperty.Register("PlaySoundHandler", typeof(Dictionary<InfoKind, PlaySoundDelagate>), typeof(PopupWindow));

    public static readonly DependencyProperty PlaySoundEnabledProperty = DependencyProperty.Register("PlaySoundEnabled", typeof(bool?), typeof(PopupProgressWindow));
    public bool? PlaySoundEnabled
    {
      get { return (bool?)GetValue(PlaySoundEnabledProperty); }
      set { SetValue(PlaySoundEnabledProperty, value); }
    }
    /// <summary>
    /// Example: with PlaySoundEnabledDefault false, PlaySoundEnabled true gives true, while
    /// PlaySoundEnabled null gives false.
    /// </summary>
    public bool PlaySoundIsEnabled()
    {
      var enable = PopupWindow.PlaySoundEnabledDefault;
      if (PlaySoundEnabled != null)
      { enable = PlaySoundEnabled.Value; }
      return enable;
    }

    /// <summary>
    /// Does nothing when sounds are disabled or when neither table holds a delegate for kind.
    /// </summary>
    private void PlaySound(InfoKind kind)
    {
      if (PlaySoundIsEnabled())
      {
        PlaySoundDelagate playSoundDelagate = null;
        if (PlaySoundHandler?.ContainsKey(kind) ?? false)
        {
          playSoundDelagate = PlaySoundHandler[kind];
        }
        if (playSoundDelagate==null)
        {
          if (PlaySoundDefaultHandler?.ContainsKey(kind) ?? false)
          {
            playSoundDelagate = PlaySoundDefaultHandler[kind];
          }
        }
        if (playSoundDelagate!=null)
        {
          playSoundDelagate();
        }
      }
    }

    public delegate void PlaySoundDelagate();

    public static ResourceDictionary LocalResources { get;private set; }

    /// <summary>
    /// Runs before the first PopupWindow is created, so the default sound table and LocalResources
    /// exist for every instance.
    /// </summary>
    static PopupWindow()
    {
      PlaySoundResetDefaultHandler();

      // Relative URI into the UserControlsLib assembly's Resources.xaml.
      var rUri = new Uri("UserControlsLib;component/Resources.xaml", UriKind.RelativeOrAbsolute);
      LocalResources = new ResourceDictionary() { Source = rUri };
    }

    public PopupWindow()
    {
      InitializeComponent();
      // Remembers the last key, so OnButtonClick can tell a close via Escape from a real button
      // press.
      KeyDown += (se, ea) =>
      {
        lastPressedKey = ea.Key;
      };
    }

    public System.Windows.Controls.TextBlock GetMessageTextBlock()
    {
      return this.TbMessage;
    }

    public PopupWindow(Window owner) : this()
    {
      // Assigning Owner can throw, for example when the owner has not been shown yet. The
      // exception is ignored and the window then has no owner.
      try
      {
        this.Owner = owner;
      }
      catch { }
    }

    /// <summary>
    /// AdditionalContentValue holds the edited value in display units: convertUnitDelegate(value,
    /// false) converts base to display, and (value, true) converts back. Returns null unless
    /// ShowDialog returns true.
    /// </summary>
    public double? ShowNumericValEditor(InfoKind infoKind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, System.Windows.Documents.Span message,
     double defaultValue, DoubleRange range, int nachkommastellen, object TextBoxCaptionContent, object TextBoxUnitContent, ConvertUnitDelegate convertUnitDelegate)
    {
      double? result = null;

      PopupWindowViewModell newPopWindVm = new PopupWindowViewModell();
      newPopWindVm.InitAsNumericValEditor(range, nachkommastellen, TextBoxCaptionContent, TextBoxUnitContent);
      newPopWindVm.SetButtonsAndImage(infoKind, msgButtons, defaultButton);

      if (convertUnitDelegate != null)
      {
        newPopWindVm.AdditionalContentValue = convertUnitDelegate.Invoke(defaultValue, false);
      }
      else
      {
        newPopWindVm.AdditionalContentValue = defaultValue;
      }
      if (Owner != null)
      {
        newPopWindVm.Title = this.Owner.Title;
      }
      newPopWindVm.Caption = caption;
      newPopWindVm.Message = message;

      PopWindVm = newPopWindVm;

      PlaySound(InfoKind.Question);
      var res = ShowDialog();
      if (res == true)
      {
        // If the edited display value differs from the converted default, it is converted back to
        // base units; otherwise defaultValue itself is returned, so no round-trip conversion error
        // appears. Example: with a converter that scales by 1000, a default of 1.5 shows as 1500;
        // editing it to 2000 returns 2.0, and leaving 1500 returns exactly 1.5.
        if (convertUnitDelegate != null && convertUnitDelegate.Invoke(defaultValue, false) != (double)newPopWindVm.AdditionalContentValue)
        {
          result = convertUnitDelegate.Invoke((double)newPopWindVm.AdditionalContentValue, true);
        }
        else
        {
          // Without a converter, the edited value is returned directly.
          result = convertUnitDelegate != null ? defaultValue : (double)newPopWindVm.AdditionalContentValue;
        }
      }
      return result;
    }
    public double? ShowNumericValEditor(InfoKind infoKind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, string message,
      double defaultValue, DoubleRange range, int nachkommastellen, object TextBoxCaptionContent, object TextBoxUnitContent, ConvertUnitDelegate convertUnitDelegate)
    {
      Span span = new Span(new Run(message));
      return ShowNumericValEditor(infoKind, msgButtons, defaultButton, caption, span, defaultValue, range, nachkommastellen, TextBoxCaptionContent, TextBoxUnitContent, convertUnitDelegate);
    }

    /// <summary>
    /// Writes the result into valToEdit only on success and leaves it unchanged on cancel; the
    /// return value says whether a value was accepted.
    /// </summary>
    public bool ShowNumericValEditor(InfoKind infoKind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, string message,
     ref double valToEdit, DoubleRange range, int nachkommastellen, object TextBoxCaptionContent, object TextBoxUnitContent, ConvertUnitDelegate convertUnitDelegate)
    {
      double? result = ShowNumericValEditor(infoKind, msgButtons, defaultButton, caption, message, valToEdit,
        range, nachkommastellen, TextBoxCaptionContent, TextBoxUnitContent, convertUnitDelegate);
     if (result!=null)
      {
        valToEdit = result.Value;
      }
      return result != null;
    }


    /// <summary>
    /// With toBase false, converts a base value for display; with true, converts a displayed value
    /// back to base.
    /// </summary>
    public delegate double ConvertUnitDelegate(double value, bool toBase);

    public event EventHandler<BevoreCloseEventArgs> BevoreClose;
    public event EventHandler<BevoreShowEventArgs> BevoreShow;


    private string GetOwnerTitle()
    {
      try { return Owner.Title; } catch { return null; }
    }


    /// <summary>
    /// Returns the button that closed the dialog. That is the recorded PressedButtonNullAtEsc, or
    /// the view model's CloseButton when it is null, as after Escape.
    /// </summary>
    public Buttons ShowMessageDialog(InfoKind kind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, Span message, object messageAsContent, object AdditionalContent)
    {
      PopupWindowViewModell newPopWindVm = new PopupWindowViewModell();
      newPopWindVm.InitAsMessageView(kind, msgButtons, defaultButton);
      if (Owner != null)
      {
        newPopWindVm.Title = Owner.Title;
      }

      newPopWindVm.Caption = caption;
      newPopWindVm.Message = message;
      newPopWindVm.MessageAsContent = messageAsContent;
      newPopWindVm.AdditionalContent = AdditionalContent;

      PopWindVm = newPopWindVm;

      PlaySound(kind);
      ShowDialog();
      if (PressedButtonNullAtEsc == null)
      {
        return newPopWindVm.CloseButton;
      }
      else
      {
        return PressedButtonNullAtEsc.Value;
      }
    }

    public Buttons ShowMessageDialog(InfoKind kind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, string message, object messageAsContent, object AdditionalContent)
    {
      // A null message string becomes a null Span rather than a Span with an empty Run.
      return ShowMessageDialog(kind, msgButtons, defaultButton, caption, message == null ? (Span)null : new Span(new Run(message)), messageAsContent, AdditionalContent);
    }


    public Buttons ShowMessageDialog(InfoKind kind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, string message, object AdditionalContent)
    {
      return ShowMessageDialog(kind, msgButtons, defaultButton, caption, message, null, AdditionalContent);
    }

    public Buttons ShowMessageDialog(InfoKind kind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, string message)
    {
      return ShowMessageDialog(kind, msgButtons, defaultButton, caption, message, null);
    }

    public Buttons ShowMessageDialog(InfoKind kind, string message)
    {
      // Passes null for buttons, default button and caption, leaving their handling to
      // InitAsMessageView.
      return ShowMessageDialog(kind, null, null, null, message);
    }

    public Buttons ShowMessageDialog(InfoKind kind, Span message)
    {
      return ShowMessageDialog(kind, null, null, null, message, null, null);
    }

    /// <summary>
    /// Returns the entered text only when ShowDialog returns true, and null otherwise; defaultPsw
    /// pre-fills AdditionalContentValue.
    /// </summary>
    public string ShowPasswordDialog(string defaultPsw, string message, int maxLength, string wrongPasswordText, Color? wrongPasswordColor)
    {
      string result = null;

      PopupWindowViewModell newPopWindVm = new PopupWindowViewModell();
      if (Owner != null)
      {
        newPopWindVm.Title = this.Owner.Title;
      }
      newPopWindVm.InitAsPasswordView(maxLength, wrongPasswordText, wrongPasswordColor);
      newPopWindVm.AdditionalContentValue = defaultPsw;
      newPopWindVm.Message = new Span(new Run(message));

      PopWindVm = newPopWindVm;

      PlaySound(InfoKind.Question);
      var res = ShowDialog();
      if (res == true)
      {
        result = (string)newPopWindVm.AdditionalContentValue;
      }
      return result;
    }
    public string ShowPasswordDialog(string defaultPsw, string message, int maxLength)
    {
      return ShowPasswordDialog(defaultPsw, message, maxLength, null, null);
    }



    #region Projektvariablen

    /// <summary>
    /// The change callback points MainGrid at the new view model and subscribes OnButtonClick to
    /// its ButtonClick. Each show method assigns a fresh view model, so each dialog gets its own
    /// subscription.
    /// </summary>
    public static readonly DependencyProperty PopWindVmProperty = DependencyProperty.Register("PopWindVm", typeof(PopupWindowViewModell), typeof(PopupWindow),
      new UIPropertyMetadata(null, (d, e) =>
      {
        ((PopupWindow)d).MainGrid.DataContext = (PopupWindowViewModell)e.NewValue;
        ((PopupWindowViewModell)e.NewValue).ButtonClick += ((PopupWindow)d).OnButtonClick;
      }));
    public PopupWindowViewModell PopWindVm
    {
      get { return (PopupWindowViewModell)GetValue(PopWindVmProperty); }
      set { SetValue(PopWindVmProperty, value); }
    }
    /// <summary>
    /// When set, replaces the view model's CloseButton on Loaded, which decides what a close
    /// without a recorded button reports.
    /// </summary>
    public Buttons? CloseButtonDefault { get; set; } = null;

    #endregion

    #region Methoden
    /// <summary>
    /// DialogResult becomes true only for buttons that IsOkYesBtn accepts, and assigning it closes
    /// the dialog and triggers Closing. A click that arrives while the last key was Escape records
    /// no button, so the dialog reports CloseButton instead.
    /// </summary>
    public void OnButtonClick(object sender, ButtonClickEventArgs ea)
    {
      bool dialogResult = IsOkYesBtn(ea.Button);
      if (lastPressedKey != Key.Escape)
      {
        PressedButtonNullAtEsc = ea.Button;
      }
      else
      {
        PressedButtonNullAtEsc = null;
      }
      DialogResult = dialogResult;
    }


    /// <summary>
    /// Last key seen by KeyDown; it is cleared when a close is aborted, so a later click is not
    /// mistaken for Escape.
    /// </summary>
    Key? lastPressedKey = null;
    /// <summary>
    /// Button that closed the dialog. It stays null until a non-Escape click, and is reset after an
    /// aborted close.
    /// </summary>
    Buttons? PressedButtonNullAtEsc = null;

    #endregion

    /// <summary>
    /// When a close has no recorded button, CloseButton is first routed through OnButtonClick, so
    /// DialogResult and PressedButtonNullAtEsc match a click on it.
    /// </summary>
    private void _this_Closing(object sender, CancelEventArgs e)
    {
      var popupWindow = (PopupWindow)sender;
      // Only an active window runs this logic; an inactive one closes without raising BevoreClose.
      if (popupWindow.IsActive)
      {
        if (PressedButtonNullAtEsc == null)
        {
          OnButtonClick(this, new ButtonClickEventArgs() { Button = PopWindVm.CloseButton });
        }
        if (BevoreClose != null)
        {
          var bevoreCloseEventrags = new BevoreCloseEventArgs(this.PopWindVm, PressedButtonNullAtEsc == null ? PopWindVm.CloseButton : PressedButtonNullAtEsc.Value);
          BevoreClose.Invoke(this, bevoreCloseEventrags);
          // Abort cancels the close and clears the recorded key and button, so the next attempt
          // starts fresh.
          if (bevoreCloseEventrags.Abort)
          {
            e.Cancel = true;
            lastPressedKey = null;
            PressedButtonNullAtEsc = null;
          }
        }
      }
    }

    /// <summary>
    /// CloseButtonDefault is applied before BevoreShow so handlers see the final CloseButton, and
    /// focus is set last so it can target content a handler added. This is where
    /// PopupProgressWindow swaps in its progress bar.
    /// </summary>
    private void _this_Loaded(object sender, RoutedEventArgs e)
    {
      PressedButtonNullAtEsc = null;
      if (CloseButtonDefault != null)
      {
        PopWindVm.CloseButton = CloseButtonDefault.Value;
      }

      if (BevoreShow != null)
      {
        BevoreShow.Invoke(this, new BevoreShowEventArgs(PopWindVm));
      }

      if (PopWindVm.FocusAfterOpen != null)
      {
        FocusManager.SetFocusedElement(this, PopWindVm.FocusAfterOpen);
      }
    }

    /// <summary>
    /// Abort is the only writable member; BevoreClose handlers set it to keep the window open.
    /// </summary>
    public class BevoreCloseEventArgs : EventArgs
    {
      public PopupWindowViewModell PopWindVm { get; private set; }
      public Buttons Button { get; private set; }
      public bool Abort { get; set; }
      public BevoreCloseEventArgs(PopupWindowViewModell PopWindVm, Buttons Button)
      {
        this.PopWindVm = PopWindVm;
        this.Button = Button;
      }
    }
    public class BevoreShowEventArgs : EventArgs
    {
      public PopupWindowViewModell PopWindVm { get; private set; }
      public BevoreShowEventArgs(PopupWindowViewModell PopWindVm)
      {
        this.PopWindVm = PopWindVm;
      }


    }
  }
}
