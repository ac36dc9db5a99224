/*
 * Exposes the relay output settings: RelayOutputsViewModel creates one RelayOutChannelViewModel
 * per relay channel in the device's local configuration, and each channel reads and writes its own
 * entry of Relays.Ch by its index. Link and override choices come from the enum values, and some
 * link values are withheld on devices with two control channels. On-delay and off-delay are shown
 * as TimeSpan and stored as whole seconds.
 */
using PelneLor.Core.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using PelneLor.Core.Data;
using static PelneLor.Core.Data.Const;
using UtilsStandard;
using ExtensionMethods;

namespace PelneLor.Core.ViewModel
{
    public class RelayOutChannelViewModel : BaseViewModel
    {
        public int Channelnumber { get; }
        public DeviceBase Device { get; }
        public List<T_RelOver> RelayOverrideObtions { get; set; }
        public T_RelOver SelectedRelayOverride { get; set; }
        public List<T_ChannelLink> ChannelLinkOptions { get; set; }
        public T_ChannelLink SelectedChannelLink
        {
            // Reads and writes the configuration entry directly, so the selection follows the
            // device's local data rather than a copy held here.
            get => Device.LocalData.Conf.Relays.Ch[Channelnumber].ChLink;
            set
            {
                Device.LocalData.Conf.Relays.Ch[Channelnumber].ChLink = value;
                RaisePropertyChanged("SelectedChannelLink");
            }
        }
        public RelayOutChannelViewModel(DeviceBase Device, int channelNumber)
        {
            this.Device = Device;
            this.Channelnumber = channelNumber;
            Title = $"Relay Out {Channelnumber + 1}";
            RelayOverrideObtions = new List<T_RelOver>((T_RelOver[])(Enum.GetValues(typeof(T_RelOver))));
            ChannelLinkOptions = new List<T_ChannelLink>((T_ChannelLink[])(Enum.GetValues(typeof(T_ChannelLink))));
            // With exactly two control channels, link values 3, 4, 7 and 8 are removed from the
            // offered options; any other count keeps the whole enum list.
            if (Device.LocalData.Conf.Ctrl.Ch.Length == 2)
            {
                ChannelLinkOptions.Remove((T_ChannelLink)3);
                ChannelLinkOptions.Remove((T_ChannelLink)4);
                ChannelLinkOptions.Remove((T_ChannelLink)7);
                ChannelLinkOptions.Remove((T_ChannelLink)8);
            }

        }
        /// <summary>
        /// Uses a fresh NLinkAnalog device and channel 0, so the type can be created without
        /// arguments.
        /// </summary>
        public RelayOutChannelViewModel() : this(new NLinkAnalog(), 0)
        {
        }
        public TimeSpan DelayOn
        {
            // The stored ushort is read as seconds; the setter limits the value with Clamp to the
            // bounds 0 and 5999 before narrowing it to ushort.
            get => TimeSpan.FromSeconds(Device.LocalData.Conf.Relays.Ch[Channelnumber].DelayOn);
            set
            {
                Device.LocalData.Conf.Relays.Ch[Channelnumber].DelayOn = (ushort)value.Clamp(0, 5999);
                RaisePropertyChanged("DelayOn");
            }
        }
        public TimeSpan DelayOff
        {
            get => TimeSpan.FromSeconds(Device.LocalData.Conf.Relays.Ch[Channelnumber].DelayOff);
            set
            {
                Device.LocalData.Conf.Relays.Ch[Channelnumber].DelayOff = (ushort)value.Clamp(0, 5999);
                RaisePropertyChanged("DelayOff");
            }
        }
    }


    public class RelayOutputsViewModel : BaseViewModel
    {
        public DeviceBase Device { get; }
        public List<RelayOutChannelViewModel> RelayChannels { get; set; }
        public RelayOutputsViewModel(DeviceBase Device)
        {
            Title = "• Relay Outputs";
            Description = "Relay behaviour";
            this.Device = Device;
            RelayChannels = new List<RelayOutChannelViewModel>();
            // The channel count follows the length of Relays.Ch, and the loop index becomes the
            // channel number used for indexing and for the title, so index 0 gives "Relay Out 1".
            for (int i = 0; i < Device.LocalData.Conf.Relays.Ch.Length; i++)
            {
                RelayChannels.Add(new RelayOutChannelViewModel(Device, i));
            }
            RaisePropertyChanged(string.Empty);
        }
    }
}
