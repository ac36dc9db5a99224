/*
 * Backs the device info page with a SensorInfos list. SensorInfos builds one SensorInfoViewModel
 * per entry of Device.ReadData.SlaveStatesAll.SlaveStatAll, and each IList member forwards to an
 * inner List. The view model's constructor does not create SensorInfos; the list has to be
 * assigned through the SensorInfos property, whose SetProperty call notifies bindings.
 */
using SolleFen;
using System.Collections.Generic;
using System.ComponentModel;

namespace PelneLor.Core.ViewModel
{
    public class DeviceInfoViewModel : BaseViewModel, INotifyPropertyChanged
    {
        SensorInfos _sensorInfos;

        public Model.DeviceBase Device { get; }

        public SensorInfos SensorInfos
        {
            get { return _sensorInfos; }
            // SetProperty stores the value and raises the change notification for the bound list.
            set { SetProperty(ref _sensorInfos, value); }
        }

        public DeviceInfoViewModel(Model.DeviceBase Device)
        {
            Icon = "/belbeDor-ACT-T;component/Images/icon_info_64.png";
            Description = "Shows informations about the used instrument and sensors";
            this.Device = Device;
        }
    }

    public class SensorInfos : IList<SensorInfoViewModel>
    {
        private List<SensorInfoViewModel> _sensorInfos;

        public SensorInfos(Model.DeviceBase Device)
        {
            // The forwarding members below need the inner list, which exists only when a non-null
            // device was passed.
            if (Device != null)
            {
                _sensorInfos = new List<SensorInfoViewModel>();
                // The number of entries follows the device's read slave states, and each entry
                // gets its index i.
                for (int i = 0; i < Device.ReadData.SlaveStatesAll.SlaveStatAll.Length; i++)
                {
                    this._sensorInfos.Add(new SensorInfoViewModel(Device, i));
                }
            }
        }

        #region IList members

        public SensorInfoViewModel this[int index]
        {
            // The casts only select the IList interface members of List; their behaviour is that
            // of the inner list.
            get => ((IList<SensorInfoViewModel>)_sensorInfos)[index];
            set => ((IList<SensorInfoViewModel>)_sensorInfos)[index] = value;
        }

        public int Count => ((IList<SensorInfoViewModel>)_sensorInfos).Count;

        /// <summary>
        /// List reports false here, so callers may add to and remove from the wrapper.
        /// </summary>
        public bool IsReadOnly => ((IList<SensorInfoViewModel>)_sensorInfos).IsReadOnly;

        public void Add(SensorInfoViewModel item)
        {
            ((IList<SensorInfoViewModel>)_sensorInfos).Add(item);
        }

        public void Clear()
        {
            ((IList<SensorInfoViewModel>)_sensorInfos).Clear();
        }

        public bool Contains(SensorInfoViewModel item)
        {
            return ((IList<SensorInfoViewModel>)_sensorInfos).Contains(item);
        }

        public void CopyTo(SensorInfoViewModel[] array, int arrayIndex)
        {
            ((IList<SensorInfoViewModel>)_sensorInfos).CopyTo(array, arrayIndex);
        }

        public IEnumerator<SensorInfoViewModel> GetEnumerator()
        {
            return ((IList<SensorInfoViewModel>)_sensorInfos).GetEnumerator();
        }

        public int IndexOf(SensorInfoViewModel item)
        {
            return ((IList<SensorInfoViewModel>)_sensorInfos).IndexOf(item);
        }

        public void Insert(int index, SensorInfoViewModel item)
        {
            ((IList<SensorInfoViewModel>)_sensorInfos).Insert(index, item);
        }

        public bool Remove(SensorInfoViewModel item)
        {
            return ((IList<SensorInfoViewModel>)_sensorInfos).Remove(item);
        }

        public void RemoveAt(int index)
        {
            ((IList<SensorInfoViewModel>)_sensorInfos).RemoveAt(index);
        }

        /// <summary>
        /// The non-generic enumerator returns the same enumerator as the generic one, so foreach
        /// over the untyped interface sees the same items.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IList<SensorInfoViewModel>)_sensorInfos).GetEnumerator();
        }
        #endregion
    }
}
