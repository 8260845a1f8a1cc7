/*
 * Collects fixed path strings: settings and schema under /cfg, status and command entries under
 * /proc, and logs under /log, plus voice, firmware, license and event files elsewhere. Being
 * const, each value is copied into calling assemblies at build time, so changing one means
 * rebuilding those callers. Every constant but MonitorFilename begins with "/". Logs and
 * UserMessages also end with it, so a file name can be appended directly.
 */
using System;

namespace CentralModelLib.Repository
{
    public static class FileSystemDefs
    {
        public const String CfgFileName = "/cfg/settings.xml";
        public const String CfgNewFileName = "/cfg/settings.xmn";
        public const String DeviceInfoFileName = "/proc/hwinfo.xml";
        public const String CfgSchemeFileName = "/cfg/settings.xsd";
        public const String MonitorPath = "/proc/monitor";
        public const String TimePath = "/proc/time";
        /// <summary>
        /// MonitorFilename is the last segment of MonitorPath, without the leading slash.
        /// </summary>
        public const String MonitorFilename = "monitor";
        public const String UserMessages = "/usr/voice/";
        public const String HwSetup = "/proc/hwsetup.xml";

        public const String Logs = "/log/";
        public const String LogsLock = "/log/.lock";
        public const String RemoteFwPackage = "/upgrade.lnx";        
        public const String RemoteModuleFwPackage = "/fw/ln_app_module.bin";
        public const String RemoteModuleFwPackageAck = "/proc/quectel";
        /// <summary>
        /// Reading and writing the license use different paths, /proc versus /lic.
        /// </summary>
        public const String LicenseRead = "/proc/license.lic";
        public const String LicenceWrite = "/lic/license.lic";
        public const String NewPassword = "/proc/setpwd";
        public const String Camera = "/proc/camera";
        public const String Delimiter = "/";
        public const String IOModuleOutputsFile = "/proc/io_outputs";
        public const String IOModuleSettingsFile = "/cfg/io_module_settings.xml";
        public const String IOModuleEventsFile = "/usr/io_events.luc";
        public const String BusLogsFile = "/proc/lnbus";
        public const String NotificationsSettingsFile = "/cfg/notifications_settings.xml";
        public const String NotificationsEventsFile = "/usr/notif.luc";
        public const String ShellFile = "/proc/shell";
        public const String BusCheck = "/proc/bus_check";
        public const String FsInfo = "/proc/fsinfo";
        public const String Meminfo = "/proc/meminfo";
        public const String Netstat = "/proc/netstat";
        public const String Ps = "/proc/ps";
    }
}
