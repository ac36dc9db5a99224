/*
 * Value converters that turn device and model values into display values for data binding, plus a
 * plain NFC tag record. ChannelToOutVal and TargetStateToDeviceTitelConverter read the global
 * AppData.VM for channel data, target state and serial number; the other converters work only on
 * the value passed in. EnumDescriptionConverter maps each flag of an enum value to its Description
 * text. The converters keep no state between calls, and most of them throw from ConvertBack, so
 * they only support one-way binding.
 */
using static GenericTransmitterProfile.GenericTransmitterTypes;
using PelneLor.Core.Model;
using PelneLor.Core.ViewModel;
using PelneLor.Core.Data;
using CommonResources.Resx;
using System;
using System.Linq;
using UtilsStandard;

namespace PelneLor.Core
{
    public class ChannelToOutVal : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Placeholder returned when the value is not an int, is not below the measurand count,
            // or the channel is not valid.
            string result = ("------");

            // The count check caps the index from above: with 4 measurands, value 4 returns the
            // placeholder.
            if((value is int) && ((int)value < AppData.VM.Device.ReadData.Conf.Measurement.Measurands.Length))
            {
                int chnNo = (int)value;
                if (AppData.VM.Device.ReadData.MChnlAll.MeasChannelAll[chnNo].Valid)
                {
                    // The edit-limit table is indexed by the channel unit's integer value; that
                    // entry's Stellenmax and Nkmax fields set how FtoA formats the output value.
                    T_EditLimit e = (T_EditLimit)GenericTransmitterProfile.DeviceTypeConstants.Default.TEditLimits.Limits[
                            (int)AppData.VM.Device.ReadData.Conf.Measurement.Measurands[chnNo].Unit];

                    result = TextBuilders.FtoA(AppData.VM.Device.ReadData.MChnlAll.MeasChannelAll[chnNo].OutVal, 
                        e.Stellenmax, e.Nkmax, 0, false, false);
                }
            }

