/*
 * Backs the home page, which shows current measurement values. ActualMeasVals holds one
 * ActualMeasValChannelViewModel per measurand and forwards each IList member to an inner List. The
 * HomeViewModel constructor only sets the icon and description. ActualMeasVals has to be assigned
 * through its property, where SetProperty notifies bindings. The channel count comes from
 * Device.ReadData rather than from the editable LocalData.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PelneLor.Core.ViewModel
{
    public class HomeViewModel : BaseViewModel, INotifyPropertyChanged
    {
        ActualMeasVals _actualMeasVals;
        List<object> _infoViews;

        public HomeViewModel()
        {
            Icon = "/belbeDor-ACT-T;component/Images/icon_home_64.png";
            Description = "Shows the actual measurement values";
        }

        public ActualMeasVals ActualMeasVals
        {
            get { return _actualMeasVals; }
            // SetProperty stores the new list and raises the change notification, so the view
            // picks up the replacement.
            set { SetProperty(ref _actualMeasVals, value); }
        }

    }

    public class ActualMeasVals : IList<ActualMeasValChannelViewModel>
    {
        private List<ActualMeasValChannelViewModel> _actualMeasVals;

        public ActualMeasVals(Model.DeviceBase Device)
        {
            // The device and its ReadData must be non-null here, because unlike SensorInfos there
            // is no null check.
            _actualMeasVals = new List<ActualMeasValChannelViewModel>();
            // There is one entry per measurand in the read configuration, and each entry gets its
            // zero-based index i.
            for (int i = 0; i < Device.ReadData.Conf.Measurement.Measurands.Length; i++)
            {
                this._actualMeasVals.Add(new ActualMeasValChannelViewModel(Device, i));
            }

        }

        #region IList members
        /// <summary>
        /// The indexer, like every member below, forwards to the inner List through its IList
        /// interface.
        /// </summary>
        public ActualMeasValChannelViewModel this[int index] { get => ((IList<ActualMeasValChannelViewModel>)_actualMeasVals)[index]; set => ((IList<ActualMeasValChannelViewModel>)_actualMeasVals)[index] = value; }

        public int Count => ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).Count;

        /// <summary>
        /// List reports false here, so the wrapper accepts Add, Insert and Remove.
        /// </summary>
        public bool IsReadOnly => ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).IsReadOnly;

        public void Add(ActualMeasValChannelViewModel item)
        {
            ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).Add(item);
        }

        public void Clear()
        {
            ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).Clear();
        }

        public bool Contains(ActualMeasValChannelViewModel item)
        {
            return ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).Contains(item);
        }

        public void CopyTo(ActualMeasValChannelViewModel[] array, int arrayIndex)
        {
            ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).CopyTo(array, arrayIndex);
        }

        public IEnumerator<ActualMeasValChannelViewModel> GetEnumerator()
        {
            return ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).GetEnumerator();
        }

        public int IndexOf(ActualMeasValChannelViewModel item)
        {
            return ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).IndexOf(item);
        }

        public void Insert(int index, ActualMeasValChannelViewModel item)
        {
            ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).Insert(index, item);
        }

        public bool Remove(ActualMeasValChannelViewModel item)
        {
            return ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).Remove(item);
        }

        public void RemoveAt(int index)
        {
            ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).RemoveAt(index);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IList<ActualMeasValChannelViewModel>)_actualMeasVals).GetEnumerator();
        }
        #endregion
    }
}
