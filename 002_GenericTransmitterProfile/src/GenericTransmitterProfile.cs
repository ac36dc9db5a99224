#region using Directives
using BinStructHelperStandard;
using GenericTransmitterProfile;
using static GenericTransmitterProfile.GenericTransmitterTypes;
using SolleFen;
using System;
using System.Runtime.CompilerServices;
using System.Text;
#endregion

namespace GenericTransmitterProfile
{
    /// <summary>
    /// Klasse für das Gerätekommunikationsprofil GenericTransmitter
    /// </summary>
    public class GenericTransmitterProfile : MelvaVan
    {
        #region Constants
        const Int32 Timeout_0x0700 = 2000;
        #endregion

        /// <summary>
        /// Factory using code page 1252 for string fields, the same encoding that Set_0x0500_0x01
        /// hardcodes for the username.
        /// </summary>
        public static MelvaVan Creater(System.IO.Stream iostream)
        {
            return new GenericTransmitterProfile(iostream, Encoding.GetEncoding(1252));
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public GenericTransmitterProfile(System.IO.Stream ioStream, Encoding encoding)
            : base(ioStream, 1024, encoding, false)
        {
            // Lets the base class resolve device error codes against ErrProfile.
            ErrorProfileEnumType = typeof(ErrorsProf.ErrProfile);
        }

        #region FlashCRC *************************************************************

        /// <summary>
        /// Read current flash CRC from device(only if TestCRC=True)
        /// </summary>
        /// <param name="flashCRC">flash CRC</param>
        /// <returns></returns>
        public ErrorsSelrero Get_0xF006_0x00(out UInt32 flashCRC)
        {
              return GetNumeric<UInt32>(0xF006, 0x00, out flashCRC);
        } // Get_0xF006_0x00

        /// <summary>
        /// Read current boot CRC from device(only if TestCRC=True)
        /// </summary>
        /// <param name="bootCRC">boot CRC</param>
        /// <returns></returns>
        public ErrorsSelrero Get_0xF006_0x01(out UInt32 bootCRC)
        {
            return GetNumeric<UInt32>(0xF006, 0x01, out bootCRC);
        } // Get_0xF006_0x01
        #endregion // FlashCRC


        #region MeasurePoints 0x0100 *************************************************

        /// <summary>
        /// Requests all measure points at one call
        /// </summary>
        /// <param name="mSens"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0100_0x00(T_MSensAll mSens)
        {
            return GetBinStruct(new MelvaVanmand(0x0100, 0x00), mSens);
        } // Get_0x0100_0x00


        /// <summary>
        /// Requests measure point of the first sensor
        /// </summary>
        /// <param name="mSens"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0100_0x0A(T_MSens mSens)
        {
            return GetBinStruct(new MelvaVanmand(0x0100, 0x0A), mSens);
        } // Get_0x0100_0x0A


        /// <summary>
        /// Requests measure point of the second sensor
        /// </summary>
        /// <param name="mSens"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0100_0x0B(T_MSens mSens)
        {
            return GetBinStruct(new MelvaVanmand(0x0100, 0x0B), mSens);
        } // Get_0x0100_0x0B

        #endregion // MeasurePoints  0x0100


        #region Channel Info  0x0200 *************************************************

        /// <summary>
        /// requests current measured values of all channels at one call
        /// </summary>
        /// <param name="mChannel"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0200_0x00(T_MChnlAll mChannel)
        {
            return GetBinStruct(new MelvaVanmand(0x0200, 0x00), mChannel);
        } // Get_0x0200_0x00


        /// <summary>
        /// requests last measured values of all channels at one call
        /// </summary>
        /// <param name="mChannel"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0200_0x80(T_MChnlAll mChannel)
        {
            // Index 128 (0x80) selects the last measured values, while index 0 gives the current
            // ones.
            return GetBinStruct(new MelvaVanmand(0x0200, 128), mChannel);
        } // Get_0x0200_0x80
        #endregion
        #region AoutVals 0x0210 *****************************************************


        /// <summary>
        /// requests all analog outputs of current measured values at one call
        /// </summary>
        /// <param name="outVals"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0210_0x00(T_AoutVals outVals)
        {
            return GetBinStruct(new MelvaVanmand(0x0210, 0x00), outVals);
        } // Get_0x0210_0x00

        #endregion // AoutVals 0x0210

        #region Device Information 0x0300 ********************************************
        public ErrorsSelrero Get_0x0300_0x00(out String str)
        {
            // The device identifier is a fixed 20-byte string.
            return GetStrF(0x0300, 0x00, out str, 20);
        } // Get_0x0300_0x00


        /// <summary>
        /// request device substype id
        /// </summary>
        /// <param name="devSubId"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0300_0x01(out byte devSubId)
        {
            return GetNumeric<byte>(0x0300, 0x01, out devSubId);
        } // Get_0x0300_0x01


        /// <summary>
        /// request hardware level of device 
        /// </summary>
        /// <param name="hwLevel"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0300_0x02(ref byte hwLevel)
        {
            return GetNumeric<byte>(0x0300, 0x02, out hwLevel);
        } // Get_0x0300_0x02

        #endregion // Device Information 0x0300

        #region Direct Register access *************************************************
        /// <summary>
        /// direct register access
        /// </summary>
        /// <param name="register">register address</param>
        /// <param name="value">register value</param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0400_0x00(Int32 register, out Int32 value)
        {
            byte val;
            // The register address is sent as a single byte, so only the low 8 bits of register
            // reach the device; 0x1FF is sent as 0xFF. The reply is one byte, widened to Int32.
            ErrorsSelrero err = GetNumeric(new MelvaVanmand(0x0400, 0x00, new byte[] { (byte)register }), out val);
            value = val;
            return err;
        } // Get_0x0400_0x00


        #endregion // Direct Register access


        #region Channel Configuration ************************************************

        /// <summary>
        /// Seriennummer setzen
        /// </summary>
        /// <param name="expectedSernum">Seriennummer</param>
        /// <param name="actualSernum">Seriennummer</param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0500_0x00(String expectedSernum, out String actualSernum)
        {
            // The serial number is a fixed 20-byte field, the same length read back by
            // Get_0x0300_0x00.
            STRf ser = new STRf(20, fEncoding);
            ser.Value = expectedSernum;

            // The timeout override is set before the command so that it applies to this exchange.
            InterCharTimeoutOverride = Timeout_0x0700;
            // ser is sent and is also the reply target, so actualSernum holds what the device
            // returns. ERR_SerNum is handed to SetBinStruct as a specific code to handle for this
            // command.
            ErrorsSelrero err = SetBinStruct((new MelvaVanmand(0x0500, 0x00, ser.ToByteBuff())), ser, new int[] { (Int32)ErrorsProf.ErrProfile.ERR_SerNum });
            actualSernum = ser.Value;
            return err;
        } // Set_0x0500_0x00

        #region Set_0x0500_0x01
        /// <summary>
        /// Zeit + Username setzen
        /// </summary>
        /// <param name="datim"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0500_0x01(T_DATIM datim, String username)
        {
            // Setting the time and user gets the longest timeout in this class, 12000.
            InterCharTimeoutOverride = 12000;
            Byte[] bbuffDatim = datim.ToByteBuff();
            STRf usernameToSet = new STRf(32, Encoding.GetEncoding(1252));
            usernameToSet.Value = username;
            // Payload layout: the DATIM bytes, then a 32-byte fixed username. The buffer is grown
            // first, then the username is copied in at offset datim.ByteBuffSize.
            Array.Resize<byte>(ref bbuffDatim, bbuffDatim.Length + usernameToSet.ByteBuffSize);
            Buffer.BlockCopy(usernameToSet.ToByteBuff(), 0, bbuffDatim, datim.ByteBuffSize, usernameToSet.ByteBuffSize);
            return SetBinStruct(new MelvaVanmand(0x0500, 0x01, bbuffDatim));
        } // Set_0x0500_0x01

        #endregion

        #region Set_0x0500_0x02

        /// <summary>
        /// Setzt die neue Konfiguration der Sensorslave
        /// </summary>
        /// <param name="sensStates">Array mit Konfigurierten Sensoren</param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0500_0x02(T_SlaveStatAll sensStates)
        {
            // The config array has the same length as the status array. Slots that are not
            // assigned stay at their default values, so a sensor's position is kept.
            T_SensConfAll sensorConfigAll = new T_SensConfAll(sensStates.SlaveStatAll.Length);
            for (Int32 i = 0; i < sensStates.SlaveStatAll.Length; i++)
            {
                if (sensStates.SlaveStatAll[i].SlaveStatCtrl.Assigned)
                {
                    // Device addresses are 1-based: slot 0 is sent as address 1.
                    sensorConfigAll.SensConfAll[i].Address = i + 1;
                    sensorConfigAll.SensConfAll[i].AddressingGuid = sensStates.SlaveStatAll[i].UniqueGuid;
                    sensorConfigAll.SensConfAll[i].Serialnum = sensStates.SlaveStatAll[i].Serialnumber;
                    sensorConfigAll.SensConfAll[i].SensType = sensStates.SlaveStatAll[i].SlaveStatCtrl.SensorType;
                }
            }
            InterCharTimeoutOverride = 4000;
            return SetBinStruct(new MelvaVanmand(0x0500, 0x02, sensorConfigAll.ToByteBuff()));
        } // Set_0x0500_0x02

        #endregion // Set_0x0500_0x02

        #region Set_0x0500_0x03
        /// <summary>
        /// Setzt die zu löschenden Sensoren auf 'Discard'
        /// </summary>
        /// <param name="discard">Set all sensors on that device to Delete</param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0500_0x03(Boolean discard)
        {
            BOOLEAN bDiscard = new BOOLEAN() { Value = discard };
            InterCharTimeoutOverride = 10000;
            // No reply struct is expected. As with the serial number command, ERR_SerNum is passed
            // as the specific code.
            return SetBinStruct(new MelvaVanmand(0x0500, 0x03, bDiscard.ToByteBuff()), null, new int[] { (Int32)ErrorsProf.ErrProfile.ERR_SerNum });
        } // Set_0x0500_0x03
        #endregion

        #region Set_0x0500_0x06
        /// <summary>
        /// Passwords ändern
        /// </summary>
        /// <param name="psws">neue Passwörter</param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0500_0x06(T_PswChng psws)
        {
            InterCharTimeoutOverride = 10000;
            return SetBinStruct(new MelvaVanmand(0x0500, 0x06, psws.ToByteBuff()));
        } // Set_0x0500_0x06

        #endregion // Set_0x0500_0x06
        #region Set_0x0500_0x07
        /// <summary>
        /// Passwords ändern
        /// </summary>
        /// <param name="psw">Passwörter</param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0500_0x07(String psw)
        {
            // A null or empty password is sent as the single character U+00FF rather than as an
            // empty field.
            if (psw == null || psw.Length == 0) psw = "\u00FF";
            // A length of -1 selects the fixed-string form, as the trailing comment states.
            return SetStrF(0x0500, 0x07, psw, -1);// Fixed String
        } // Set_0x0500_0x07

        #endregion // Set_0x0500_0x07
        #region Set_0x0500_0x08
        /// <summary>
        /// Set Mode for write manifold values to eeprom
        /// </summary>
        /// <param name="mvm"></param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0500_0x08(T_ManValMode mvm)
        {
            // The enum is sent as one byte. Get_0x0500_0x08 reads one byte and casts it back.
            return SetNumeric(0x0500, 0x08, (Byte)mvm);
        }  // Set_0x0500_0x08
        #endregion
        #region Get_0x0500_0x08
        public ErrorsSelrero Get_0x0500_0x08(out T_ManValMode mvm)
        {
            ErrorsSelrero err;
            Byte mvm2;
            err = GetNumeric(0x0500, 0x08, out mvm2);
            mvm = (T_ManValMode)mvm2;
            return err;
        }  // Get_0x0500_0x08
        #endregion
        #region Set_0x0500_0x07
        /// <summary>
        /// Passwords ändern
        /// </summary>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0500_0x07()
        {
            return SetNumeric(0x0500, 0x07, (UInt16)(0x00));
        } // Set_0x0500_0x07

        #endregion // Set_0x0500_0x07


        #endregion // Channel Configuration


        #region Sensor State Information 0x0600 *************************************

        /// <summary>
        /// Get Sensor configuration
        /// </summary>
        /// <param name="slaveStat"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0600_0x00(T_SlaveStatAll slaveStat)
        {

            // The sensor status read uses the same longer timeout as the 0x0700 commands.
            InterCharTimeoutOverride = Timeout_0x0700;

            return GetBinStruct(new MelvaVanmand(0x0600, 0x00), slaveStat);
        } // Get_0x0600_0x00


        /// <summary>
        /// Get device state
        /// </summary>
        /// <param name="deviceState"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0600_0x01(out UInt16 deviceState)
        {
            return GetNumeric(0x0600, 0x01, out deviceState);
        } // Get_0x0600_0x01


        /// <summary>
        /// Get detailed device information
        /// </summary>
        /// <param name="detailedInfo">Aufbau siehe MelvaVan</param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0600_0x02(T_DetailedInfo detailedInfo)
        {
            return GetBinStruct(new MelvaVanmand(0x0600, 0x02), detailedInfo);
        } // Get_0x0600_0x02

        #endregion // Sensor Status


        #region ProfzDat  ************************************************************
        #region Get_0x0700_0x00
        /// <summary>
        /// Load (Request) transm. calibration analog
        /// </summary>
        /// <param name="anaValStorage"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0700_0x00(out T_Ana_Val_StorageAll anaValStorage)
        {
            InterCharTimeoutOverride = Timeout_0x0700;
            // The out overloads always allocate their storage for 2 entries, whatever the device
            // variant. The caller-supplied overloads below use the instance passed in, so other
            // sizes are possible.
            T_Ana_Val_StorageAll anaValStorageu = new T_Ana_Val_StorageAll(2);
            ErrorsSelrero err = GetBinStruct(new MelvaVanmand(0x0700, 0x00), anaValStorageu);
            anaValStorage = anaValStorageu;
            return err;
        } // Get_0x0700_0x00

        #endregion // Get_0x0700_0x00
        #region Get_0x0700_0x01
        /// <summary>
        /// Load transm. manipulation
        /// </summary>
        /// <param name="manValStorage"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0700_0x01(out T_Man_Val_StorageAll manValStorage)
        {
            T_Man_Val_StorageAll manValStorageu = new T_Man_Val_StorageAll(2);
            InterCharTimeoutOverride = Timeout_0x0700;
            ErrorsSelrero err = GetBinStruct(new MelvaVanmand(0x0700, 0x01), manValStorageu);
            manValStorage = manValStorageu;
            return err;
        } // Get_0x0700_0x01
        #endregion // Get_0x0700_0x01
        #region Get_0x0700_0x02
        /// <summary>
        /// Load ctrl calibration analog (ProfzDat only)
        /// </summary>
        /// <param name="ctrlValStorage">ctrl calibration analog</param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0700_0x02(out T_Ctrl_Val_StorageAll ctrlValStorage)
        {
            T_Ctrl_Val_StorageAll ctrlValStorageu = new T_Ctrl_Val_StorageAll(2);
            InterCharTimeoutOverride = Timeout_0x0700;
            ErrorsSelrero err = GetBinStruct(new MelvaVanmand(0x0700, 0x02), ctrlValStorageu);
            ctrlValStorage = ctrlValStorageu;
            return err;
        } // Get_0x0700_0x02


        #endregion // Get_0x0700_0x02
        #endregion // ProfzDat
        #region Get_0x0700_0x00
        /// <summary>
        /// Load (Request) transm. calibration analog
        /// </summary>
        /// <param name="anaValStorage"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0700_0x00(T_Ana_Val_StorageAll anaValStorage)
        {
            InterCharTimeoutOverride = Timeout_0x0700;
            return GetBinStruct(new MelvaVanmand(0x0700, 0x00), anaValStorage);
        } // Get_0x0700_0x00

        #endregion // Get_0x0700_0x00

        #region Set_0x0700_0x00
        /// <summary>
        /// Set transm. calibration analog
        /// </summary>
        /// <param name="anaValStorage"></param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0700_0x00(T_Ana_Val_StorageAll anaValStorage)
        {
            // Every 0x0700 read and write sets Timeout_0x0700 first. A new command in this group
            // should do the same.
            InterCharTimeoutOverride = Timeout_0x0700;
            return SetBinStruct(new MelvaVanmand(0x0700, 0x00, anaValStorage.ToByteBuff()));
        } // Set_0x0700_0x00
        #endregion
        #region Get_0x0700_0x01
        /// <summary>
        /// Load transm. manipulation
        /// </summary>
        /// <param name="manValStorage"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0700_0x01(T_Man_Val_StorageAll manValStorage)
        {
            InterCharTimeoutOverride = Timeout_0x0700;
            return GetBinStruct(new MelvaVanmand(0x0700, 0x01), manValStorage);
        } // Get_0x0700_0x01
        #endregion // Get_0x0700_0x01


        #region Get_0x0700_0x02
        /// <summary>
        /// Load ctrl calibration analog (ProfzDat only)
        /// </summary>
        /// <param name="ctrlValStorage">ctrl calibration analog</param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0700_0x02(T_Ctrl_Val_StorageAll ctrlValStorage)
        {
            InterCharTimeoutOverride = Timeout_0x0700;
            return GetBinStruct(new MelvaVanmand(0x0700, 0x02), ctrlValStorage);
        } // Get_0x0700_0x02

        #endregion // Get_0x0700_0x02


        #region Set_0x0700_0x01
        /// <summary>
        /// Set transm. manipulation
        /// </summary>
        /// <param name="manValStorage"></param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0700_0x01(T_Man_Val_StorageAll manValStorage)
        {
            InterCharTimeoutOverride = Timeout_0x0700;
            return SetBinStruct(new MelvaVanmand(0x0700, 0x01, manValStorage.ToByteBuff()));
        } // Set_0x0700_0x01
        #endregion // Set_0x0700_0x01

        #region Set_0x0700_0x02
        /// <summary>
        /// Set ctrl calibration analog (ProfzDat only)
        /// </summary>
        /// <param name="ctrlValStorage"></param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0700_0x02(T_Ctrl_Val_StorageAll ctrlValStorage)
        {
            InterCharTimeoutOverride = Timeout_0x0700;
            return SetBinStruct(new MelvaVanmand(0x0700, 0x02, ctrlValStorage.ToByteBuff()));
        } // Set_0x0700_0x02
        #endregion // Set_0x0700_0x02

        #region Get_0x0700_0x03
        /// <summary>
        /// Load (Request) configuration settings
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0700_0x03(T_conf conf)
        {
            InterCharTimeoutOverride = Timeout_0x0700;
            return GetBinStruct(new MelvaVanmand(0x0700, 0x03), conf);
        } // Get_0x0700_0x03

        #endregion // Get_0x0700_0x03


        #region Set_0x0700_0x03
        /// <summary>
        /// Set Configuration settings
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        public ErrorsSelrero Set_0x0700_0x03(T_conf conf)
        {
            InterCharTimeoutOverride = Timeout_0x0700;
            return SetBinStruct(new MelvaVanmand(0x0700, 0x03, conf.ToByteBuff()));
        } // Set_0x0700_0x03
        #endregion


        #region EEP Status 0x0800 ****************************************************

        /// <summary>
        /// Requests eep status
        /// </summary>
        /// <param name="eepStatus"></param>
        /// <returns></returns>
        public ErrorsSelrero Get_0x0800_0x00(T_EEPStatus eepStatus)
        {
            return GetBinStruct(new MelvaVanmand(0x0800, 0x00), eepStatus);
        } // Get_0x0800_0x00

        #endregion // EEP Status
    } // GenericTransmitterProfile
} // GenericTransmitterProfile
