/*
 * Main view model that ties the hardware layer's adapter list to a communication target. Choosing
 * an adapter closes the current one, opens the chosen adapter's stream, and builds a NovaxTarget
 * that starts scanning. A 300 ms timer then asks a BackgroundWorker to run one step of the
 * target's state machine whenever the worker is idle and the target is scanning, online or
 * incompatible. The worker stops the timer while it runs and restarts it on completion, so steps
 * never overlap. Choosing a device type loads an embedded template through Commands.LoadTemplate.
 * The AutoRead and AutoWrite flags exclude each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using CommonResources.Resx;
using GenericTransmitterProfile;
using SolleFen;
using PelneLor.Core.Data;
using PelneLor.Core.Model;

namespace PelneLor.Core.ViewModel
{
    public class ViewModel : BaseViewModel
    {
        #region Fields
        #region View Fields
        private bool canReadData = true;
        /// <summary>
        /// Selected adapter index; -1 means no adapter is selected.
        /// </summary>
        private int adapter = -1;
        private bool canDownload = true;
        private DeviceType? deviceType;

        #endregion //View Fields
        #endregion

        #region Properties

        #region View Properties

        private string simulatedDownloadResult;
        public string SimulatedDownloadResult { get { return simulatedDownloadResult; } private set { if (simulatedDownloadResult != value) { simulatedDownloadResult = value; RaisePropertyChanged(nameof(SimulatedDownloadResult)); } } }

        public Commands Commands { get; private set; }

        public string WindowTitle { get; set; }

        public IHal Hal { get; set; }

        public SelreroDevice Target { get; set; }

        public DeviceBase Device { get; set; }

        private bool _isBusy;

        private DeviceCommunicationState deviceCommunicationState;

        private NFCCommunicationState nfcCommunicationState;

        /// <summary>
        /// Proxies the current device's Name. With no device, the getter gives null and the setter
        /// drops the value but still raises the change.
        /// </summary>
        public string AdapterName
        {
            get => Device?.Name; set
            {
                if (Device != null)
                {
                    Device.Name = value;
                }
                RaisePropertyChanged(nameof(AdapterName));
            }
        }

        private DeviceSettingsViewModel _deviceSettingsVM;

        private TargetViewModel _targetVM;

        public List<DeviceType> DeviceOptions { get; private set; }

        /// <summary>
        /// A non-negative value must be a valid index into Hal.AdapterSerials. The adapter is
        /// reopened only when the serial at that index differs from ActualAdapterSerial; picking
        /// the adapter already open just raises the change events. Polling is halted for the switch
        /// and resumed in the finally block, even when opening throws.
        /// </summary>
        public int SelectedAdapterIndex
        {
            get => adapter; set
            {
                adapter = value;
                if (value >= 0)
                {
                    if (Hal?.AdapterSerials?[value].Equals(Hal.ActualAdapterSerial) == false)
                    {
                        timerSyncCommunicate?.Stop();
                        try
                        {
                            // Spins until the worker's current state-machine run has finished, so
                            // the adapter is not closed underneath it.
                            while (bwCommunicate?.IsBusy == true)
                            {
                            }
                            Hal.CloseAdapter();
                            Hal.ActualAdapterSerial = Hal?.AdapterSerials?[value];
                            var stream = Hal?.GetIOStream(Hal.ActualAdapterSerial);
                            if (stream != null)
                            {
                                SetTarget(stream);

                                Target.SetScanForDevice();
                                adapter = value;

                                if (AppData.VM != null)
                                {
                                    AppData.VM.TargetVM.CommunicationTitle = TextRes.TbCTSearching;
                                }
                            }
                            else
                            {
                                // No stream for this serial, so the current serial is cleared. A
                                // later selection of the same index then no longer matches and is
                                // retried.
                                Hal.ActualAdapterSerial = null;
                            }
                        }
                        finally
                        {
                            timerSyncCommunicate?.Start();
                        }
                    }
                }
                else
                {
                    if (AppData.VM != null)
                    {
                        AppData.VM.TargetVM.CommunicationTitle = TextRes.TbCTSelectAdapter;
                    }
                    // Normalises any negative index, such as -5, to -1.
                    adapter = -1;
                }
                RaisePropertyChanged(nameof(SelectedAdapterIndex));
                // Fired on every set, even when no adapter was reopened.
                SelectedAdapterIndexPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedAdapterIndex)));
            }
        }

        /// <summary>
        /// Replaces Target with a fresh NovaxTarget on the given stream. Each command then calls
        /// RegisterChangedEvents again after the swap. The UI is returned to the searching state
        /// with initialization icons hidden.
        /// </summary>
        public void SetTarget(Stream iostream)
        {
            Target = new NovaxTarget("unknown", iostream, AppData.SUPPORTED_DEVICES);
            Target.Profile.InterCharTimeout = 600;

            Commands.ReadDeviceData.RegisterChangedEvents();
            Commands.WriteDeviceData.RegisterChangedEvents();
            Commands.LockUnlock.RegisterChangedEvents();
            Commands.ChangePassword.RegisterChangedEvents();
            Commands.SearchSensors.RegisterChangedEvents();
            Commands.SetManVal.RegisterChangedEvents();


            if (AppData.VM != null)
            {
                AppData.VM.TargetVM.ShowInitializationIcons = false;

                AppData.VM.TargetVM.CommunicationTitle = TextRes.TbCTSearching;
            }
        }

        public DeviceType? SelectedDeviceType
        {
            get { return deviceType; }
            // Null is stored without loading anything. For a listed type, the template resource
            // name is the assembly name plus ".Data." plus the file name; for an assembly named X,
            // QuantaDat gives "X.Data.QuantaDat.nact". The stream is disposed as soon as
            // LoadTemplate.Execute returns.
            set
            {
                deviceType = value;

                if (value != null)
                {
                    Assembly _ass = GetType().Assembly;
                    string _nameSpace = _ass.GetName().Name + ".Data.";

                    switch (deviceType)
                    {
                        case DeviceType.nLinkAnalog:

                            using (var stream = _ass.GetManifestResourceStream(_nameSpace + @"nLink-Analog.nact"))
                                Commands.LoadTemplate.Execute(stream);

                            break;

                        case DeviceType.QuantaDat:
                            using (Stream stream = _ass.GetManifestResourceStream(_nameSpace + @"QuantaDat.nact"))
                                Commands.LoadTemplate.Execute(stream);
                            break;

                        case DeviceType.QuantaDatRL:
                            using (var stream = _ass.GetManifestResourceStream(_nameSpace + @"QuantaDat_RL.nact"))
                                Commands.LoadTemplate.Execute(stream);
                            break;
                    }
                }
            }
        }

        public DeviceSettingsViewModel DeviceSettingsVM
        {
            get => _deviceSettingsVM;
            set =>
                SetProperty(ref _deviceSettingsVM, value);
        }

        public TargetViewModel TargetVM
        {
            get => _targetVM;

            set =>
                SetProperty(ref _targetVM, value);
        }

        public bool IsBusy
        {
            get => _isBusy;

            set =>
                this.SetProperty(ref _isBusy, value);
        }

        public DeviceCommunicationState DeviceCommunicationState
        {
            get => deviceCommunicationState; set
            {
                SetProperty(ref deviceCommunicationState, value);
            }
        }

        public NFCCommunicationState NFCCommunicationState
        {
            get => nfcCommunicationState; set
            {
                SetProperty(ref nfcCommunicationState, value);
            }
        }

        /// <summary>
        /// True only when a device exists and every byte of its error block is zero. With no device
        /// it is false, never null. Reading this getter has a side effect: when no error is
        /// pending, it closes the errors view if that view is visible.
        /// </summary>
        public bool? DeviceNoErrorPending
        {
            get
            {
                var _check = Device?.ReadData.DetailedInfo.Errors.ToByteBuff().All(x => x == 0) == true;

                if (_check && Device.Errors.IsVisible)
                {
                    Device.Errors.CloseCommand.Execute(null);
                }
                return _check;
            }
        }

        /// <summary>
        /// Same rule as DeviceNoErrorPending, applied to the override bytes and the overrides view.
        /// </summary>
        public bool? DeviceNoOverridesPending
        {
            get
            {
                var _check = Device?.ReadData.DetailedInfo.Overrides.ToByteBuff().All(x => x == 0) == true;

                if (_check && Device.Overrides.IsVisible)
                {
                    Device.Overrides.CloseCommand.Execute(null);
                }
                return _check;
            }
        }

        /// <summary>
        /// Same rule as DeviceNoErrorPending, applied to the VAL sensor bytes and the VAL sensors
        /// view.
        /// </summary>
        public bool? DeviceNoValConnected
        {
            get
            {
                var _check = Device?.ReadData.DetailedInfo.Val.ValSens.ToByteBuff().All(x => x == 0) == true;

                if (_check && Device.ValSensors.IsVisible)
                {
                    Device.ValSensors.CloseCommand.Execute(null);
                }
                return _check;
            }
        }

        private GenericTransmitterTypes.T_DeviceStateFlags _deviceStateInternal;

        public GenericTransmitterTypes.T_DeviceStateFlags DeviceStateInternal
        {
            get => _deviceStateInternal;
            set =>
                SetProperty(ref _deviceStateInternal, value);
        }

        /// <summary>
        /// Turning this on switches AutoWrite off and enables the warning. Turning it off shows the
        /// TbReadNote info popup every time, even if it was already off. Because AutoWrite's setter
        /// only touches AutoRead when set to true, the two setters do not recurse.
        /// </summary>
        public bool AutoRead
        {
            get => _autoRead; set
            {
                if (value)
                {
                    AutoWrite = false;
                    ShowWarningCBIsEnabled = true;
                    ShowWarning = true;
                }
                else
                {
                    HardwareAbstract.PopupService.ShowInfo(InfoKind.Info, null, null, null, TextRes.TbReadNote, out var info);
                }
                SetProperty(ref _autoRead, value);
                RaisePropertyChanged(nameof(ShowWarningCBIsEnabled));
            }
        }

        /// <summary>
        /// Setting true assigns AutoRead = false, which also shows AutoRead's info popup.
        /// </summary>
        public bool AutoWrite
        {
            get => _autoWrite; set
            {
                if (value == true)
                {
                    AutoRead = false;
                    ShowWarningCBIsEnabled = true;
                    ShowWarning = true;
                }
                SetProperty(ref _autoWrite, value);
                RaisePropertyChanged(nameof(ShowWarningCBIsEnabled));
            }
        }

        private bool _showWarningCBIsEnabled; private bool _autoRead; private bool _autoWrite;

        public bool ShowWarning
        {
            get => _showWarning; set
            {
                SetProperty(ref _showWarning, value);
            }
        }

        private bool _showWarning;
        /// <summary>
        /// The getter ignores the backing field and reports AutoWrite || AutoRead. That is why the
        /// AutoRead and AutoWrite setters raise its change themselves.
        /// </summary>
        public bool ShowWarningCBIsEnabled
        {
            get => AutoWrite || AutoRead; set
            {
                SetProperty(ref _showWarningCBIsEnabled, value);
            }
        }
        #endregion //View Properties
        #endregion //Properties

        private System.Timers.Timer timerSyncCommunicate;
        private BackgroundWorker bwCommunicate;

        #region Methods
        #region Public

        #region Constructors
        /// <summary>
        /// Commands is created before the adapter is selected, because SetTarget uses it. Device is
        /// still null here, so the target view receives null and the SetInstrumentInfo call is
        /// skipped.
        /// </summary>
        public ViewModel()
        {
            Title = "ViewModel";

            WindowTitle = TextRes.AppName;

            Commands = new Commands(this);

            Hal = HardwareAbstract.Hal;
            Hal?.SetAdapters();
            TargetVM = new TargetViewModel(Device, this);

            _deviceStateInternal = new GenericTransmitterTypes.T_DeviceStateFlags();

            DeviceOptions = Enum.GetValues(typeof(DeviceType)).Cast<DeviceType>().ToList();

            RaisePropertyChanged(nameof(DeviceOptions));
            SelectedDeviceType = null;

            Device?.LocalData.SetInstrumentInfo(Guid.Empty,"-","-");

            DeviceSettingsVM = new DeviceSettingsViewModel(this, null);

            // This runs before InitCommunicationUpdate. The timer and worker are still null here,
            // so the null-conditional calls in the adapter setter skip them and polling begins
            // only at the end of the constructor.
            if (Hal?.AdapterSerials?.Count > 0)
            {
                SelectedAdapterIndex = 0;
            }

            // Enabling AutoRead also forces AutoWrite off. Setting AutoWrite false next shows no
            // popup, since only switching AutoRead off does.
            AutoRead = true;
            AutoWrite = false;
            ShowWarning = true;
            ShowWarningCBIsEnabled = true;

            InitCommunicationUpdate();
        }

        #endregion Constructors
        #endregion Public

        /// <summary>
        /// Starts one worker run only when no run is in progress and the target is in one of the
        /// three listed states. In any other state the tick does nothing. InitCommunicationUpdate
        /// must have created the worker first.
        /// </summary>
        public void InitiateCommunication()
        {
            if (Target != null && this != null)
            {
                // A run starts when the worker is idle and the target is scanning, online or
                // incompatible.
                if (bwCommunicate.IsBusy == false && (SelreroDevice.IsState(Target, typeof(ScanForDevice)) ||
                    SelreroDevice.IsState(Target, typeof(NovaxTarget.Online)) || SelreroDevice.IsState(Target, typeof(NovaxTarget.Incompatible))))
                {
                    bwCommunicate.RunWorkerAsync();
                }
            }
        }
         public void InitCommunicationUpdate()
        {
            // Ticks every 300 ms. System.Timers.Timer raises Elapsed on a thread-pool thread.
            timerSyncCommunicate = new System.Timers.Timer(300);

            timerSyncCommunicate.Elapsed += (se, ea) =>
            {
                InitiateCommunication();
            };

            bwCommunicate = new BackgroundWorker();

            bwCommunicate.DoWork += (d, ea) =>
            {
                // Stops polling for the duration of the run. Any exception from the state step is
                // swallowed, so the completion handler still runs and restarts the timer.
                timerSyncCommunicate.Stop();
                try
                {
                    Target?.State.Run();
                }
                catch (Exception)
                { }
            };

            bwCommunicate.RunWorkerCompleted += (se, ea) =>
            {
                // Also true when Target is null. AppData.VM must be set by the time a run
                // completes.
                if (Target?.LasteErr.IsOk != true)
                {
                    AppData.VM.TargetVM.IncompatibilityVisible = false;
                    AppData.VM.TargetVM.AutomationVisible = true;
                }
                DeviceCommunicationState = DeviceCommunicationState.idle;
                timerSyncCommunicate.Start();
            };

            timerSyncCommunicate.Start();
        }

        #region Methods to notify Property Updates for all Properties of this class

        /// <summary>
        /// An empty property name tells INotifyPropertyChanged listeners that every property may
        /// have changed.
        /// </summary>
        public void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }
        #endregion //Methods to notify Property Updates

        #region SimulatedDownload
        /// <summary>
        /// Blocks new downloads, clears the result text, waits for the five-second busy loop on a
        /// thread-pool thread, then posts the completion text and re-enables downloads.
        /// </summary>
        private async Task SimulateDownloadAsync()
        {
            CanInitiateNewDownload(false);

            SimulatedDownloadResult = string.Empty;
            await Task.Run(() => SimulateDownload());
            SimulatedDownloadResult = $"Simulated download complete";

            // signal that new downloads can now occur
            CanInitiateNewDownload(true);
        }

        private void CanInitiateNewDownload(bool value)
        {
            canDownload = value;
        }

        private void SimulateDownload()
        {
            DateTime dt = DateTime.Now.AddSeconds(5);
            while (DateTime.Now < dt) ;
        }
        #endregion //SimulatedDownload
        #region Adapters

        public event PropertyChangedEventHandler SelectedAdapterIndexPropertyChanged;

        /// <summary>
        /// Re-enumerates adapters, stores the serials in sorted order, and reselects the adapter
        /// that was selected before, by serial. Example: old list [B, A] with index 1 ("A")
        /// selected; new enumeration [B, C, A] is sorted to [A, B, C], so index 0 is reselected.
        /// Because "A" equals the open serial, nothing is reopened. If "A" is gone, FindIndex gives
        /// -1 and the setter asks for an adapter to be selected.
        /// </summary>
        public void UsbAdaptersRefresh()
        {
            var oldSelectedSerNum = string.Empty;

            var adaptSelected = SelectedAdapterIndex;
            var SelectedIndex = -1;
            var oldSerCon = Hal?.AdapterSerials?.ToList();

            AppData.VM?.Hal?.SetAdapters();
            var serConnected = Hal?.AdapterSerials?.ToList();
            var actSer = Hal.ActualAdapterSerial;

            serConnected = serConnected.OrderBy(adapt => adapt).ToList();

            if (adaptSelected > -1 && Hal?.AdapterSerials?.Count > 0)
            {
                // The old serial is looked up by the old index in the list captured before
                // re-enumeration. With no selection, ActualAdapterSerial is cleared instead.
                oldSelectedSerNum = oldSerCon[adaptSelected];
            }
            else { Hal.ActualAdapterSerial = null; }

            // Refills the existing collection in place, using the default string ordering.
            Hal.AdapterSerials.Clear();
            foreach (var ser in serConnected)
            {
                Hal.AdapterSerials.Add(ser);
            }

            if (!string.IsNullOrEmpty(oldSelectedSerNum))
            {
                SelectedIndex = serConnected.FindIndex(x => oldSelectedSerNum == x);
            }

            // Runs the full setter, so a changed serial at the new index reopens the adapter.
            SelectedAdapterIndex = SelectedIndex;
        }

        #endregion Adapters
        #endregion
    }
}
