/*
 * Lists device types with display names in Description attributes; nLinkAnalog defaults to 0, and
 * no member is 1.
 */
using System.ComponentModel;

namespace PelneLor.Core.Model
{
    public enum DeviceType
    {
        [Description("nLink-Analog")]
        nLinkAnalog,

        [Description("QuantaDat")]
        QuantaDat = 2,

        [Description("QuantaDat-RL")]
        QuantaDatRL = 3,
    }
}
