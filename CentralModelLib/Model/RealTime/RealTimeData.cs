/*
 * Holds a device's latest status as observable properties: storage, line states, battery, GSM
 * module, IP settings, system error flags, eight I/O module slots and eight cameras. Most setters
 * compare the new value with the stored field and, only when it differs, store it and then call
 * OnPropertyChanged with the property's name, so rewriting the same value stays silent. A few
 * setters also announce other names, such as the computed IsEG25Module, so listeners re-read
 * dependent values. The constants and enums name raw status codes and error bits, while the
 * properties themselves keep plain ints, bools and strings.
 */
using System;

using NLog;


using AppLib;

namespace CentralModelLib.Model.RealTime
{
    /// <summary>
    /// Every property setter here calls OnPropertyChanged, inherited from ViewModelBase. Backing
    /// fields start at their defaults, so ints read 0, bools false and strings null until first
    /// written, and nothing in the class resets them afterwards.
    /// </summary>
    public class RealTimeData: ViewModelBase
    {     
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        // LIFT firmware values
        public const int EXT_LINE_STATE_NO_CARRIER = 1;
        /// <summary>
        /// These line state codes run from 1, the no-carrier value just above, to 6. None is 0, so
        /// an ExtlState or Extl2State still at its default matches no constant. The int properties
        /// accept any value, so a code outside 1 to 6 is stored as it is.
        /// </summary>
        public const int EXT_LINE_STATE_IDLE = 2;
        public const int EXT_LINE_STATE_INCOMING_CALL = 3;
        public const int EXT_LINE_STATE_OUTGOING_CALL = 4;
        public const int EXT_LINE_STATE_BLOCKED = 5;
        // firmware 4.1.3
        public const int EXT_LINE_STATE_IDLE_DIRECT_CALLS = 6;

        /// <summary>
        /// The low byte holds three flags at 0x01, 0x02 and 0x04, and the next byte holds three at
        /// 0x0100, 0x0200 and 0x0400. Each is a single bit, so a raw value is tested by masking.
        /// For example, 0x0204 has CHECKING_CALL_UNSUCCESSFUL and AUDIO_SELFTEST set, and 0x0204
        /// &amp; 0x0400 is 0, so ALARM_BUTTON_STUCK is clear.
        /// </summary>
        public enum SYS_ERROR_FLAGS_L8
        {            
            LN_SYS_ERROR_FLAG_SYS_FILES_MISSING = 0x01,
            LN_SYS_ERROR_FLAG_CONFIGURATION = 0x02,
            LN_SYS_ERROR_FLAG_CHECKING_CALL_UNSUCCESSFUL = 0x04,

            /// <summary>
            /// Bits 0x08 through 0x80 carry no name in this enum, so the second group starts at
            /// 0x0100.
            /// </summary>
            LN_SYS_ERROR_FLAG_UNIT_MISSING = 0x0100,
            LN_SYS_ERROR_FLAG_AUDIO_SELFTEST = 0x0200,
            LN_SYS_ERROR_FLAG_ALARM_BUTTON_STUCK = 0x0400,            
        }

        /// <summary>
        /// Marked [Flags], so a combined value converts to text as its member names: 0x0A gives
        /// "LN_SYS_ERROR_FLAG_IP_UNAVAILABLE, LN_SYS_ERROR_FLAG_LIFT_SERVER_CONNECTION".
        /// </summary>
        [Flags]
        public enum SYS_ERROR_FLAGS_LIP
        {
            /// <summary>
            /// The four lowest bits, 0x01 to 0x08, hold the link, IP, SIP_REGISTATION and server
            /// connection flags. Bits 0x10 through 0x80 are unnamed, and the remaining flags start
            /// at 0x100.
            /// </summary>
            LN_SYS_ERROR_FLAG_LINK_DOWN = 0x01,
            LN_SYS_ERROR_FLAG_IP_UNAVAILABLE = 0x02,
            LN_SYS_ERROR_FLAG_SIP_REGISTATION = 0x04,
            LN_SYS_ERROR_FLAG_LIFT_SERVER_CONNECTION = 0x08,
            /// <summary>
            /// Names shared with SYS_ERROR_FLAGS_L8 sit at other bits here: SYS_FILES_MISSING is
            /// 0x100 in this enum but 0x01 there, and ALARM_BUTTON_STUCK is 0x1000 here versus
            /// 0x0400 there. A raw value therefore has to be read with the enum that matches its
            /// source, or it names the wrong errors.
            /// </summary>
            LN_SYS_ERROR_FLAG_SYS_FILES_MISSING = 0x100,
            LN_SYS_ERROR_FLAG_CONFIGURATION = 0x200,
            LN_SYS_ERROR_FLAG_CHCK_CALL_NOT_RUN = 0x400,
            LN_SYS_ERROR_FLAG_AUDIO_SELFTEST = 0x0800,
            LN_SYS_ERROR_FLAG_ALARM_BUTTON_STUCK = 0x1000,
        }

