// Stand-in for the maker's CommonResources library (not available): the texts of the configuration tool (English).
namespace CommonResources.Resx
{
    public static class TextRes
    {
        public static string AppName => "PelneLor";
        public static string CN_SearchSensors => "Search sensors";
        public static string FileFilterTemplate => "Templates (*.nact)|*.nact|All files (*.*)|*.*";

        public static string TbCTInitialize => "Initializing...";
        public static string TbCTSearching => "Searching for a device...";
        public static string TbCTSelectAdapter => "Please select an adapter";

        public static string TbChangePassword => "Change password";
        public static string TbSetPassword => "Set password";
        public static string TbRetypePassword => "Retype password";
        public static string TbUnlockDevice => "Unlock device";
        public static string TbChangePasswordSucc => "The password has been changed.";
        public static string TbSetPasswordSucc => "The password has been set.";
        public static string TbClrPasswordSucc => "The password has been cleared.";
        public static string TbPasswordProt => "The device is password protected. Please enter the password:";
        public static string TbWrongPassword => "Wrong password. Please try again.";
        public static string TbPswOff => "Leave the new password empty to switch the password protection off.";
        public static string TbReEnterPsw => "Please enter the new password again:";
        public static string TbReEnterPswWrong => "The passwords do not match.";

        /// <summary>{0} device name, {1} serial number.</summary>
        public static string TbNewDevice => "Another device was connected: {0}, serial number {1}.";
        public static string TbReadWarning => "Read the settings of this device? The settings shown now will be replaced.";
        public static string TbWriteWarning => "Write the settings shown to this device? Its own settings will be overwritten.";
        public static string TbReadNote => "The settings shown were not read from the device. Use Read to load them from the device.";
        public static string TbSearchExecute => "Search for sensors now? The sensor assignment of the device may change.";

        /// <summary>{0} name and version of this program.</summary>
        public static string TbUnknownDevice => "Unknown device: not supported by {0}.";
        public static string TbUnknownDeviceDetails => "This device type is not supported by this program. Device ID and GUID:";
        public static string TbUpdateDevice => "Device firmware update required";
        /// <summary>{0} device name and firmware version, {1} device name.</summary>
        public static string TbUpdateDeviceDetails => "{0} is too old for this program. Please update the firmware of the {1}.";
        public static string TbUpdateSW => "Software update required";
        /// <summary>{0} device name and firmware version, {1} program name.</summary>
        public static string TbUpdateSWDetails => "{0} needs a newer version of {1}. Please update {1}.";

        public static string Unit_ao_iout => "mA";
        public static string Unit_ao_uout => "V";
        public static string Unit_q_dewpoint_u_degreeC => "°C td";
        public static string Unit_q_dewpoint_u_degreeF => "°F td";
        public static string Unit_q_dewpoint_u_kelvin => "K td";
        public static string Unit_q_frostpoint_u_degreeC => "°C tf";
        public static string Unit_q_frostpoint_u_degreeF => "°F tf";
        public static string Unit_q_frostpoint_u_kelvin => "K tf";
        public static string Unit_u_degreeC => "°C";
        public static string Unit_u_degreeF => "°F";
        public static string Unit_u_kelvin => "K";
        public static string Unit_u_dVal => "D";
        public static string Unit_u_relHum => "%rH";
        public static string Unit_u_absHum_m => "g/m³";
        public static string Unit_u_absHum_i => "gr/ft³";
        public static string Unit_u_mixRat_m => "g/kg";
        public static string Unit_u_mixRat_i => "gr/lb";
        public static string Unit_u_specEnth_m => "kJ/kg";
        public static string Unit_u_specEnth_i => "BTU/lb";
        public static string Unit_u_p_hPa => "hPa";
        public static string Unit_u_p_Pa => "Pa";
        public static string Unit_u_p_kPa => "kPa";
        public static string Unit_u_p_bar => "bar";
        public static string Unit_u_p_mbar => "mbar";
        public static string Unit_u_p_mmHG => "mmHg";
        public static string Unit_u_p_mmH2O => "mmH2O";
        public static string Unit_u_p_psi => "psi";
        public static string Unit_u_p_inHG => "inHg";
        public static string Unit_u_p_inH2O => "inH2O";
        public static string Unit_u_c_ppm => "ppm";
    }
}
