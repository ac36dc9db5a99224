/*
 * Shows a PopupWindow whose message area holds a progress bar bound to this object's Value, and
 * reports the button that closed it through PressedButton and PressedButtonChanged. ShowMessage
 * builds a fresh PopupWindow, wires its BevoreClose and BevoreShow events, and queues the modal
 * dialog on the dispatcher. The caller therefore keeps running and can update Value while the
 * popup is open. Without buttons the popup has no title bar and refuses user closes until Close is
 * called, which clears cancelClosing before closing.
 */
using System.Windows;

using Utils;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using static UserControlsLib.PopupWindow;
using System.Windows.Media;

namespace UserControlsLib
{
  public class PopupProgressWindow : DependencyObject
  {
    PopupWindow popWindow;
    Window owner = null;
    public PopupProgressWindow(Window owner)
      : base()
    {
      this.owner = owner;
    }

    public event EventHandler<BevoreShowEventArgs> BevoreShow;
    /// <summary>
    /// Defaults to 0.0. The progress bar created in ShowMessage binds its Value to this property,
    /// so setting it on the UI thread moves the bar; ProgressBar's default range is 0 to 100 unless
    /// a BevoreShow handler changes it.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(PopupProgressWindow), new PropertyMetadata(0.0));
    public double Value
    {
      get { return (double)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    public class BevoreShowEventArgs : PopupWindow.BevoreShowEventArgs
    {
      public BevoreShowEventArgs(PopupWindowViewModell PopWindVm, ProgressBar ProgressBar) : base(PopWindVm)
      {
        this.ProgressBar = ProgressBar;
      }

      public ProgressBar ProgressBar { get; private set; }

    }

    /// <summary>
    /// Read-only, so only this class sets it. The change callback raises PressedButtonChanged with
    /// the new value, including null when ShowMessage resets it; setting the same value again
    /// raises nothing, because the callback runs only on a change.
    /// </summary>
    private static readonly DependencyPropertyKey PressedButtonPropertyKey = DependencyProperty.RegisterReadOnly("PressedButton", typeof(Buttons?), typeof(PopupProgressWindow), new PropertyMetadata(null, (d, ea) =>
             ((PopupProgressWindow)d).PressedButtonChanged?.Invoke(d, new PressedButtonEventArgs((Buttons?)ea.NewValue))
    ));

    public static readonly DependencyProperty PressedButtonProperty = PressedButtonPropertyKey.DependencyProperty;
    public Buttons? PressedButton
    {
      get { return (Buttons?)GetValue(PressedButtonProperty); }
      private set { SetValue(PressedButtonPropertyKey, value); }

    }

    public class PressedButtonEventArgs : EventArgs
    {
      public PressedButtonEventArgs(Buttons? PressedButton)
      {
        this.PressedButton = PressedButton;
      }

      public Buttons? PressedButton { get; private set; }
    }

    public event EventHandler<PressedButtonEventArgs> PressedButtonChanged;

    /// <summary>
    /// Set while a button-less popup is shown; the BevoreClose handler copies it into Abort, so
    /// closes are refused until Close clears it.
    /// </summary>
    bool cancelClosing = false;
    
    public void ShowMessage(InfoKind kind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, string message, bool disableIcon, string btnOkTextOverride)
    {
      // Reset so that the next PressedButtonChanged reports the button of this popup, not one from
      // a previous popup.
      PressedButton = null;
      popWindow = new PopupWindow(owner);
      // Only a close that is not aborted records its button; an aborted close leaves PressedButton
      // unchanged.
      popWindow.BevoreClose += (se1, ea1) =>
      {
        ea1.Abort = cancelClosing;
        if (!cancelClosing)
        {
          PressedButton = ea1.Button;
        }
      };
      popWindow.BevoreShow += (se, ea) =>
      {
        ProgressBar pb = new ProgressBar()
        {
          HorizontalAlignment = HorizontalAlignment.Stretch,
          Height = 15,
          Margin = ea.PopWindVm.MarginForMessage
        };
        // Source is this object rather than the popup's DataContext, so the binding reads this
        // Value property.
        pb.SetBinding(ProgressBar.ValueProperty, new Binding("Value") { Source = this });
        ea.PopWindVm.MessageAsContent = pb;
        if (btnOkTextOverride != null)
        {
          ea.PopWindVm.BtnOkText = btnOkTextOverride;
        }
        // With no buttons, hide the button row, drop the title bar and block closing until Close
        // runs.
        if (msgButtons == null)
        {
          ea.PopWindVm.ButtonVisibility = Visibility.Collapsed;
          ((PopupWindow)se).WindowStyle = WindowStyle.None;
          cancelClosing = true;
        }
        if (disableIcon)
        {
          ea.PopWindVm.ImageLeftContent = null;
        }
        // Raised after the progress bar is in place, so handlers can adjust it, for example its
        // Maximum.
        BevoreShow?.Invoke(this, new BevoreShowEventArgs(ea.PopWindVm, pb));
      };

      // Deferred so ShowMessage does not block on the modal ShowDialog inside ShowMessageDialog.
      // A Close or a newer ShowMessage before it runs leaves this window unshown.
      var pw = popWindow;
      pw.Dispatcher.BeginInvoke(new Action(() =>
      {
        if (popWindow == pw)
          pw.ShowMessageDialog(kind, msgButtons, defaultButton, caption, message);
      }));
    }

    public void Close()
    {
      // Clearing cancelClosing first lets the BevoreClose handler accept this close. Nulling
      // popWindow also makes a still-queued show skip.
      cancelClosing = false;
      popWindow?.Close();
      popWindow = null;
    }
  }
}