        /// <summary>
        /// Unlike the error enums, these are sequential codes from 0 to 16 without gaps, not bits.
        /// One value stands for exactly one state, so values are compared, not masked. Casting an
        /// int outside 0 to 16 to this enum succeeds in C# but yields an unnamed value.
        /// </summary>
        public enum EXT_LINE_STATE_EX {
            /// <summary>
            /// UNKNOWN is 0, the same as a default int, so an ExtlStateEx that was never written
            /// reads as UNKNOWN when cast to this enum.
            /// </summary>
            LN_EXT_LINE_STATE_EX_UNKNOWN = 0,
            LN_EXT_LINE_STATE_EX_IDLE = 1,
            LN_EXT_LINE_STATE_EX_ROAMING = 2,
            LN_EXT_LINE_STATE_EX_CALL = 3,
            LN_EXT_LINE_STATE_EX_DATA = 4,
            LN_EXT_LINE_STATE_EX_SMS = 5,
            LN_EXT_LINE_STATE_EX_CALL_DATA = 6,
            LN_EXT_LINE_STATE_EX_ERR_NO_SIM = 7,
            LN_EXT_LINE_STATE_EX_NOT_REG = 8,
            LN_EXT_LINE_STATE_EX_LAST_PIN = 9,
            // ext. line errors
            LN_EXT_LINE_STATE_EX_PSTN_ERR = 10,
            LN_EXT_LINE_STATE_EX_VOIP_ERR = 11,
            LN_EXT_LINE_STATE_EX_PSTN_ERR_NO_DIAL = 12,
            // GSM module errors
            LN_EXT_LINE_STATE_EX_GSM_ERR_INVALID_PIN = 13,
            LN_EXT_LINE_STATE_EX_GSM_ERR_PASS_REQUIRED = 14,
            LN_EXT_LINE_STATE_EX_GSM_ERR_IMSI_BLOCKED = 15,

            // firmware 4.1.3 or newer
            LN_EXT_LINE_STATE_EX_VOIP_DIRECT_CALLS_IDLE = 16,
        }
          
        // L8
        private int coreState;
        /// <summary>
        /// The setters below share one pattern: return on an equal value, otherwise store first and
        /// notify second. Because of that order, a listener reacting to the notification already
        /// reads the new value through the getter.
        /// </summary>
        public int CoreState
        {
            set
            {
                // The early return keeps a rewrite of an unchanged figure from raising a
                // notification; for ints and bools this is plain value equality.
                if (coreState == value) return;
                coreState = value;
                // The name passed must match the property name exactly, because it is a plain
                // string; a misspelt name would still compile and would notify a name that no
                // listener reads.
                OnPropertyChanged("CoreState");
            }
            get { return coreState; }
        }
        private int fsFreeSpace;
        /// <summary>
        /// Free, used and total space are stored independently and notify separately. Nothing here
        /// keeps free plus used equal to total, so between writes the three may disagree.
        /// </summary>
        public int FsFreeSpace
        {
            set
            {
                if (fsFreeSpace == value) return;
                fsFreeSpace = value;
                OnPropertyChanged("FsFreeSpace");
            }
            get { return fsFreeSpace; }
        }
        private int fsUsedSpace;
        public int FsUsedSpace
        {
            set
            {
                if (fsUsedSpace == value) return;
                fsUsedSpace = value;
                OnPropertyChanged("FsUsedSpace");
            }
            get { return fsUsedSpace; }
        }
        private int fsTotalSpace;
        public int FsTotalSpace
        {
            set
            {
                if (fsTotalSpace == value) return;
                fsTotalSpace = value;
                OnPropertyChanged("FsTotalSpace");
            }
            get { return fsTotalSpace; }
        }

