/*
 * The QuantaDat constructor runs first, then ReadData is replaced with different arguments and the
 * name QuantaDat-RL, and InitReadData runs again.
 */
using System;
using static PelneLor.Core.Data.AppData;

namespace PelneLor.Core.Model
{
    [Serializable()]
    public class QuantaDatRL : QuantaDat
    {
        public QuantaDatRL() : base()
        {
            ReadData = new Core.Data.DeviceData(4, 4, 4, 4, 2, 2)
            {
                FirmwareVersion = string.Empty,
                DeviceName = @"QuantaDat-RL",
                SerialNumber = string.Empty
            };

            InitReadData();
        }
    }
}
