/*
 * Models a device as two DeviceData snapshots: ReadData holds the device-side data and LocalData
 * is the working copy that the Has* properties and sensor list read. Three text-builder views sit
 * over them. GetNewDevice picks the concrete model from a device-type GUID and a sub-id. Concrete
 * constructors fill ReadData and then call InitReadData, which sizes the channel buffers and
 * builds the views. InitLocalData must run after that, because it derives LocalData from ReadData
 * and then rebuilds the recognised sensor list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using GenericTransmitterProfile;
using PelneLor.Core.Data;
using UtilsStandard;

namespace PelneLor.Core.Model
{
    public class DeviceTypeBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        internal void RaisePropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Assigns and raises PropertyChanged only when the default equality comparer sees a
        /// different value. The event name is taken from the calling property through
        /// CallerMemberName.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion INotifyPropertyChanged
    }

    [Serializable]
    public class DeviceBase : DeviceTypeBase
    {
        /// <summary>
        /// Maps the GUID and sub-id to a model: the nLink analog GUID gives NLinkAnalogRL for
        /// sub-id 1 or 3 and NLinkAnalog for any other sub-id. HD_200 gives QuantaDatRL for sub-id
        /// 1 and QuantaDat otherwise. Any other GUID returns oldDevice as passed, so null in gives
        /// null out. A newly chosen model starts from its constructor's data; nothing is taken from
        /// oldDevice here.
        /// </summary>
        public static DeviceBase GetNewDevice(DeviceBase oldDevice, Guid guid, byte devSubId)
        {
            DeviceBase newDevice = oldDevice;

            if (guid.Equals(GenericTransmitterProfile.DeviceTypeConstants.DEVICEGUID_P_NLINK_ANLG))
            {
                if (devSubId == 1 || devSubId == 3)
                {
                    newDevice = new NLinkAnalogRL();
                }
                else
                {
                    newDevice = new NLinkAnalog();
                }
            }

            if (guid.Equals(GenericTransmitterProfile.DeviceTypeConstants.DEVICEGUID_HD_200))
            {
                if (devSubId == 1)
                {
                    newDevice = new QuantaDatRL();
                }
                else
                {
                    newDevice = new QuantaDat();
                }
            }

            return newDevice;
        }

        #region Properties

        public DeviceData LocalData { get; set; }

        public DeviceData ReadData { get; set; }

        [XmlIgnore]
        public TextBuilders.MenuDrawTexterErrors Errors { get; set; }

        [XmlIgnore]
        public TextBuilders.MenuDrawTexterOverrides Overrides { get; set; }

        [XmlIgnore]
        public TextBuilders.MenuDrawTexterValSensors ValSensors { get; set; }

        [XmlIgnore]
        public List<object> InfoViews { get; set; }

        #region Analog Output
        /// <summary>
        /// True only when the analog store exists and has at least one entry; a null store counts
        /// as zero. LocalData itself must be set, or the getter throws. HasManualValues and
        /// HasControlChannels apply the same rule to their stores.
        /// </summary>
        [XmlIgnore]
        public bool HasAnalogOutputs
        {
            get => (LocalData.AnaValStorage?.AnaStorage.Length ?? 0) != 0;
        }
        #endregion //Analog Output

        #region Manual Feedback Values
        public bool HasManualValues
        {
            get => (LocalData.ManValStorage?.ManStorage.Length ?? 0) != 0;
        }
        #endregion //Manual Feedback Values

        public bool HasControlChannels
        {
            get => (LocalData.CtrlValStorage?.CtrlStorage.Length ?? 0) != 0;
        }

        public string Name { get; set; }

        [XmlIgnore]
        public List<GenericTransmitterTypes.T_SlaveStat> AvailableSensors { get; set; }

        #endregion //Properties

        #region Methods
        /// <summary>
        /// Rebuilds the list with a default T_SlaveStat in slot 0, followed by each entry of
        /// LocalData.SlaveStatesAll that IsKnownSensor accepts, in stored order. A list of exactly
        /// one entry therefore means no known sensor was found.
        /// </summary>
        public void UpdateAvailableSensors(GenericTransmitterTypes.T_SlaveStatAll slaveStatAll)
        {
            AvailableSensors = null;
            AvailableSensors = new List<GenericTransmitterTypes.T_SlaveStat>() { new GenericTransmitterTypes.T_SlaveStat() };

            foreach (var slaveStat in LocalData.SlaveStatesAll.SlaveStatAll)
            {
                if (IsKnownSensor(slaveStat))
                {
                    AvailableSensors.Add(slaveStat);
                }
            }
        }

        /// <summary>
        /// ReadData and its Conf must already exist. The measurement-channel and analog-output
        /// buffers are sized from the measurand and analog-channel counts in that configuration.
        /// Each view receives this model and is gathered into InfoViews.
        /// </summary>
        public void InitReadData()
        {
            ReadData.MChnlAll = new GenericTransmitterTypes.T_MChnlAll(this.ReadData.Conf.Measurement.Measurands.Length);
            ReadData.EEPStatus = new GenericTransmitterTypes.T_EEPStatus();
            ReadData.AOutVals = new GenericTransmitterTypes.T_AoutVals(this.ReadData.Conf.Analout.Ch.Length);

            #region View Init
            Errors = new TextBuilders.MenuDrawTexterErrors(this);
            Overrides = new TextBuilders.MenuDrawTexterOverrides(this);
            ValSensors = new TextBuilders.MenuDrawTexterValSensors(this);

            InfoViews = new List<object>() { Errors, Overrides, ValSensors };
            #endregion //View Init
        }

        /// <summary>
        /// With oldData, the existing working data is kept and only its sensor states are replaced
        /// by what CloneManager.CopyObject returns for ReadData's states. Without it, LocalData
        /// becomes what CopyObject returns for all of ReadData. In both cases the sensor list is
        /// rebuilt, and the absolute pressure limits are then set to 5 and 9999.99, overriding
        /// whatever came in.
        /// </summary>
        public void InitLocalData(DeviceData oldData = null)
        {
            if (oldData != null)
            {
                this.LocalData = oldData;
                this.LocalData.SlaveStatesAll = CloneManager.CopyObject<GenericTransmitterTypes.T_SlaveStatAll>(this.ReadData.SlaveStatesAll);
            }
            else
            {
                LocalData = CloneManager.CopyObject<DeviceData>(this.ReadData);
            }

            UpdateAvailableSensors(this.LocalData.SlaveStatesAll);

            LocalData.Conf.Measurement.AbsPressCMin = 5d;
            LocalData.Conf.Measurement.AbsPressCMax = 9999.99;
        }

        public bool IsKnownSensor(GenericTransmitterTypes.T_SlaveStat sensor)
        {
            if (sensor == null) { return false; }

            // Sensor types ordered at or above the first known type (HT) count as known.
            return sensor.SlaveStatCtrl.SensorType >= GenericTransmitterProfile.GenericTransmitterTypes.T_SType.st_HT__XX;
        }
        #endregion //Methods
    }

    [Serializable]
    public class NLinkAnalog : DeviceBase
    {
        public NLinkAnalog()
        {
            // Fills ReadData for the nLink-Analog layout with empty firmware and serial text, then
            // sizes buffers and views from it.
            ReadData = new DeviceData(2, 2, 0, 2, 0, 2) { FirmwareVersion = "", DeviceName = "nLink-Analog", SerialNumber = "" };
            InitReadData();
        }
    }
    [Serializable]
    public class NLinkAnalogRL : NLinkAnalog
    {
        /// <summary>
        /// The NLinkAnalog constructor runs first and builds its own ReadData and views. This one
        /// replaces ReadData with the RL layout and calls InitReadData again, so buffers and views
        /// match the new configuration.
        /// </summary>
        public NLinkAnalogRL()
        {
            ReadData = new DeviceData(2, 2, 2, 2, 2, 2) { FirmwareVersion = "", DeviceName = "nLink-Analog-RL", SerialNumber = "" };
            InitReadData();
        }
    }
}
