/*
 * Edits one measurement channel's source, quantity and unit as a chain in which each choice limits
 * the next. QuantityOptions depend on the source, and UnitOptions depend on the quantity and the
 * source; both are computed again from Device.LocalData on every read. Setting a source can fill
 * in an unset quantity, setting a quantity checks the unit again by reassigning it, and the unit
 * setter falls back to the first allowed unit. All values live in Measurands[Channelnumber], so
 * this view model keeps no copies of them.
 */
using GenericTransmitterProfile;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using System;
using System.Collections.Generic;
using UtilsStandard;

namespace PelneLor.Core.ViewModel
{
    public class MeasurementChannelViewModel : BaseViewModel
    {
        public Model.DeviceBase Device;

        public int Channelnumber { get; }

        public List<GenericTransmitterTypes.T_Source> SourceOptions { get; set; }
        public GenericTransmitterTypes.T_Source SelectedSource
        {
            get { return Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Source; }
            set
            {
                Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Source = value;
                // Set Quantities to a valid value
                if (((byte)Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Quantity == 0) && (QuantityOptions.Count > 0))
                {
                    SelectedQuantity = QuantityOptions[0];
                }

                // The source change affects the options, the selections and IsAssigned, so all
                // properties are announced.
                RaisePropertyChanged(String.Empty);
            }
        }

        public List<MeasSys.T_Quantity> QuantityOptions { get { return Device.LocalData.GetAllowedQuantitiesMeasMenuAsList(Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Source); } }
        public MeasSys.T_Quantity SelectedQuantity
        {
            get { return Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Quantity; }
            set
            {
                // A zero value or the current quantity is ignored entirely, so no notification is
                // raised and the unit is not checked again.
                if ((byte)value > 0 && value != Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Quantity)
                {
                    // A value outside the allowed list is replaced by the first allowed quantity;
                    // with an empty list nothing is stored, but the notifications below are still
                    // raised.
                    if (QuantityOptions.Exists(x => x == value))
                    {
                        Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Quantity = value;
                    }
                    else
                    {
                        if (QuantityOptions.Count > 0)
                        {
                            Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Quantity = QuantityOptions[0];
                        }

                    }
                    RaisePropertyChanged("SelectedQuantity");
                    RaisePropertyChanged("UnitOptions");
                    // Assigning the unit to itself runs its setter. The unit is kept if the new
                    // quantity still allows it, and otherwise it becomes UnitOptions[0]; for
                    // example, a unit missing from the new list becomes the first unit of that
                    // list.
                    SelectedUnit = SelectedUnit;
                }
            }
        }

        public List<MeasSys.T_Unit> UnitOptions { get { return Device.LocalData.GetAllowedUnitsMeasMenuAsList(Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Quantity, SelectedSource); } }
        public MeasSys.T_Unit SelectedUnit
        {
            get { return Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Unit; }
            set
            {
                // A value of zero or less, or a value not in UnitOptions, falls back to the first
                // allowed unit; with no allowed units the stored unit is left unchanged.
                if (((Int32)value > 0) && UnitOptions.Exists(x => x == value))
                {
                    Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Unit = value;
                }
                else
                {
                    if (UnitOptions.Count > 0)
                    {
                        Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Unit = UnitOptions[0];
                    }

                }
                // The notification is raised in every case, so a rejected value is reverted in the
                // view.
                RaisePropertyChanged("SelectedUnit");
            }
        }

        public bool IsAssigned
        {
            get { return Device.LocalData.Conf.Measurement.Measurands[Channelnumber].Source != GenericTransmitterTypes.T_Source.s_none; }
        }

        public MeasurementChannelViewModel(Model.DeviceBase Device, int channelNumber)
        {
            this.Device = Device;
            Channelnumber = channelNumber;

            // The title is one-based: index 0 becomes "Channel 1".
            Title = String.Format("Channel {0}", Channelnumber + 1);

            SourceOptions = new List<GenericTransmitterTypes.T_Source>();
            // s_none comes first, then sources 1..n, one per measurand; with 3 measurands the
            // options are s_none, 1, 2, 3.
            SourceOptions.Add(GenericTransmitterTypes.T_Source.s_none);
            for (int i = 0; i < Device.LocalData.Conf.Measurement.Measurands.Length; i++)
            {
                SourceOptions.Add((GenericTransmitterTypes.T_Source)Convert.ToByte(i + 1));
            }

        }

        /// <summary>
        /// Builds an instance without arguments, using a fresh NLinkAnalog device and channel 0.
        /// </summary>
        public MeasurementChannelViewModel() : this(new Model.NLinkAnalog(), 0)
        {

        }
    }
}
