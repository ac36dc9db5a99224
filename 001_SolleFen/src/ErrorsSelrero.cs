/*
 * Wraps a result code for protocol operations: values 0 to 15 mirror device answer codes, and
 * values from 0x100 up come from local checks. The code is kept as a plain Enum and can be read
 * back through an optional profile enum type. The Is... properties sort the code into classes, and
 * ToString renders it together with the optional object info. ConvResultToErrorsSelrero turns
 * conversion results into instances.
 */
using System;
using System.Text;

using BinStructHelperStandard;
using UtilsStandard;

namespace SolleFen {
    [Serializable]
    public class ErrorsSelrero {
        public enum ErrProt {
            // Standard answer codes are 0 to 15
            OK = 0x00, 
            transmissionError = 0x01,
            opcodeInvalid = 0x02,
            indexInvalid = 0x03,
            ctrlCharInvalid = 0x04,
            dataLengthWrong = 0x05,
            ParErr = 0x06,
            MapNotSet = 0x0f,

            // custom err
            noStream = 0x100,
            timeout = 0x102,
            paramWrong = 0x103,
            crcAnswerError = 0x104,
            recDataLengthWrong = 0x106,
            answerWrong = 0x107,
            eventBuffEmpty = 0x108,
            unknownError = 0x10b,
            interByteTimeout = 0x110,
            addrTimeoutTaError = 0x120,
            transparentMode = 0x200,
            
            internalFailure = 0xffff, 
          };
        /// <summary>
        /// When set, ErrorCode is reinterpreted through this enum type; null returns the stored
        /// code unchanged.
        /// </summary>
        private Type _ErrorProfileEnumType; 
        private Enum _ErrorCode;
        
        public SelreroObjectInfo LastObjectInfo { get; set; }
        public Type ErrorProfileEnumType { get { return _ErrorProfileEnumType; } protected set { _ErrorProfileEnumType = value; } }
        public virtual Enum ErrorCode {
            // Converts the stored code to its int and returns the profile member with that number
            // if one exists, so a stored timeout (0x102) comes back as the profile's 0x102 member;
            // otherwise the stored value is returned as is.
            get {
                if (ErrorProfileEnumType == null)
                    return _ErrorCode;
        
                int _ccInt = (int)(object)_ErrorCode;
                if (Enum.IsDefined(ErrorProfileEnumType, _ccInt))
                    return (Enum)Enum.ToObject(ErrorProfileEnumType, _ccInt);
                return _ErrorCode;
            }
            protected set { _ErrorCode = value; }
        }
        /// <summary>
        /// Reads the stored code directly, skipping the profile lookup; the number is the same
        /// either way because the lookup keeps the int.
        /// </summary>
        public int ErrorCodeAsInt { get { return (int)(object)_ErrorCode; } }
        public ErrProt AsErrProt { get { return (ErrProt)(object)_ErrorCode; } }
        public bool IsOk { get { return (int)(object)ErrorCode == (int)ErrProt.OK; } }
        /// <summary>
        /// opcodeInvalid and indexInvalid mark an object the device does not offer, which
        /// IsOkOrWasOptional counts together with OK.
        /// </summary>
        public bool IsObjectNotAvailable { get { 
            int _EC = (int)(object)ErrorCode;
            return (_EC == (int)ErrProt.opcodeInvalid) || (_EC == (int)ErrProt.indexInvalid);
        } }
        public bool IsOkOrWasOptional { get { return (IsObjectNotAvailable || IsOk); } }

