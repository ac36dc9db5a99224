/*
 * Binds one measurement point to one sensor from the device's available list. The setter rebuilds
 * the slave-state array so that a known sensor is moved rather than held by two points, and then
 * commits the array to local data. It then asks every measurement point, measurement channel and
 * sensor-info model reached through AppData.VM to refresh.
 */
using PelneLor.Core.Data;
using PelneLor.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using static GenericTransmitterProfile.GenericTransmitterTypes;

namespace PelneLor.Core.ViewModel
{
    public class SensorAssignmentItemViewModel : BaseViewModel
    {
        public DeviceBase Device;
        public int MeaspointNumber { get; }
        public List<T_SlaveStat> AvailableSensors => Device.AvailableSensors;
        public T_SlaveStat SelectedSensor
        {
            get
            {
                // Shows the point's own slave state only if it is a known sensor and marked
                // assigned; otherwise the first available sensor is shown.
                if (Device.IsKnownSensor(Device.LocalData.SlaveStatesAll.SlaveStatAll[MeaspointNumber]) && Device.LocalData.SlaveStatesAll.SlaveStatAll[MeaspointNumber].SlaveStatCtrl.Assigned)
                    return Device.LocalData.SlaveStatesAll.SlaveStatAll[MeaspointNumber];
                else
                    return Device.AvailableSensors[0];
            }
            set
            {
                // The array itself is replaced by assigning this copy back at the end, after all
                // slots are settled.
                T_SlaveStat[] slaveStats = new T_SlaveStat[Device.LocalData.SlaveStatesAll.SlaveStatAll.Length];
                Array.Copy(Device.LocalData.SlaveStatesAll.SlaveStatAll, slaveStats, slaveStats.Length);
                if (Device.IsKnownSensor(value))
                {
                    // unassign value from earlier assignments
                    for (int i = 0; i < slaveStats.Length; i++)
                    {
                        // Comparing as object uses reference identity, so only the same instance
                        // counts as an earlier assignment. Example: if a sensor at point A is
                        // chosen for point B, A gets the first available sensor and the sensor's
                        // Assigned flag is cleared. B then gets the sensor with Assigned set.
                        if ((object)slaveStats[i] == (object)value)
                        {
                            slaveStats[i].SlaveStatCtrl.Assigned = false;
                            slaveStats[i] = Device.AvailableSensors[0];
                        }
                    }
                }
                // assign value to selected slave
                slaveStats[MeaspointNumber] = value;
                slaveStats[MeaspointNumber].SlaveStatCtrl.Assigned = true;
                // commit
                Device.LocalData.SlaveStatesAll.SlaveStatAll = slaveStats;

                // update corresponding viewmodels
                foreach (var item in AppData.VM.DeviceSettingsVM.MeasurementVM.MeasurementPoints)
                {
                    // Every point is notified, since another point may just have lost this sensor.
                    item.RaisePropertyChanged(nameof(SelectedSensor));
                }

                foreach (var item in AppData.VM.DeviceSettingsVM.MeasurementVM.MeasurementChannels)
                {
                    item.RaisePropertyChanged(nameof(MeasurementChannelViewModel.QuantityOptions));
                    item.RaisePropertyChanged(nameof(MeasurementChannelViewModel.SelectedQuantity));
                }
                foreach (var item in AppData.VM.TargetVM.DeviceInfoVM.SensorInfos)
                {
                    item.RaisePropertyChanged(string.Empty);
                }
            }
        }

        public SensorAssignmentItemViewModel(DeviceBase Device, int measpointNumber)
        {
            this.Device = Device;
            MeaspointNumber = measpointNumber;
            // 65 is 'A', so index 0 shows point A and index 2 shows point C.
            Title = $"Meas. Point {(char)(MeaspointNumber + 65)}: ";
        }
        public SensorAssignmentItemViewModel() : this(new NLinkAnalog(), 0) // for better viewing in designer
        {
        }
    }
}