            return result;

        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            // One-way converter: a binding that writes back throws here.
            throw new NotImplementedException();
        }
   }

    public class EnumDescriptionConverter : IValueConverter
    {
		/// <summary>
		/// A combined flags value prints as "A, B" from ToString, so the text is split at commas
		/// and each trimmed name is looked up as a field. A field with a DescriptionAttribute
		/// contributes its Description; otherwise the name itself is used. Example: A|B with A
		/// described as "Alpha" gives "Alpha, B". An undefined value prints as a number, GetField
		/// returns null, and the number text is kept.
		/// </summary>
		private string GetEnumDescription(Enum enumObj)
		{
			var fieldStr = enumObj.ToString();
			string result = "";

            var tmpStr = fieldStr.Split(',');
            var enumStr = tmpStr.ToList();

			for (int i = 0; i < enumStr.Count; ++i)
			{
				enumStr[i] = enumStr[i].Trim();
			}

			for (int i = 0; i < enumStr.Count; ++i)
			{
				System.Reflection.FieldInfo fieldInfo = enumObj.GetType().GetField(enumStr[i]);

				if (i > 0)
				{
					result += ", ";
				}

				object[] attrs = fieldInfo?.GetCustomAttributes(false) ?? new object[0];

				if (attrs.Length == 0)
				{
					result += enumStr[i];
				}
				else
				{
					System.ComponentModel.DescriptionAttribute DescriptionAttribute = null;

					// If several attributes match, the last DescriptionAttribute found wins.
					foreach (var attr in attrs)
					{
						if (attr is System.ComponentModel.DescriptionAttribute)
						{
							DescriptionAttribute = attr as System.ComponentModel.DescriptionAttribute;
						}
					}

					if (DescriptionAttribute != null)
					{
						result += DescriptionAttribute.Description;
					}
					else
					{
						result += enumStr[i];
					}
				}
			}

			return result;
		}
        
        /// <summary>
        /// A non-enum value fails the cast and a null value fails in ToString; both exceptions are
        /// swallowed, giving an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			string result = "";

			try
			{
				Enum myEnum = (Enum)value;
				result = GetEnumDescription(myEnum);
			}
			catch (Exception)
			{}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			// Returns an empty string instead of parsing a description back into an enum.
			return string.Empty;
        }
    }

	public class IntEnumConverter : IValueConverter
	{
		/// <summary>
		/// Enums map to their Int32 value and anything else maps to -1. ConvertBack rebuilds the
		/// enum of targetType from an int.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is Enum)
			{ return System.Convert.ToInt32(value); }

			return -1;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is int)
			{ return Enum.ToObject(targetType, value); }

			return -1;
		}
	}

	public class InverseBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null or non-bool value makes the unboxing cast throw, in both directions.
			return !(bool)(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !(bool)value;
		}
	}

  

    /// <summary>
    /// Accepts either a string or a T_SlaveStat; an empty string gives "none", any other string is
    /// shown as it is, and a non-string makes the string cast throw, which is swallowed so the
    /// slave state checks run.
    /// </summary>
    public class SensorSerialConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (String.IsNullOrEmpty((string)value)) { return "none"; }
                return value;
            }
            catch(Exception)
            {}

            // A value that is neither a string nor a T_SlaveStat throws InvalidCastException here,
            // outside the try. A sensor type of none or unknown gives fixed text; any other type
            // gives the slave's serial number.
            if ((value == null) || (((T_SlaveStat)value).SlaveStatCtrl.SensorType == T_SType.st_None))
            {
                return "none";
            }
            else if (((T_SlaveStat)value).SlaveStatCtrl.SensorType == T_SType.st_Unknown)
            {
                return "unknown";
            }
            else
            {
                return ((T_SlaveStat)value).Serialnumber;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class LockStateToPasswordCaptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is T_LockState)
            {
                // Only nolock gets the set-password caption; locked and unlocked both get the
                // change-password caption.
                switch ((T_LockState)value)
                {
                    case T_LockState.nolock: return TextRes.TbSetPassword;
                    case T_LockState.locked: return TextRes.TbChangePassword;
                    case T_LockState.unlocked: return TextRes.TbChangePassword;
                    default: return ("unknown Lockstate");
                }
            }
            else
            {
                return ("value not T_LockState");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns true when the enum's underlying value is non-zero, and null when the value
            // is null or not an enum. Zero is converted to the underlying type because a boxed int
            // 0 does not Equals a boxed byte 0: for a byte-backed value 0, both sides become byte
            // 0 and the result is false.
            var type = value?.GetType();

            if (value != null && type.IsEnum)
            {
                // get the underlying type (int, byte, ...)
                var enumType = Enum.GetUnderlyingType(type);
                // convert the enum value to the underlying value (int, byte, ...)
                var enumValue = System.Convert.ChangeType(value, enumType);
                // get a zero value of the underlying type
                var zero = System.Convert.ChangeType(0, enumType);

                // compare the enum value's underlying value with zero
                return (!enumValue.Equals(zero));
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class TargetStateToDeviceTitelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Online and Busy targets append the name, software version and capability padded to
            // three digits (7 gives "C007"), plus the serial number unless FlagNoInit is set. The
            // suffix is " Online" only for the Online type and " Busy" for every other type. A
            // null value throws in GetType, which is swallowed, leaving "Device".
            string strTitel = ("Device");

            try
            {
                if ((value.GetType() == typeof(NovaxTarget.Online)) || (value.GetType() == typeof(NovaxTarget.Busy)))
                {
                    strTitel = AppData.VM.Target.UserFriendlyName;
                    strTitel += string.Format(" ({0} C{1:d3})", AppData.VM.Target.SwVers, AppData.VM.Target.ProfileCapability);

                    if (!AppData.VM.Target.FlagNoInit)
                    {
                        strTitel += (" " + AppData.VM.Device.ReadData.SerialNumber);                                   
                    }
                }

                strTitel += ((value.GetType() == typeof(NovaxTarget.Online)) ? " Online" : " Busy");
            }
            catch(Exception)
            {}

            return strTitel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

	/// <summary>
	/// Plain field holder with no behaviour.
	/// </summary>
	public class NfcFormsTag
	{
		public bool IsNdefSupported;
		public bool IsWriteable;
		public bool IsConnected;
		public byte[] Id;
		public int MaxSize;
	}
}
