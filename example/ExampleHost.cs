using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PelneLor.Core;
using PelneLor.Core.Data;
using PelneLor.Core.ViewModel;
using SolleFen;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace Example
{
    /// <summary>
    /// The host's part: hands PelneLor.Core its hardware layer and popup service, starts the ViewModel (which
    /// opens the first adapter and polls) and shows the transmitter.
    /// </summary>
    public class ExampleHost
    {
        public ExampleHal Hal { get; } = new ExampleHal();
        public ConsolePopupService Popups { get; } = new ConsolePopupService();
        public ViewModel VM { get; private set; }

        /// <param name="adapters">The adapters plugged in: serial and the stream behind it.</param>
        public ExampleHost(params (string serial, Stream stream)[] adapters)
        {
            foreach (var a in adapters)
                Hal.Adapters.Add(a.serial, a.stream);
        }

        public ViewModel Start()
        {
            HardwareAbstract.Hal = Hal;
            HardwareAbstract.PopupService = Popups;
            return VM = AppData.VM = new ViewModel();
        }

        /// <summary>Waits until the target is Online and a poll has read its live values (the target view shows).</summary>
        public bool WaitOnline(int timeoutMs = 20000) =>
            SpinWait.SpinUntil(() => VM.Target?.State?.GetType().Name == "Online" && VM.TargetVM.TargetVisible, timeoutMs);

        /// <summary>Prints the device name, serial number and the live values of the home view.</summary>
        public void PrintDevice()
        {
            var data = VM.Device.ReadData;
            Console.WriteLine($"{data.DeviceName}, serial number {data.SerialNumber}, firmware {data.FirmwareVersion}");
            foreach (var m in VM.TargetVM.HomeVM.ActualMeasVals)
                Console.WriteLine($"{m.Title}: {data.MChnlAll.MeasChannelAll[m.Channelnumber].OutVal} {m.Unit}{(m.Valid ? "" : " (not valid)")}, analog output {m.AOutVal:0.00} {m.AUnit}");
        }
    }

    /// <summary>The hardware layer: the adapters plugged in, each with its stream.</summary>
    public class ExampleHal : IHal
    {
        public Dictionary<string, Stream> Adapters { get; } = new Dictionary<string, Stream>();
        public ObservableCollection<string> AdapterSerials { get; set; } = new ObservableCollection<string>();
        public string ActualAdapterSerial { get; set; }
        public string Id { get; set; } = "Example";
        public SynchronizationContext ViewContext { get; set; } = new ViewThread();

        public Stream GetIOStream(string serialNumber) => serialNumber != null && Adapters.TryGetValue(serialNumber, out var s) ? s : null;
        public Stream GetNFCStream() => null;
        public void CloseAdapter() { }

        public void SetAdapters()
        {
            AdapterSerials.Clear();
            foreach (var serial in Adapters.Keys)
                AdapterSerials.Add(serial);
        }
    }

    /// <summary>The view's thread: runs posted work one after another on its own thread, as a UI dispatcher does.</summary>
    public class ViewThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        public ViewThread()
        {
            new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var a in work.GetConsumingEnumerable())
                {
                    try { a(); }
                    catch (Exception e) { Console.Error.WriteLine(e); }
                }
            }) { IsBackground = true, Name = "View" }.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => work.Add(() => d(state));
    }

    /// <summary>
    /// Prints every message and answers as a user who takes the default button, or with the answers queued in
    /// <see cref="Answer"/>: a Buttons answers the next question, a string the next password dialog, a T_PswChng
    /// the next password change dialog.
    /// </summary>
    public class ConsolePopupService : IPopupService
    {
        readonly Queue<object> answers = new Queue<object>();
        /// <summary>Every message shown, in order.</summary>
        public List<string> Shown { get; } = new List<string>();

        public void Answer(params object[] a) { lock (answers) foreach (var x in a) answers.Enqueue(x); }
        public void ClearAnswers() { lock (answers) answers.Clear(); }

        bool Next<T>(out T answer)
        {
            lock (answers)
            {
                var next = answers.Count > 0 && answers.Peek() is T a;
                answer = next ? (T)answers.Dequeue() : default;
                return next;
            }
        }

        void Print(string text)
        {
            lock (Shown) Shown.Add(text);
            Console.WriteLine(text);
        }

        /// <summary>The file the user picks in a file dialog (null: cancels).</summary>
        public string FileName { get; set; }

        public void ShowSimplePopup(string message) => Print(message);
        public Task ShowIndicatorAsync() => Task.CompletedTask;
        public Task DismissIndicatorAsync() => Task.CompletedTask;

        public Task ShowNovaxError(ErrorsSelrero error)
        {
            Print($"Error: {error}");
            return Task.CompletedTask;
        }

        public Buttons ShowMessageDialog(SynchronizationContext ViewContext, InfoKind ik, string message)
        {
            Print($"{ik}: {message}");
            return Buttons.BtnOk;
        }

        public Buttons ShowInfo(InfoKind kind, MessageBoxButton? msgButtons, Buttons? defaultButton, string caption, string message, out Buttons answer)
        {
            answer = Next(out Buttons a) ? a : defaultButton ?? (msgButtons == MessageBoxButton.YesNo || msgButtons == MessageBoxButton.YesNoCancel ? Buttons.BtnYes : Buttons.BtnOk);
            Print($"{kind}: {caption} {message} [{answer}]");
            return answer;
        }

        public string ShowPasswordChangeDialog(string caption, string message, bool pswIsSet, bool oldPasswordWrong, int maxPasswordLength, string newPsw, ref T_PswChng pswChange)
        {
            if (!Next(out T_PswChng c))
                return Ask(caption, message);
            Print($"{caption}: {message} [old '{c.OldPsw}', new '{c.NewPsw}']");
            pswChange = c;
            return c.NewPsw;
        }

        public string ShowPasswordReenterDialog(string caption, string message, int maxPasswordLength) => Ask(caption, message);
        public Task<string> ShowUnlockDialog(string caption, string message, int maxPasswordLength, string wrongPasswordText) => Task.FromResult(Ask(caption, $"{message} {wrongPasswordText}"));

        public string ShowFileOpenDialog(string filter) => Pick(filter);
        public string ShowFileSaveDialog(string filter) => Pick(filter);

        string Ask(string caption, string message)
        {
            Next(out string password); // none queued: null, the user cancels
            Print($"{caption}: {message} [{(password == null ? "cancel" : $"'{password}'")}]");
            return password;
        }

        string Pick(string filter)
        {
            Print($"File ({filter}): {FileName ?? "cancel"}");
            return FileName;
        }
    }
}
