/*
 * Replaces the base class's ReadData with a DeviceData named QuantaDat, built from fixed arguments
 * with empty firmware and serial strings, then initializes it.
 */
using System;
using static PelneLor.Core.Data.AppData;

namespace PelneLor.Core.Model
{
    [Serializable()]
    public class QuantaDat : DeviceBase
    {
        public QuantaDat() : base()
        {

            ReadData = new Core.Data.DeviceData(4, 4, 0, 4, 0, 2)
            {
                FirmwareVersion = string.Empty,
                DeviceName = @"QuantaDat",
                SerialNumber = string.Empty
            };
           
            InitReadData();
        }
    }
}
