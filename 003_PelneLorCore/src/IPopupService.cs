/*
 * Defines button, answer and severity enums and a UI service contract for popups, a busy
 * indicator, message boxes, password and unlock dialogs, and file pickers. Most dialogs are
 * synchronous, while the indicator, error display and unlock dialog return tasks.
 */
using System.Threading.Tasks;
using System.Threading;
using SolleFen;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace PelneLor.Core
{
    /// <summary>
    /// Values are explicit and skip 2, so integer casts map by these numbers rather than by
    /// position.
    /// </summary>
    public enum MessageBoxButton { OK=0, OKCancel=1, YesNoCancel=3, YesNo=4 }
    public enum Buttons {BtnOk, BtnCancel, BtnYes, BtnNo }
    public enum InfoKind {Info, Question, Warning, Error }

    public interface IPopupService
    {
        void ShowSimplePopup(string message);
        Task ShowIndicatorAsync();
        Task DismissIndicatorAsync();
        Task ShowNovaxError(ErrorsSelrero error);
        Buttons ShowMessageDialog(SynchronizationContext ViewContext, InfoKind ik, string message);
        /// <summary>
        /// The answer comes back both as the return value and through the out parameter, and the
        /// nullable arguments let callers leave out the button set and the default button.
        /// </summary>
        Buttons ShowInfo(InfoKind kind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, string message, out Buttons answer);
        /// <summary>
        /// pswChange is passed by ref, so the implementation can update the caller's T_PswChng
        /// value.
        /// </summary>
        string ShowPasswordChangeDialog(string caption, string message, bool pswIsSet, bool oldPasswordWrong, int maxPasswordLength, string newPsw, ref T_PswChng pswChange);
        string ShowPasswordReenterDialog(string caption, string message, int maxPasswordLength);
        Task<string> ShowUnlockDialog(string caption, string message, int maxPasswordLength, string wrongPasswordText);
        string ShowFileOpenDialog(string filter);
        string ShowFileSaveDialog(string filter);
    }
}
