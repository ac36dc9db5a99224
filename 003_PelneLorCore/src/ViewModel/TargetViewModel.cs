/*
 * Holds state for the target page: the constructor builds a home model and a device-info model
 * into TargetViews and sets the starting visibility flags. Incompatibility texts are computed on
 * demand from the compatibility value of vm.Target. The info panel's visibility is derived from
 * the error, override and validation-sensor views of vm.Device. Setters for those three views
 * write to the device objects and then announce InfoViewVisible, because its value depends on
 * them.
 */
using CommonResources.Resx;
using SolleFen;
using PelneLor.Core.Data;
using PelneLor.Core.Model;
using System.Collections.Generic;
using System.ComponentModel;
using UtilsStandard;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace PelneLor.Core.ViewModel
{
    /// <summary>
    /// ViewModel for page containing all target related views (Home, if none applicable, incompatibility, DeviceInfo).
    /// Works on model data directly, since a real GenericTransmitter object is always available / connected if page is visible.
    /// Properties updated in main thread only
    /// </summary>
    public class TargetViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Filled in the constructor with HomeVM first and DeviceInfoVM second.
        /// </summary>
        public List<BaseViewModel> TargetViews { get; set; }
        public DeviceBase Device { get; }

        DeviceInfoViewModel _deviceInfoVM;
        public DeviceInfoViewModel DeviceInfoVM
        {
            get => _deviceInfoVM; set => SetProperty(ref _deviceInfoVM, value);
        }


        HomeViewModel _homeVM;
        public HomeViewModel HomeVM
        {
            get => _homeVM; set => SetProperty(ref _homeVM, value);
        }

        bool _targetVisible;
        public bool TargetVisible
        {
            get => _targetVisible; set => SetProperty(ref _targetVisible, value);
        }

        bool _automationVisible;

        public bool AutomationVisible
        {
            get => _automationVisible; set => SetProperty(ref _automationVisible, value);
        }



        bool _incompatibilityVisible;

        public bool IncompatibilityVisible
        {
            get => _incompatibilityVisible; set
            {
                // The three text properties are announced whenever the flag is set, so bindings
                // re-read them against the current target compatibility.
                RaisePropertyChanged(nameof(Incompatibility));
                RaisePropertyChanged(nameof(IncompatibilityDetails));
                RaisePropertyChanged(nameof(Compatibility));
                SetProperty(ref _incompatibilityVisible, value);
            }
        }

        /// <summary>
        /// Source of Target and Device for the compatibility texts and visibility properties; the
        /// Device property of this class is a separate reference given to the constructor.
        /// </summary>
        private ViewModel vm;

        public string Incompatibility
        {
            get
            {
                // A null Target yields null, which matches no case and gives the fallback text.
                switch (vm.Target?.Compatibility)
                {
                    case Compatibility.UnknownDevice:
                        // The application's name and version from SysHelper fill the placeholder
                        // of the unknown-device text.
                        return string.Format(TextRes.TbUnknownDevice, SysHelper.GetSwNameVersion());
                    case Compatibility.CapabilityToLow:
                        return TextRes.TbUpdateDevice;
                    case Compatibility.MasterCapabilityToLow:
                        return TextRes.TbUpdateSW;
                    default:
                        return "unknown Compatibility";
                }
            }
        }

        public string IncompatibilityDetails
        {
            get
            {
                string details = "";
                // Details stay empty when Target is null or the compatibility is not one of the
                // three handled values.
                switch (vm.Target?.Compatibility)
                {
                    case Compatibility.UnknownDevice:
                        details = TextRes.TbUnknownDeviceDetails;
                        // Device id and GUID are appended on their own lines.
                        details += $"\n{vm.Target.DevId}\n{vm.Target.DevGuid}";
                        break;
                    case Compatibility.CapabilityToLow:
                        // Argument 0 is the target's "name (version)" and argument 1 is the bare
                        // name.
                        details = string.Format(TextRes.TbUpdateDeviceDetails, vm.Target.UserFriendlyName + " (" + vm.Target.SwVers + ")", vm.Target.UserFriendlyName);
                        break;
                    case Compatibility.MasterCapabilityToLow:
                        details = string.Format(TextRes.TbUpdateSWDetails, vm.Target.UserFriendlyName + " (" + vm.Target.SwVers + ")", TextRes.AppName);
                        break;
                }
                return details;
            }
        }

        public Compatibility Compatibility => vm.Target.Compatibility;

        bool _communicationVisible;

        public bool CommunicationVisible
        {
            get => _communicationVisible; set => SetProperty(ref _communicationVisible, value);
        }

        string _communicationTitle;

        public string CommunicationTitle
        {
            get => _communicationTitle; set => SetProperty(ref _communicationTitle, value);
        }


        bool _showIcons;

        public bool ShowInitializationIcons
        {
            get => _showIcons; set => SetProperty(ref _showIcons, value);
        }



        bool _infoViewVisible;

        public bool InfoViewVisible
        {
            // True when any of the three device views is visible; a null Device counts as not
            // visible, so the result is false.
            get => (vm.Device?.Errors.IsVisible ?? false)
                || (vm.Device?.Overrides.IsVisible ?? false)
                || (vm.Device?.ValSensors.IsVisible ?? false);
            set => SetProperty(ref _infoViewVisible, value);
        }

        public bool ErrorsViewVisible
        {
            // Unlike InfoViewVisible, this reads vm.Device without a null check, so vm.Device must
            // be set whenever these three properties are read or written.
            get => vm.Device.Errors.IsVisible; set
            {
                vm.Device.Errors.IsVisible = value;
                RaisePropertyChanged(nameof(InfoViewVisible));
            }
        }

        public bool OverridesViewVisible
        {
            get => vm.Device.Overrides.IsVisible; set

            {
                vm.Device.Overrides.IsVisible = value;
                RaisePropertyChanged(nameof(InfoViewVisible));
            }
        }

        public bool ValSensorsViewVisible
        {
            get => vm.Device.ValSensors.IsVisible; set

            {
                vm.Device.ValSensors.IsVisible = value;
                RaisePropertyChanged(nameof(InfoViewVisible));
            }
        }


        public TargetViewModel(DeviceBase Device, ViewModel vm)
        {
            this.vm = vm;
            this.Device = Device;
            Title = "HomeViewModel";
            TargetViews = new List<BaseViewModel>();


            // Initial state: target hidden, automation shown, incompatibility hidden.
            TargetVisible = false;
            AutomationVisible = true;
            IncompatibilityVisible = false;
            HomeVM = new HomeViewModel();
            TargetViews.Add(HomeVM);

            // The device-info model gets the Device passed in, not vm.Device.
            DeviceInfoVM = new DeviceInfoViewModel(Device);
            TargetViews.Add(DeviceInfoVM);                   // Device_Info_VM
        }



    }
}
