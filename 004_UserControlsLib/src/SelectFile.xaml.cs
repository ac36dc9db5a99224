/*
 * A user control that holds a file or folder path in the FileName dependency property and lets the
 * user pick it with a dialog. Button_Click uses a Windows Forms folder browser when
 * UseFolderBrowserDialog is set, and otherwise the FileDialog property, which the constructor
 * fills with an OpenFileDialog. Either dialog is first seeded from the current FileName. An
 * accepted path is written back, FileDialogExecuted is raised with the dialog result, and
 * OwnerWindow is reactivated. Handlers on the tbFileName text box keep a long path scrolled to its
 * end and can expand a relative entry to a full path when focus leaves.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using WPF_Helper;

namespace UserControlsLib
{
    public partial class SelectFile : UserControl
    {
        /// <summary>
        /// In the folder branch the result is true only for DialogResult.OK. In the file branch it
        /// is whatever FileDialog.ShowDialog returned.
        /// </summary>
        public class FileDialogExecutedEventArgs : EventArgs
        {
            public FileDialogExecutedEventArgs(bool? FileDialogShowDialogResult) => this.FileDialogShowDialogResult = FileDialogShowDialogResult;
            public bool? FileDialogShowDialogResult { get; private set; }
        }

        /// <summary>
        /// Defaults to null. After a successful dialog it is replaced by the chosen folder or file
        /// path.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(SelectFile), new UIPropertyMetadata(null));
        public string FileName
        {
            get => (string)GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }

        /// <summary>
        /// Copied onto FileDialog.Filter before each show only when non-null. With null, a filter
        /// set directly on FileDialog stays in effect.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(SelectFile), new PropertyMetadata(null));
        public string Filter
        {
            get => (string)GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        public static readonly DependencyProperty UseFolderBrowserDialogProperty = DependencyProperty.Register("UseFolderBrowserDialog", typeof(bool), typeof(SelectFile), new PropertyMetadata(false));
        public bool UseFolderBrowserDialog
        {
            get => (bool)GetValue(UseFolderBrowserDialogProperty);
            set => SetValue(UseFolderBrowserDialogProperty, value);
        }

        /// <summary>
        /// Only reactivated after the dialog closes. Both dialogs are owned by
        /// Application.Current.MainWindow, not by this window.
        /// </summary>
        public static readonly DependencyProperty OwnerWindowProperty = DependencyProperty.Register("OwnerWindow", typeof(Window), typeof(SelectFile), new UIPropertyMetadata(null));
        public Window OwnerWindow
        {
            get => (Window)GetValue(OwnerWindowProperty);
            set => SetValue(OwnerWindowProperty, value);
        }

        public event EventHandler<FileDialogExecutedEventArgs> FileDialogExecuted;
        
        /// <summary>
        /// Defaults to the text "CaptionContent: ".
        /// </summary>
        public static readonly DependencyProperty CaptionContentProperty = DependencyProperty.Register("CaptionContent", typeof(object), typeof(SelectFile), new UIPropertyMetadata("CaptionContent: "));
        public object CaptionContent
        {
            get => GetValue(CaptionContentProperty);
            set => SetValue(CaptionContentProperty, value);
        }

        public static readonly DependencyProperty CaptionWidthSharedSizeGroupProperty = DependencyProperty.Register("CaptionWidthSharedSizeGroup", typeof(string), typeof(SelectFile), new UIPropertyMetadata(null));
        public string CaptionWidthSharedSizeGroup
        {
            get => (string)GetValue(CaptionWidthSharedSizeGroupProperty);
            set => SetValue(CaptionWidthSharedSizeGroupProperty, value);
        }

        /// <summary>
        /// Any Microsoft.Win32.FileDialog, such as a SaveFileDialog, can be assigned here. It must
        /// stay non-null while UseFolderBrowserDialog is false, because Button_Click dereferences
        /// it.
        /// </summary>
        public static readonly DependencyProperty FileDialogProperty = DependencyProperty.Register("FileDialog", typeof(FileDialog), typeof(SelectFile), new UIPropertyMetadata(null));
        public FileDialog FileDialog
        {
            get => (FileDialog)GetValue(FileDialogProperty);
            set => SetValue(FileDialogProperty, value);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bool? fileDialogShowDialogResult = null;
            if (UseFolderBrowserDialog)
            {
                using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
                {
                    // A path with an extension is treated as a file, so its directory is
                    // preselected: "C:\data\a.txt" gives "C:\data". A folder named "v1.2" also
                    // counts as having an extension, so its parent is preselected. If the Path
                    // calls throw on invalid characters, the raw string is used.
                    try { if (Path.HasExtension(FileName)) fbd.SelectedPath = Path.GetDirectoryName(FileName); else fbd.SelectedPath = FileName; }
                    catch { fbd.SelectedPath = FileName; }
                    // ShowDialog expects a Windows Forms owner, so the WPF main window is passed
                    // in a wrapper.
                    fileDialogShowDialogResult = fbd.ShowDialog(new IWin32WindowWrp(Application.Current.MainWindow)) == System.Windows.Forms.DialogResult.OK;
                    if (fileDialogShowDialogResult == true)
                    {
                        // Setting null first forces a real property change even when the same path
                        // is picked again. That way bindings, and the scroll on TargetUpdated,
                        // still fire.
                        FileName = null;
                        FileName = fbd.SelectedPath;
                    }
                }
            }
            else
            {
                if (this.Filter != null) FileDialog.Filter = this.Filter;
                // FileName is split into a name and a folder: "C:\data\a.txt" gives "a.txt" and
                // "C:\data". If either Path call throws, that part falls back to an empty string.
                try { FileDialog.FileName = Path.GetFileName(FileName); }
                catch { FileDialog.FileName = string.Empty; }
                try { FileDialog.InitialDirectory = Path.GetDirectoryName(FileName); }
                catch { FileDialog.InitialDirectory = string.Empty; }
                fileDialogShowDialogResult = FileDialog.ShowDialog(Application.Current.MainWindow);
                if (fileDialogShowDialogResult == true)
                {
                    // Cleared first for the same reason as in the folder branch: reselecting an
                    // unchanged path still notifies bindings.
                    FileName = null;
                    FileName = FileDialog.FileName;
                }
            }
            // Raised after either dialog, whether it was accepted or cancelled, and before
            // OwnerWindow is activated.
            FileDialogExecuted?.Invoke(this, new FileDialogExecutedEventArgs(fileDialogShowDialogResult));
            OwnerWindow?.Activate();
        }

        /// <summary>
        /// An offset of double.MaxValue scrolls as far right as possible, so the end of a long path
        /// is visible.
        /// </summary>
        public void ScrollFileNameToEnd() => tbFileName.ScrollToHorizontalOffset(double.MaxValue);

        /// <summary>
        /// Defaults to true. Switching it to true scrolls at once; switching it to false does
        /// nothing until the next update.
        /// </summary>
        public static readonly DependencyProperty AutoScrollToEndProperty = DependencyProperty.Register("AutoScrollToEnd", typeof(bool), typeof(SelectFile), new UIPropertyMetadata(true, (se, ea) => { if ((bool)ea.NewValue) ((SelectFile)se).ScrollFileNameToEnd(); }));
        public bool AutoScrollToEnd
        {
            get => (bool)GetValue(AutoScrollToEndProperty);
            set => SetValue(AutoScrollToEndProperty, value);
        }

        /// <summary>
        /// Runs when a binding transfers a new value into the text box, so a freshly set path shows
        /// its end.
        /// </summary>
        private void tbFileName_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (AutoScrollToEnd) ScrollFileNameToEnd();
        }

        /// <summary>
        /// FileInfo resolves a relative entry against the current directory, so "a.txt" becomes the
        /// full path in that directory. Null, empty or invalid names throw, and the empty catch
        /// leaves FileName unchanged.
        /// </summary>
        private void TbFileName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ExpandToFullPath)
            try { var fi = new FileInfo(FileName); FileName = fi.FullName; }
            catch { }
        }

        public static readonly DependencyProperty ValidateFileNameProperty = DependencyProperty.Register("ValidateFileName", typeof(bool), typeof(SelectFile), new PropertyMetadata(false));
        public bool ValidateFileName
        {
            get => (bool)GetValue(ValidateFileNameProperty);
            set => SetValue(ValidateFileNameProperty, value);
        }

        public static readonly DependencyProperty ExpandToFullPathProperty = DependencyProperty.Register("ExpandToFullPath", typeof(bool), typeof(SelectFile), new PropertyMetadata(false));
        public bool ExpandToFullPath
        {
            get => (bool)GetValue(ExpandToFullPathProperty);
            set => SetValue(ExpandToFullPathProperty, value);
        }

        public SelectFile()
        {
            this.InitializeComponent();

            // Created after InitializeComponent. Replacing it later switches the dialog used by
            // the file branch.
            FileDialog = new Microsoft.Win32.OpenFileDialog();
        }
    }
}