        // phone line
        private int extlType;
        /// <summary>
        /// Besides its own setter, this name is also raised by the GsmModuleType setter, even
        /// though extlType itself does not change there.
        /// </summary>
        public int ExtlType
        {
            set
            {
                if (extlType == value) return;
                extlType = value;
                OnPropertyChanged("ExtlType");
            }
            get { return extlType; }
        }
        private int extlCapabilities;
        /// <summary>
        /// Stored as a raw int; no bit names for it are defined in this class.
        /// </summary>
        public int ExtlCapabilities
        {
            set
            {
                if (extlCapabilities == value) return;
                extlCapabilities = value;
                OnPropertyChanged("ExtlCapabilities");
            }
            get { return extlCapabilities; }
        }
        private int extlState;
        /// <summary>
        /// Holds the first line state. Extl2State below is a separate field with its own
        /// notification, and a change to one never raises the other's name.
        /// </summary>
        public int ExtlState
        {
            set
            {
                if (extlState == value) return;
                extlState = value;
                OnPropertyChanged("ExtlState");
            }
            get { return extlState; }
        }
        private int extl2State;
        public int Extl2State
        {
            set
            {
                if (extl2State == value) return;
                extl2State = value;
                OnPropertyChanged("Extl2State");
            }
            get { return extl2State; }
        }
        private int extlStateEx;
        /// <summary>
        /// Kept as an int rather than EXT_LINE_STATE_EX, so the reader casts it: 7 casts to
        /// LN_EXT_LINE_STATE_EX_ERR_NO_SIM, while 20 casts without error to an unnamed value.
        /// </summary>
        public int ExtlStateEx
        {
            set
            {
                if (extlStateEx == value) return;
                extlStateEx = value;
                OnPropertyChanged("ExtlStateEx");
            }
            get { return extlStateEx; }
        }
        private int extl2StateEx;
        /// <summary>
        /// Independent of ExtlStateEx in the same way that Extl2State is independent of ExtlState.
        /// </summary>
        public int Extl2StateEx
        {
            set
            {
                if (extl2StateEx == value) return;
                extl2StateEx = value;
                OnPropertyChanged("Extl2StateEx");
            }
            get { return extl2StateEx; }
        }

        // power and battery
        private int pwrBattVoltage;
        /// <summary>
        /// Battery and power figures are raw ints. This class applies no unit conversion, scaling
        /// or range check, so any value written is what readers get.
        /// </summary>
        public int PwrBattVoltage
        {
            set
            {
                if (pwrBattVoltage == value) return;
                pwrBattVoltage = value;
                OnPropertyChanged("PwrBattVoltage");
            }
            get { return pwrBattVoltage; }
        }
        private int pwrBattCapacity;
        public int PwrBattCapacity
        {
            set
            {
                if (pwrBattCapacity == value) return;
                pwrBattCapacity = value;
                OnPropertyChanged("PwrBattCapacity");
            }
            get { return pwrBattCapacity; }
        }
        private int pwrBattAge;
        public int PwrBattAge
        {
            set
            {
                if (pwrBattAge == value) return;
                pwrBattAge = value;
                OnPropertyChanged("PwrBattAge");
            }
            get { return pwrBattAge; }
        }
        private int pwrBattCurrent;
        public int PwrBattCurrent
        {
            set
            {
                if (pwrBattCurrent == value) return;
                pwrBattCurrent = value;
                OnPropertyChanged("PwrBattCurrent");
            }
            get { return pwrBattCurrent; }
        }
        private int pwrBattTimeEst;
        public int PwrBattTimeEst
        {
            set
            {
                if (pwrBattTimeEst == value) return;
                pwrBattTimeEst = value;
                OnPropertyChanged("PwrBattTimeEst");
            }
            get { return pwrBattTimeEst; }
        }
        private int pwrBattState;
        /// <summary>
        /// A raw state code; no constants for it are declared in this class.
        /// </summary>
        public int PwrBattState
        {
            set
            {
                if (pwrBattState == value) return;
                pwrBattState = value;
                OnPropertyChanged("PwrBattState");
            }
            get { return pwrBattState; }
        }