        /// <summary>
        /// True for nonzero codes up to MapNotSet, so 0x03 counts while 0x102 does not.
        /// </summary>
        public bool IsProtError { get { 
                int EC = (int)(object)ErrorCode; 
                return (EC <= (int)ErrProt.MapNotSet) && !IsOk; 
        } }
        /// <summary>
        /// True when the stored code equals any of the three timeout variants.
        /// </summary>
        public bool IsTimeout { get {
                bool _ret = false;
                ErrProt[] _zuPruefende = new ErrProt[] { ErrProt.timeout, ErrProt.interByteTimeout, ErrProt.addrTimeoutTaError };
                foreach (ErrProt _err in _zuPruefende) {
                    if ((int)_err == ErrorCodeAsInt)
                        _ret = true;
                }
                return _ret;
        } }

        [Serializable]
        public class SelreroObjectInfo {
            public string MethodName { get; private set; }
            public int? OOOO { get; private set; }
            public int? II { get; private set; }
            /// <summary>
            /// Appends only the parts that are set, each followed by a space, so an info with only
            /// a method name gives "Method:X ".
            /// </summary>
            public override string ToString() {
                StringBuilder _sb = new StringBuilder();
                if (MethodName != null)
                    _sb.Append("Method:" + MethodName + " ");
                if (OOOO.HasValue)
                    _sb.Append("OOOO:" + Conv.IntToHexString(OOOO.Value, 4) + " ");
                if (II.HasValue)
                    _sb.Append("II:" + Conv.IntToHexString(II.Value, 2) + " ");
                return _sb.ToString();
            }
            public SelreroObjectInfo(string MethodeName) : this (MethodeName, null, null) { }
            public SelreroObjectInfo(string MethodName, int? OOOO, int? II) {
                this.MethodName = MethodName;
                this.OOOO = OOOO;
                this.II = II;
            }
        }
        /// <summary>
        /// Constructors chain, so the code is set first, then the object info, then the profile
        /// type.
        /// </summary>
        public ErrorsSelrero(ErrProt error, SelreroObjectInfo LastObjectInfo) : this(error) {
            this.LastObjectInfo = LastObjectInfo;
        }
        public ErrorsSelrero(ErrProt error, SelreroObjectInfo LastObjectInfo, Type ErrorProfile) : this(error, LastObjectInfo) {
            ErrorProfileEnumType = ErrorProfile;
        }
        public ErrorsSelrero(ErrProt error) {
            ErrorCode = (Enum)error;
        }
        /// <summary>
        /// An instance built with no arguments means OK.
        /// </summary>
        public ErrorsSelrero() {
            ErrorCode = (Enum)ErrProt.OK;
        }
        public ErrorsSelrero(Enum ErrorCode) {
            this.ErrorCode = (Enum)ErrorCode;
        }

        public override string ToString() {
            string s;
            string _el = ErrorCode.ToString();
            // Enum.ToString gives the member name for defined values, which int.Parse rejects, so
            // the name is kept; an undefined value gives its digits, which are re-rendered with
            // Conv.IntToHexString at width 4.
            try  {
                s = Conv.IntToHexString(int.Parse(_el), 4);
            }
            catch {
                s = _el;
            }
            // The Error: prefix and the object info are added only when info is present; a
            // missing-object code then also gets an update hint.
            if (LastObjectInfo != null) {
                s = (this.IsOk ? "": "Error:") + s + " " + LastObjectInfo.ToString();
                if ((ErrorCodeAsInt == (int)ErrProt.opcodeInvalid) || (ErrorCodeAsInt == (int)ErrProt.indexInvalid))
                     s = s + "\r\n\r\nCheck if there's an update for your Device!";
            }
            return s;
        }
        public static ErrorsSelrero ConvResultToErrorsSelrero(ConvResult cr) {
            switch (cr) {
                case ConvResult.ok:
                    return new ErrorsSelrero();
                case ConvResult.errAmountData:
                    return new ErrorsSelrero(ErrProt.dataLengthWrong);
                case ConvResult.errOtherParam:
                    return new ErrorsSelrero(ErrProt.paramWrong);
                // Any other ConvResult throws ArgumentException rather than mapping to a default.
                default:
                    throw new ArgumentException("Unknown!", "cr");
            }
        }
    }
}
