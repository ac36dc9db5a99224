/*
 * Extends the base error type with the device profile's own error codes. Reading ErrorCode turns
 * the stored integer into an ErrProfile value when that number is a member of the enum, and
 * otherwise returns the base class result. Two flags test the integer for single codes, and one
 * constructor copies the code and object info from any base error.
 */
using System;
using SolleFen;

namespace GenericTransmitterProfile
{
    [Serializable()]
    public class ErrorsProf : ErrorsSelrero
    {
        /// <summary>
        /// Alle Fehlercodes der Gerätesoftware (app) und des Gerätebootloaders (boot)
        /// </summary>
        public enum ErrProfile
        {
            OK = 0x00,

            transmissionError = 0x01,
            opcodeInvalid = 0x02,
            indexInvalid = 0x03,
            ctrlCharInvalid = 0x04,
            dataLengthWrong = 0x05,
            ParErr = 0x06,

            MapNotSet = 0x0F,
            ERR_Status = 0x15,
            ERR_Psw = 0x16,
            ERR_SerNum = 0x17,
            ERR_WrongSig = 0x19,

            ERR_SensCom = 0x30,              // Module communication error
            ERR_NoFreeMeaspoint = 0x31,      // No free measuring point 

            WRN_ranCorr = 0x80,
            NPR_WRN_restartPending = 0x81,
            NPR_WRN_otherDevice = 0x82,
            /// <summary>
            /// With no explicit value, this takes the previous member plus one, 0x83.
            /// </summary>
            NoProtocol
        };  // ErrProfile
        public override Enum ErrorCode
        {
            get
            {
                Enum err;
                // IsDefined matches only exact member values: 0x31 maps to ERR_NoFreeMeaspoint,
                // while an unlisted value such as 0x20 falls through to the base code.
                if (Enum.IsDefined(typeof(ErrProfile), ErrorCodeAsInt))
                {
                    err = (ErrProfile)ErrorCodeAsInt;
                }
                else
                {
                    err = base.ErrorCode;
                }

                return err;
            }

            protected set
            {
                base.ErrorCode = value;
            }
        }

        public bool IsWRN_ranCorr
        {
            get
            {
                return ErrorCodeAsInt == (int)(ErrProfile.WRN_ranCorr);
            }
        }

        public bool IsPswError
        {
            get
            {
                return ErrorCodeAsInt == (int)ErrorsProf.ErrProfile.ERR_Psw;
            }
        }



        public ErrorsProf() : base()
        {
        }

        public ErrorsProf(Enum ErrorCode)
          : base(ErrorCode)
        {
        }

        public ErrorsProf(ErrorsSelrero errorsSelrero)
            : this()
        {
            // Assigning through the property, whose setter is protected, stores the code in the
            // base, so later reads map it back to ErrProfile when it is defined there.
            this.ErrorCode = errorsSelrero.ErrorCode;
            this.LastObjectInfo = errorsSelrero.LastObjectInfo;
        }
    }
}