        // GSM module
        private int gsmSignal;
        /// <summary>
        /// GSM fields start at 0, false or null, so before the first write a zero signal cannot be
        /// told apart from one never received.
        /// </summary>
        public int GsmSignal
        {
            set
            {
                if (gsmSignal == value) return;
                gsmSignal = value;
                OnPropertyChanged("GsmSignal");
            }
            get { return gsmSignal; }
        }
        private bool gsmSimLock;
        public bool GsmSimLock
        {
            set
            {
                if (gsmSimLock == value) return;
                gsmSimLock = value;
                OnPropertyChanged("GsmSimLock");
            }
            get { return gsmSimLock; }
        }
        private string gsmOperator;
        /// <summary>
        /// String setters compare with ==, which in C# compares content, so a new but equal string
        /// is still skipped. Null equals null, so writing null over null is silent, while null
        /// versus "" counts as a change.
        /// </summary>
        public string GsmOperator
        {
            set
            {
                if (gsmOperator == value) return;
                gsmOperator = value;
                OnPropertyChanged("GsmOperator");
            }
            get { return gsmOperator; }
        }
        private string gsmOperatorId;
        public string GsmOperatorId
        {
            set
            {
                if (gsmOperatorId == value) return;
                gsmOperatorId = value;
                OnPropertyChanged("GsmOperatorId");
            }
            get { return gsmOperatorId; }
        }
        private string gsmImsi;
        /// <summary>
        /// GsmImsi, GsmImei and GsmIccid are stored verbatim; no length or digit check is made
        /// here.
        /// </summary>
        public string GsmImsi
        {
            set
            {
                if (gsmImsi == value) return;
                gsmImsi = value;
                OnPropertyChanged("GsmImsi");
            }
            get { return gsmImsi; }
        }
        private string gsmImei;
        public string GsmImei
        {
            set
            {
                if (gsmImei == value) return;
                gsmImei = value;
                OnPropertyChanged("GsmImei");
            }
            get { return gsmImei; }
        }
        private string gsmIccid;
        public string GsmIccid
        {
            set
            {
                if (gsmIccid == value) return;
                gsmIccid = value;
                OnPropertyChanged("GsmIccid");
            }
            get { return gsmIccid; }
        }
        private string gsmModuleManuf;
        public string GsmModuleManuf
        {
            set
            {
                if (gsmModuleManuf == value) return;
                gsmModuleManuf = value;
                OnPropertyChanged("GsmModuleManuf");
            }
            get { return gsmModuleManuf; }
        }
        private string gsmModuleType;
        /// <summary>
        /// Holds the module type text from which IsEG25Module is computed; setting it to null or an
        /// empty string makes IsEG25Module false.
        /// </summary>
        public string GsmModuleType
        {
            set
            {
                if (gsmModuleType == value) return;
                gsmModuleType = value;
                OnPropertyChanged("GsmModuleType");
                //if module is not applied (ie extlType != 1 (module not applied)) and app is not running (extlName == NULL) then display label "probably applied"
                OnPropertyChanged("ExtlType");
                // IsEG25Module has no field or setter of its own, so this call is the only thing
                // in the class that tells listeners its result may have changed. Without it they
                // would keep the old answer.
                OnPropertyChanged("IsEG25Module");
            }
            get { return gsmModuleType; }
        }
        /// <summary>
        /// Computed on every read from gsmModuleType, so it never falls out of step with the field
        /// itself, only with listeners that missed a notification.
        /// </summary>
        public bool IsEG25Module
        {
            get
            {
                // The empty check runs first, so StartsWith is never called on null.
                // StartsWith(string) is case-sensitive and culture-aware: "EG25-G" gives true,
                // while "eg25-g" and "BG96" give false.
                return (!String.IsNullOrEmpty(gsmModuleType) ? gsmModuleType.StartsWith("EG25") : false);
            }
        }
        private string gsmModuleAppFwVer;
        public string GsmModuleAppFwVer
        {
            set
            {
                if (gsmModuleAppFwVer == value) return;
                gsmModuleAppFwVer = value;
                OnPropertyChanged("GsmModuleAppFwVer");
                // Two more names are raised here, GsmModuleAppFwVerInfo and
                // ModuleAppFwInconsistence, so values derived from the application firmware
                // version are re-read. GsmModuleFwVer below raises only its own name.
                OnPropertyChanged("GsmModuleAppFwVerInfo");
                OnPropertyChanged("ModuleAppFwInconsistence");
            }
            get { return gsmModuleAppFwVer; }
        }
        private string gsmModuleFwVer;
        public string GsmModuleFwVer
        {
            set
            {
                if (gsmModuleFwVer == value) return;
                gsmModuleFwVer = value;
                OnPropertyChanged("GsmModuleFwVer");
            }
            get { return gsmModuleFwVer; }
        }
        private string gsmIpAddress;
        /// <summary>
        /// Separate from IpAddress further down; this class never copies one into the other.
        /// </summary>
        public string GsmIpAddress
        {
            set
            {
                if (gsmIpAddress == value) return;
                gsmIpAddress = value;
                OnPropertyChanged("GsmIpAddress");
            }
            get { return gsmIpAddress; }
        }
        private int gsmTechnology;
        /// <summary>
        /// A raw int; no enum in this class names its values.
        /// </summary>
        public int GsmTechnology
        {
            set
            {
                if (gsmTechnology == value) return;
                gsmTechnology = value;
                OnPropertyChanged("GsmTechnology");
            }
            get { return gsmTechnology; }
        }

