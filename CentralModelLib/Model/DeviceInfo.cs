/*
 * Holds identity and state values for a device: firmware version, scheme CRC, serial number,
 * times, hardware and module details, and password fields. The constructor gives every member a
 * starting value, mostly empty strings, zero or an unknown unit type, and the properties simply
 * store and return them. Members with internal setters can be changed only from inside this
 * assembly.
 */
using System;
using pclibCS;
using System.Windows;
using luaLibCS;

namespace CentralModelLib.Model
{
    public class DeviceInfo
    {
        private pclibCS.External.ELnVersion _fwVersion;
        private uint _crc;
        private string _SerialNumber;
        private DateTime? _ActualDeviceTime;
        private string _fwBuildAt;
        private string _GitHash;
        private string _voiceMenuLanguage;
        
        public pclibCS.External.ELnVersion FwVersion
        {
            get
            {
                return _fwVersion;
            }
            set
            {
                _fwVersion = value;
            }
        }

        public uint SchemeCrc
        {
            get
            {
                return _crc;
            }
            set
            {
                _crc = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
            set
            {
                _SerialNumber = value;
            }
        }

        public DateTime? ActualDeviceTime
        {
            get
            {
                return _ActualDeviceTime;
            }
            set
            {
                _ActualDeviceTime = value;
            }
        }

        public string FwBuildAt
        {
            get
            {
                return _fwBuildAt;
            }
            set
            {
                _fwBuildAt = value;
            }
        }

        public string GitHash
        {
            get
            {
                return _GitHash;
            }
            set
            {
                _GitHash = value;
            }
        }
        public string VoiceMenuLanguage
        {
            get
            {
                return _voiceMenuLanguage;
            }
            set
            {
                _voiceMenuLanguage = value;
            }
        }
        public string HwVersion { get; set; }
        public DateTime? DeviceTime { get; set; }
        public string NewPassword { get; set; }
        public string CurrentPassword { get; set; }

        public pclibCS.CentralUnitType UnitType { get; internal set; }
        public int ScriptVersion { get; internal set; }
        public string MacAddress { get; internal set; }
        public string ModuleAppFwVersion { get; internal set; }
        public bool IsExtDataUnit { get; internal set; }
        public string ExtDataUnitHwVersion { get; internal set; }
        public int ExtDataUnitType { get; internal set; }
        public int ExtLineUnitType { get; internal set; }

        /// <summary>
        /// When disableInitScriptVersion is true, ScriptVersion starts at 0 and
        /// GetScriptBaseVersion from luaLibCS.External is not called; otherwise ScriptVersion takes
        /// that call's result.
        /// </summary>
        public DeviceInfo(bool disableInitScriptVersion)
        {
            _fwVersion = new pclibCS.External.ELnVersion();

            _SerialNumber = "";
            // Both times, MacAddress and ModuleAppFwVersion start as null, unlike the other string
            // fields, which start as empty strings, so readers must allow null for these.
            _ActualDeviceTime = null;
            _fwBuildAt = "";
            _GitHash = "";
            _voiceMenuLanguage = "en";
            DeviceTime = null;
            NewPassword = "";
            CurrentPassword = "";

            HwVersion = "1.0";
            UnitType = CentralUnitType.CENTRAL_HW_UNKNOWN;
            if (disableInitScriptVersion)
            {
                ScriptVersion = 0;
            }
            else
            {
                ScriptVersion = luaLibCS.External.GetScriptBaseVersion();
            }
            MacAddress = null;
            ModuleAppFwVersion = null;
            IsExtDataUnit = false;
            ExtDataUnitHwVersion = "";
            ExtDataUnitType = 0;
            ExtLineUnitType = 0;
        }
    }
}
