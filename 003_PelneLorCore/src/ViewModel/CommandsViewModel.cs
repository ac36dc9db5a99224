using System;
using PelneLor.Core.Data;
using PelneLor.Core.Model;
using System.Windows.Input;
using System.Collections.Generic;
using CommonResources.Resx;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UtilsStandard;
using System.Xml.Serialization;
using System.Runtime.ExceptionServices;
using System.ComponentModel.Design;
using SolleFen;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using GenericTransmitterProfile;

namespace PelneLor.Core.ViewModel
{
    public abstract class CommandBase : ICommand, INotifyPropertyChanged
    {
        //Properties
        private string _icon;

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        public string Icon
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value); }
        }

        //my INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler CanExecuteChanged;

        internal void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

		//helper methods
		public bool CanExecuteOnlineCommand(ViewModel vm)
		{
			return (SelreroDevice.IsState(vm.Target, typeof(NovaxTarget.Online)));
		}

		/// <summary>
		/// The event is posted to the view context so handlers run on the UI thread; with no
		/// context nothing is raised.
		/// </summary>
		public void RaiseCanExecuteChanged(ViewModel vm, object se, EventArgs ea)
		{
			if (CanExecuteChanged != null)
			{
				vm.Hal.ViewContext?.Post((param) =>
				{
					CanExecuteChanged(se, ea);
				}, null);
			}
		}
    }

    //Command-class
    //Container containing all device Commands
    public class Commands
    {
        //Properties
        public SearchSensorsCommand SearchSensors { get; set; }
        public SetManValCommand SetManVal { get; set; }
        public ChangePasswordCommand ChangePassword { get; set; }
        public LockUnlockCommand LockUnlock { get; set; }
        public WriteDeviceDataCommand WriteDeviceData { get; set; }
        public ReadDeviceDataCommand ReadDeviceData { get; set; }
        public TestErrorCommand TestError { get; set; }
        public ShowErrorInfosCommand ShowErrorInfos { get; set; }
        public ShowOverrideInfosCommand ShowOverrideInfos { get; set; }
        public ShowValSensorInfosCommand ShowValSensorInfos { get; set; }
        public LoadTemplateCommand LoadTemplate { get; set; }
        public SaveTemplateCommand SaveTemplate { get; set; }
        public UpdateCommand Update { get; set; }

        public Commands(ViewModel vm)
        {
            SearchSensors = new SearchSensorsCommand(vm);
            SetManVal = new SetManValCommand(vm);
            ChangePassword = new ChangePasswordCommand(vm);
            LockUnlock = new LockUnlockCommand(vm);
            WriteDeviceData = new WriteDeviceDataCommand(vm);
            ReadDeviceData = new ReadDeviceDataCommand(vm);
            TestError = new TestErrorCommand(vm);
            ShowErrorInfos = new ShowErrorInfosCommand();
            ShowOverrideInfos = new ShowOverrideInfosCommand();
            ShowValSensorInfos = new ShowValSensorInfosCommand();
            LoadTemplate = new LoadTemplateCommand(vm);
            SaveTemplate = new SaveTemplateCommand(vm);
            Update = new UpdateCommand(vm);
        }
    }

    //Constructor of SearchSensorsCommand
    public class SearchSensorsCommand : CommandBase, ICommand
    {
        //private variables
        private ViewModel vm;
        private bool _searchingSensors;

        //public properties
        public bool SearchingSensors
        {
            get { return _searchingSensors; }
            set { SetProperty(ref _searchingSensors, value); }
        }

        //Constructor
        public SearchSensorsCommand(ViewModel vm)
        {
            this.vm = vm;
        }

        //Methods
        public void RegisterChangedEvents()
        {
            // Each call adds one more handler, so calling it twice doubles the CanExecuteChanged
            // events.
            vm.Target.PropertyChanged += ((se, ea) =>
            {
                RaiseCanExecuteChanged(vm, se, ea);
            });
        }
        
        //Method that determin if command can be executed or not
        public override bool CanExecute(object parameter)
        {
			// Only allowed while the target is Online, so it cannot run while another command
			// keeps the target Busy.
			return (CanExecuteOnlineCommand(vm));
		}
        
        //Method that executes the specified command
        public override async void Execute(object parameter)
        {
			//Ask the user if this is really what he wants to do
			Buttons button;

			HardwareAbstract.PopupService.ShowInfo(InfoKind.Question, MessageBoxButton.OKCancel, Buttons.BtnCancel, 
                TextRes.CN_SearchSensors, TextRes.TbSearchExecute, out button);

			// Cancel or closing the question dialog leaves the device untouched.
			if (button == Buttons.BtnOk)
			{
				//Search sensors
				HardwareAbstract.PopupService.ShowIndicatorAsync();
				try
				{
					SearchingSensors = true;
					//Set the TagetState to Busy
					((NovaxTarget)vm.Target).SetBusy();

					//The _searchingSensors command has to be executed within a task to enable MainThreading
					var ret = await Task.Run(() => 
					{
						bool lastIsBusy = vm.IsBusy;
						vm.IsBusy = true;

						try
						{
							GenericTransmitterProfile.GenericTransmitterProfile device = (GenericTransmitterProfile.GenericTransmitterProfile)vm.Target.Profile;
							vm.DeviceCommunicationState = DeviceCommunicationState.searchingSensors;
							var errors = device.Set_0x0500_0x03(true);

							var retList = new List<Object>();
							retList.Add(errors);
						
							return retList;
						}
						finally
						{
							// Restored even when the device call throws.
							vm.IsBusy = lastIsBusy;
						}
					});

					//Clear the busy TargetState
					SearchingSensors = false;
					((NovaxTarget)vm.Target).ClrBusy();

					//Dismiss the indicator popup
					HardwareAbstract.PopupService.DismissIndicatorAsync();
					vm.DeviceCommunicationState = DeviceCommunicationState.idle;

					//Check for an command error
					foreach (var value in ret)
					{
						// An ErrorsProf result is also cast to ErrorsSelrero here, so it must derive
						// from ErrorsSelrero.
						if (value.GetType() == typeof(ErrorsProf) || value.GetType() == typeof(ErrorsSelrero))
						{
							if (!((ErrorsSelrero)value).IsOk)
							{
								//show command arror information
								HardwareAbstract.PopupService.ShowNovaxError((ErrorsSelrero)value);
							}
							else
							{
								//Update the given senso constellation
								vm.Commands.ReadDeviceData.Execute(this);
							}
						}
					}	
				}
				catch (Exception ex)
				{
					//Make shure the search is aborted in case of an problem
					//Clear the busy TargetState
					SearchingSensors = false;
					((NovaxTarget)vm.Target).ClrBusy();
					//Dismiss the indicator popup
					HardwareAbstract.PopupService.DismissIndicatorAsync();
					vm.DeviceCommunicationState = DeviceCommunicationState.idle;
					HardwareAbstract.PopupService.ShowSimplePopup(ex.ToString());
				}
			}
        }
        
    }

    //Constructor of SetManValCommand
    public class SetManValCommand : CommandBase, ICommand
    {
        //private variables
        private ViewModel vm;
        private string psw;
        private bool retry;

        //Constructor
        public SetManValCommand(ViewModel vm)
        {
            this.vm = vm;
        }

        //Methods
        public void RegisterChangedEvents()
        {
            vm.Target.PropertyChanged += ((se, ea) =>
            {
                RaiseCanExecuteChanged(vm, se, ea);
            });
        }

        //Method that determin if command can be executed or not
        public override bool CanExecute(object parameter)
        {
			return (CanExecuteOnlineCommand(vm));
		}

		//Method that executes the specified command
		public override async void Execute(object parameter)
		{
			Buttons button = Buttons.BtnOk;

			//Show safety warning
			if ((parameter == null) || (parameter.GetType() != typeof(string)))
			{
                if ((vm.Device.LocalData.ManValMode == T_ManValMode.MV_YES)
                    || (vm.Device.LocalData.ManValMode == T_ManValMode.MV_YESTimeOut))
                {
                    HardwareAbstract.PopupService.ShowInfo(InfoKind.Warning, MessageBoxButton.OKCancel, Buttons.BtnCancel, 
                        "Safety Warning!", "Take care your installation does not heading a hazardous condition!", out button);
                }

				// The second prompt appears only for standard mode, after the first was confirmed.
				if ((button == Buttons.BtnOk) && (vm.Device.LocalData.ManValMode == T_ManValMode.MV_YES))
                {
                    HardwareAbstract.PopupService.ShowInfo(InfoKind.Warning, MessageBoxButton.OKCancel, Buttons.BtnCancel, 
                        "Activate Manual Values?", "This will affect all outputs until the next restart of the device!", out button);        
                }
			}
            
			if (button == Buttons.BtnOk)
			{
				//Overwrite the settings on the device
				HardwareAbstract.PopupService.ShowIndicatorAsync();
				try
				{
					((NovaxTarget)vm.Target).SetBusy();

					//The _setManVal command has to be executed within a task to enable MainThreading
					var ret = await Task.Run(() =>
					{
						bool lastIsBusy = vm.IsBusy;
						vm.IsBusy = true;

						try
						{
							ErrorsSelrero error = new ErrorsSelrero();
							GenericTransmitterProfile.GenericTransmitterProfile device = (GenericTransmitterProfile.GenericTransmitterProfile)vm.Target.Profile;

							// The password is sent first; without one the error stays at its default,
							// assumed to be OK, and the sequence goes on.
							if ((parameter != null) && (parameter.GetType() == typeof(string)))
							{
								//check password
								error = device.Set_0x0500_0x07((string)parameter);
							}

							if (error.IsOk)
							{
								retry = false;

								string lastReceivedDeviceId;
								// The device is addressed by the serial number from the last read
								// before the mode is written.
								error = device.Set_0x0500_0x00(vm.Device.ReadData.SerialNumber, out lastReceivedDeviceId);
							}

							// Each step runs only if the one before it succeeded, so the first failure
							// is the one reported.
							if (error.IsOk)
							{
								error = device.Set_0x0500_0x08(vm.Device.LocalData.ManValMode);
							}

							var retList = new List<Object>();
							retList.Add(error);

							return retList;
						}
						finally
						{
							// Restored even when the device call throws.
							vm.IsBusy = lastIsBusy;
						}
					});

					((NovaxTarget)vm.Target).ClrBusy();
					HardwareAbstract.PopupService.DismissIndicatorAsync();
					vm.DeviceCommunicationState = DeviceCommunicationState.idle;

					//Check for an command error
					foreach (var value in ret)
					{
						if (value.GetType() == typeof(ErrorsSelrero) && !((ErrorsSelrero)value).IsOk)
						{
							//Show problem expected if command is aborted cause of wrong password
							if (((ErrorsSelrero)value).ErrorCodeAsInt == 22)
							{
								//ask for unlocking password
								psw = HardwareAbstract.PopupService.ShowUnlockDialog("", TextRes.TbPasswordProt, T_PswChng.MaxLength, retry? TextRes.TbWrongPassword : null).Result;
								// A null result means the user cancelled, which ends the retries.
								retry = (psw != null);

								//in case of abort restore old value
								if (!retry)
								{
									//revert manmode to initial state
									vm.Device.LocalData.ManValMode = vm.Device.ReadData.ManValMode;
								}
							}

							//show command error information
							else
							{
								retry = false;
								HardwareAbstract.PopupService.ShowNovaxError((ErrorsSelrero)value);
							}
						}
					}

					//retry command if if either no password has been set or a unlock was succsessfull
					if (retry)
					{
						// Recursive retry with the entered password; it repeats until the device
						// accepts it, refuses it for another reason or the user cancels.
						Execute(psw);
					}
				}
				catch (Exception ex)
				{
					//Make shure the command is aborted in case of an problem
					((NovaxTarget)vm.Target).ClrBusy();
					HardwareAbstract.PopupService.DismissIndicatorAsync();
					HardwareAbstract.PopupService.ShowSimplePopup(ex.ToString());
				}
			}
		}
	}
}