        // IP
        private string ipAddress;
        /// <summary>
        /// Address, netmask, gateway and DNS are kept as text exactly as written, with no parsing
        /// or format check.
        /// </summary>
        public string IpAddress
        {
            set
            {
                if (ipAddress == value) return;
                ipAddress = value;
                OnPropertyChanged("IpAddress");
            }
            get { return ipAddress; }
        }
        private string ipNetmask;
        public string IpNetmask
        {
            set
            {
                if (ipNetmask == value) return;
                ipNetmask = value;
                OnPropertyChanged("IpNetmask");
            }
            get { return ipNetmask; }
        }
        private string ipGw;
        public string IpGw
        {
            set
            {
                if (ipGw == value) return;
                ipGw = value;
                OnPropertyChanged("IpGw");
            }
            get { return ipGw; }
        }
        private string ipDns;
        public string IpDns
        {
            set
            {
                if (ipDns == value) return;
                ipDns = value;
                OnPropertyChanged("IpDns");
            }
            get { return ipDns; }
        }


        // system error flags       
        private string sysErrorFlags;
        /// <summary>
        /// Kept as a string rather than an int, so it is never combined with the SYS_ERROR_FLAGS
        /// enums in this class; a reader has to parse it before masking bits.
        /// </summary>
        public string SysErrorFlags
        {
            set
            {
                if (sysErrorFlags == value)
                {
                    sysErrorFlags = value;
                };
                sysErrorFlags = value;
                OnPropertyChanged("SysErrorFlags");
            }
            get { return sysErrorFlags; }
        }

