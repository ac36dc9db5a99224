/*
 * SelreroDevice owns a MelvaVan profile over a stream and starts in the Offline state. Its State
 * setter raises PropertyChanged and then StateChanged with the old and new state. Once a scan has
 * filled DevId, DevGuid and the capability values, the Compatibility getter matches them against
 * the supported-device list and caches the matching entry. SetCompatible and SetIncompatible raise
 * their events, set IsCompatible and notify both Compatibility and IsCompatible. Disposing the
 * device disposes its profile.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

using BinStructHelperStandard;
using UtilsStandard;

namespace SolleFen
{
		/// <summary>
		/// Device that queries a connected instrument through a MelvaVan profile and decides
		/// whether it matches a supported model.
		/// </summary>
		public abstract class SelreroDevice : IDisposableBase, INotifyPropertyChanged
		{
			private MelvaVan profile;
			private readonly List<SupportedDevice> supportedDeviceList;
			private DeviceState _state;
			private ErrorsSelrero _lasteErr;
			private readonly string _name;
			private Stream ioStream;
			private SupportedDevice supportedDevice;
			public EventHandler SetInitializeEv;
 			/// <summary>
 			/// Stays null until SetCompatible or SetIncompatible is called.
 			/// </summary>
 			private bool? _IsCompatible;
			public EventHandler SetCompatibleEv;
			public EventHandler<SetIncompatibleEventArgs> SetIncompatibleEv;
			
			/*
			* Constructor
			*/
 			public SelreroDevice(string name, Stream iostream, List<SupportedDevice> supportedDevices, MelvaVan.TSelreroMode selreroMode) : this(name, new MelvaVan(iostream, 1024, Encoding.GetEncoding(1252), false, selreroMode))
			{
				this.ioStream = iostream;
				// supportedDeviceList is assigned only here; with the other constructor it stays
				// null, and Compatibility then returns UnknownDevice.
				this.supportedDeviceList = supportedDevices;
			}

			public override void DisposeManaged()
			{
				Profile.Dispose();
			}

			public override void DisposeUnManaged()
			{
			}

			/// <summary>
			/// Scratch value that is overwritten on every read of Compatibility.
			/// </summary>
			Compatibility compatibility = Compatibility.UnknownDevice;

			public SelreroDevice(string name, MelvaVan profile)
			{
				this._name = name;
				this.profile = profile;
				this.ioStream = profile.Iostream;
				this._lasteErr = new ErrorsSelrero();
				this._state = new Offline(this);
			}

			public DeviceState State 
			{
				get { return _state; }
				set
				{
					// The old state is captured before SetProperty overwrites _state. StateChanged
					// fires even when the new value equals the old one, while PropertyChanged
					// fires only on a real change.
					var oldState = _state;
					SetProperty(ref _state, value);
					StateChanged?.Invoke(this, new DeviceStateChangedEventArgs(newState: value, oldState: oldState));
				}
			}

			public event EventHandler<DeviceStateChangedEventArgs> StateChanged;

			/// <summary>
			/// Compares exact runtime types, so a subclass of type does not match; a null device or
			/// state gives false for any non-null type.
			/// </summary>
			public static bool IsState(SelreroDevice nd, Type type) => nd?.State?.GetType() == type;

			public string DevId
			{
				get;
				set;
			}
			public string SwVers
			{
				get;
				set;
			}

			public Guid DevGuid
			{
				get;
				set;
			}

			public string UserFriendlyName
			{
				get;
				set;
			}

			public int ProfileCapability
			{
				get;
				set;
			}
			public int RequiredCapability
			{
				get;
				set;
			}

			public bool FlagNoInit
			{
				get;
				set;
			}

			public ErrorsSelrero LasteErr
			{
				get { return _lasteErr; }
				set { _lasteErr = value; }
			}

			public MelvaVan Profile
			{
				get { return profile; }
				// Assigning a profile disposes the previous one first, so the device takes
				// ownership of the new one and the old instance must not be reused.
				set
				{
					profile?.Dispose();
					profile = value;
				}
			}

			public void SetScanForDevice()
			{
				// The new state gets the current state's Server, and assigning State raises the
				// change notifications.
				State = new ScanForDevice(State.Server);
			}

		public virtual void SetInitialize()
            {
                SetInitializeEv?.Invoke(this, EventArgs.Empty);
            }

			public bool? IsCompatible => _IsCompatible;

		public virtual void SetCompatible()
            {
                // The event fires before _IsCompatible is updated, so handlers still see the
                // previous IsCompatible value.
                SetCompatibleEv?.Invoke(this, EventArgs.Empty);

				INotifyPropertyChangedBase.SetProperty(ref _IsCompatible, true, () =>
				{
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Compatibility)));
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCompatible)));
				});
			}

		public virtual void SetIncompatible(Compatibility compatibility)
            {
                // The outcome passed in travels to handlers through SetIncompatibleEventArgs; as
                // in SetCompatible, handlers run before the flag changes.
                SetIncompatibleEv?.Invoke(this, new SetIncompatibleEventArgs(compatibility));

				INotifyPropertyChangedBase.SetProperty(ref _IsCompatible, false, () =>
				{
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Compatibility)));
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCompatible)));
				});
			}

			public ErrorsSelrero Get(int oooo, int ii, IBinStructConverter data)
			{
				// Wraps the two indices in a MelvaVanmand and lets the profile fill data,
				// returning the profile's error result.
				return profile.GetBinStruct(new MelvaVanmand(oooo, ii), data);
			}

		/// <summary>
		/// Null until a read of Compatibility returns Compatible; a later non-compatible result
		/// leaves the earlier entry in place.
		/// </summary>
		public SupportedDevice SupportedDevice => supportedDevice;

		public Compatibility Compatibility
		{
			get
			{
				// The first list entry whose identifier matches decides the result, and the checks
				// are ordered: required capability first, then profile capability.
				compatibility = Compatibility.UnknownDevice;
				if (supportedDeviceList?.Count > 0)
				{
					foreach (SupportedDevice supportedDevice in supportedDeviceList)
					{
						// && binds tighter than ||, so either a non-empty equal DeviceId or a
						// non-empty equal GUID is enough to match.
						if (!string.IsNullOrEmpty(supportedDevice.DeviceId) && supportedDevice.DeviceId.Equals(DevId) ||
							supportedDevice.GuidId.Equals(DevGuid) && supportedDevice.GuidId != Guid.Empty)
						{
							// For example, RequiredCapability 3 against ReqCap 2 gives
							// MasterCapabilityToLow. RequiredCapability 2 with ProfileCapability 4
							// against Capability 5 gives CapabilityToLow, and ProfileCapability 5
							// gives Compatible.
							if (RequiredCapability > supportedDevice.ReqCap)
							{
								compatibility = Compatibility.MasterCapabilityToLow;
								break;
							}

							if (ProfileCapability < supportedDevice.Capability)
							{
								compatibility = Compatibility.CapabilityToLow;
								break;
							}

							// This getter has a side effect: a Compatible result records the
							// matched entry.
							this.supportedDevice = supportedDevice;
							compatibility = Compatibility.Compatible;
							break;
						}
					}
				}

				return compatibility;
			}
		}

		public class DeviceStateChangedEventArgs : EventArgs
				{
				    public DeviceStateChangedEventArgs(DeviceState newState, DeviceState oldState)
				    {
				        NewState = newState;
				        OldState = oldState;
				    }

				    public DeviceState NewState { get; private set; }
				    public DeviceState OldState { get; private set; }
				}
				public class SetIncompatibleEventArgs : EventArgs
				{
				    public SetIncompatibleEventArgs(Compatibility Compatibility)
				    {
				        compatibility = Compatibility;
				    }
				
				    public Compatibility compatibility { get; private set; }
				}
			public event PropertyChangedEventHandler PropertyChanged;

			public void RaisePropertyChanged([CallerMemberName] string propertyName = "") =>
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

			/// <summary>
			/// Assigns the value and notifies only when default equality sees a change; the name
			/// defaults to the calling member.
			/// </summary>
			protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = "")
			{
				if (!EqualityComparer<T>.Default.Equals(field, value))
				{
					field = value;
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
				}
			}
		}
}