        // I/O module
        private bool ioModule0State;
        /// <summary>
        /// Eight I/O module slots, numbered 0 to 7, each have three properties: a bool state here,
        /// and an int In and an int Out further down. They are separate fields rather than an
        /// array, so code that walks the slots must name each property, and adding a slot means
        /// adding all three.
        /// </summary>
        public bool IOModule0State
        {
            set
            {
                if (ioModule0State == value) return;
                ioModule0State = value;
                OnPropertyChanged("IOModule0State");
            }
            get { return ioModule0State; }
        }
        private bool ioModule1State;
        public bool IOModule1State
        {
            set
            {
                if (ioModule1State == value) return;
                ioModule1State = value;
                OnPropertyChanged("IOModule1State");
            }
            get { return ioModule1State; }
        }
        private bool ioModule2State;
        public bool IOModule2State
        {
            set
            {
                if (ioModule2State == value) return;
                ioModule2State = value;
                OnPropertyChanged("IOModule2State");
            }
            get { return ioModule2State; }
        }
        private bool ioModule3State;
        public bool IOModule3State
        {
            set
            {
                if (ioModule3State == value) return;
                ioModule3State = value;
                OnPropertyChanged("IOModule3State");
            }
            get { return ioModule3State; }
        }
        private bool ioModule4State;
        public bool IOModule4State
        {
            set
            {
                if (ioModule4State == value) return;
                ioModule4State = value;
                OnPropertyChanged("IOModule4State");
            }
            get { return ioModule4State; }
        }
        private bool ioModule5State;
        public bool IOModule5State
        {
            set
            {
                if (ioModule5State == value) return;
                ioModule5State = value;
                OnPropertyChanged("IOModule5State");
            }
            get { return ioModule5State; }
        }
        private bool ioModule6State;
        public bool IOModule6State
        {
            set
            {
                if (ioModule6State == value) return;
                ioModule6State = value;
                OnPropertyChanged("IOModule6State");
            }
            get { return ioModule6State; }
        }
        private bool ioModule7State;
        public bool IOModule7State
        {
            set
            {
                if (ioModule7State == value) return;
                ioModule7State = value;
                OnPropertyChanged("IOModule7State");
            }
            get { return ioModule7State; }
        }

        private int ioModule0In;
        /// <summary>
        /// Input values for slots 0 to 7, stored as raw ints with no decoding here.
        /// </summary>
        public int IOModule0In
        {
            set
            {
                if (ioModule0In == value) return;
                ioModule0In = value;
                OnPropertyChanged("IOModule0In");
            }
            get { return ioModule0In; }
        }
        private int ioModule1In;
        public int IOModule1In
        {
            set
            {
                if (ioModule1In == value) return;
                ioModule1In = value;
                OnPropertyChanged("IOModule1In");
            }
            get { return ioModule1In; }
        }
        private int ioModule2In;
        public int IOModule2In
        {
            set
            {
                if (ioModule2In == value) return;
                ioModule2In = value;
                OnPropertyChanged("IOModule2In");
            }
            get { return ioModule2In; }
        }
        private int ioModule3In;
        public int IOModule3In
        {
            set
            {
                if (ioModule3In == value) return;
                ioModule3In = value;
                OnPropertyChanged("IOModule3In");
            }
            get { return ioModule3In; }
        }
        private int ioModule4In;
        public int IOModule4In
        {
            set
            {
                if (ioModule4In == value) return;
                ioModule4In = value;
                OnPropertyChanged("IOModule4In");
            }
            get { return ioModule4In; }
        }
        private int ioModule5In;
        public int IOModule5In
        {
            set
            {
                if (ioModule5In == value) return;
                ioModule5In = value;
                OnPropertyChanged("IOModule5In");
            }
            get { return ioModule5In; }
        }
        private int ioModule6In;
        public int IOModule6In
        {
            set
            {
                if (ioModule6In == value) return;
                ioModule6In = value;
                OnPropertyChanged("IOModule6In");
            }
            get { return ioModule6In; }
        }
        private int ioModule7In;
        public int IOModule7In
        {
            set
            {
                if (ioModule7In == value) return;
                ioModule7In = value;
                OnPropertyChanged("IOModule7In");
            }
            get { return ioModule7In; }
        }

        private int ioModule0Out;
        /// <summary>
        /// Output values for the same slots. Like every setter here, it only stores the value and
        /// calls OnPropertyChanged.
        /// </summary>
        public int IOModule0Out
        {
            set
            {
                if (ioModule0Out == value) return;
                ioModule0Out = value;
                OnPropertyChanged("IOModule0Out");
            }
            get { return ioModule0Out; }
        }
        private int ioModule1Out;
        public int IOModule1Out
        {
            set
            {
                if (ioModule1Out == value) return;
                ioModule1Out = value;
                OnPropertyChanged("IOModule1Out");
            }
            get { return ioModule1Out; }
        }
        private int ioModule2Out;
        public int IOModule2Out
        {
            set
            {
                if (ioModule2Out == value) return;
                ioModule2Out = value;
                OnPropertyChanged("IOModule2Out");
            }
            get { return ioModule2Out; }
        }
        private int ioModule3Out;
        public int IOModule3Out
        {
            set
            {
                if (ioModule3Out == value) return;
                ioModule3Out = value;
                OnPropertyChanged("IOModule3Out");
            }
            get { return ioModule3Out; }
        }
        private int ioModule4Out;
        public int IOModule4Out
        {
            set
            {
                if (ioModule4Out == value) return;
                ioModule4Out = value;
                OnPropertyChanged("IOModule4Out");
            }
            get { return ioModule4Out; }
        }
        private int ioModule5Out;
        public int IOModule5Out
        {
            set
            {
                if (ioModule5Out == value) return;
                ioModule5Out = value;
                OnPropertyChanged("IOModule5Out");
            }
            get { return ioModule5Out; }
        }
        private int ioModule6Out;
        public int IOModule6Out
        {
            set
            {
                if (ioModule6Out == value) return;
                ioModule6Out = value;
                OnPropertyChanged("IOModule6Out");
            }
            get { return ioModule6Out; }
        }
        private int ioModule7Out;
        public int IOModule7Out
        {
            set
            {
                if (ioModule7Out == value) return;
                ioModule7Out = value;
                OnPropertyChanged("IOModule7Out");
            }
            get { return ioModule7Out; }
        }

        // Camera
        private bool camera0State;
        /// <summary>
        /// Eight camera flags, numbered 0 to 7 like the I/O slots, each a separate bool that starts
        /// false.
        /// </summary>
        public bool Camera0State
        {
            set
            {
                if (camera0State == value) return;
                camera0State = value;
                OnPropertyChanged("Camera0State");
            }
            get { return camera0State; }
        }
        private bool camera1State;
        public bool Camera1State
        {
            set
            {
                if (camera1State == value) return;
                camera1State = value;
                OnPropertyChanged("Camera1State");
            }
            get { return camera1State; }
        }
        private bool camera2State;
        public bool Camera2State
        {
            set
            {
                if (camera2State == value) return;
                camera2State = value;
                OnPropertyChanged("Camera2State");
            }
            get { return camera2State; }
        }
        private bool camera3State;
        public bool Camera3State
        {
            set
            {
                if (camera3State == value) return;
                camera3State = value;
                OnPropertyChanged("Camera3State");
            }
            get { return camera3State; }
        }
        private bool camera4State;
        public bool Camera4State
        {
            set
            {
                if (camera4State == value) return;
                camera4State = value;
                OnPropertyChanged("Camera4State");
            }
            get { return camera4State; }
        }
        private bool camera5State;
        public bool Camera5State
        {
            set
            {
                if (camera5State == value) return;
                camera5State = value;
                OnPropertyChanged("Camera5State");
            }
            get { return camera5State; }
        }
        private bool camera6State;
        public bool Camera6State
        {
            set
            {
                if (camera6State == value) return;
                camera6State = value;
                OnPropertyChanged("Camera6State");
            }
            get { return camera6State; }
        }
        private bool camera7State;
        /// <summary>
        /// Last of the eight camera flags; Camera0State to Camera7State all follow the same
        /// compare, store and notify steps.
        /// </summary>
        public bool Camera7State
        {
            set
            {
                if (camera7State == value) return;
                camera7State = value;
                OnPropertyChanged("Camera7State");
            }
            get { return camera7State; }
        }
    }
}
