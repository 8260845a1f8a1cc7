/*
 * Keeps a RealTimeData snapshot of one device's monitor values, filled by parsing "KEY=VALUE"
 * lines from a local file named "monitor" or "monitor_<serial>". LoadFromDevice runs a Sequence
 * whose RecvFile transaction copies the device's /proc/monitor into that file. loadFromDeviceDone
 * then parses and deletes it, turns on the FileSystemWatcher and reports through Done and
 * OnRepoChanged. After that, each write to a matching file calls onFileChanged, which moves to
 * Dispatcher, checks the serial part of the name, and parses and deletes the file. Dispatcher must
 * be set before the watcher raises events, and Reset turns the watcher off again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using NLog;
using AppLib.Settings;

using System.Windows.Threading;
using pclibCS.Protocol;
using pclibCS.Protocol.Transactions;
using AppLib;
using CentralModelLib.Model.RealTime;
using SharedStrings;
using Telerik.Windows.Zip;

namespace CentralModelLib.Repository
{
    /// <summary>
    /// Data is the only store of parsed values; a parse updates the same RealTimeData object in
    /// place and never replaces it.
    /// </summary>
    public class RealTimeDataRepository : RepositoryBase
    {
        #region Fields (6) 

        /// <summary>
        /// Prefix of per-module keys; the one character right after it is read as the module
        /// number, e.g. "IO_MODULE3_STATE" gives module 3.
        /// </summary>
        private const string IO_MODULE = "IO_MODULE";
        private const string CAMERA = "CAMERA";
        public const int IO_MODULES_COUNT = 8;
        public const int IO_PORTS_COUNT = 4;

        /// <summary>
        /// Watches the monitor file's directory for LastWrite changes; it stays disabled until the
        /// first load from the device finishes.
        /// </summary>
        private readonly FileSystemWatcher watcher;
        public string SerialNr;

        /// <summary>
        /// Optional callback, invoked right after a GSM_MODULE_FW_VER line has been parsed; the
        /// null-conditional call allows it to be left unset.
        /// </summary>
        public RealTimeDataRepository.ModuleFwVersionUpdated _moduleFwVersionUpdated;


        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// A null serial becomes an empty string, so the monitor file is plain "monitor" and only
        /// names without an underscore part match it later.
        /// </summary>
        public RealTimeDataRepository(string serialNr = null, ModuleType defaultModuleType = ModuleType.Unknown)
            : base()
        {
            IsInitialized = false;
            SerialNr = serialNr!=null? serialNr : string.Empty;
            Data = new RealTimeData();
            ModuleType = defaultModuleType;
            
            FileInfo monitorFile = GetMonitorFile(serialNr);
            watcher = new FileSystemWatcher(monitorFile.DirectoryName);
            // Both branches give the file name plus "*", so "monitor_12" also matches
            // "monitor_123"; onFileChanged drops such files by comparing the extracted serial
            // number.
            watcher.Filter = monitorFile.Name == "monitor" ? monitorFile.Name + "*" : monitorFile.Name + "*";
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            watcher.Changed += new FileSystemEventHandler(onFileChanged);
            // SerialNr is already set here, so leftovers for this serial (or all "monitor_*" files
            // when it is empty) are cleared at construction.
            RemoveAllOrphanFiles(monitorFile.DirectoryName);
        }
        #endregion Constructors 

        #region Properties (3) 

        public RealTimeData Data { get; private set; }
        /// <summary>
        /// Set to true only at the end of loadFromDeviceDone, after both completion callbacks have
        /// run, whether or not the load succeeded.
        /// </summary>
        public bool IsInitialized { get; set; }
        public pclibCS.ILnDispatcher Dispatcher { get; set; }
        public ModuleType ModuleType { get; private set; }
        #endregion Properties 

        #region Methods (5) 

        // Public Methods (4) 

        public override void LoadFromDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            // Passes the current SerialNr back in, so the monitor file name stays the same as the
            // one the watcher filters on.
            LoadFromDevice(doneAction, SerialNr);
        }
        public void LoadFromDevice(EventHandler<RepositoryResultEventArgs> doneAction, string serialNr = null)
        {
            // Overwrites the stored serial; a null argument makes it empty and the download then
            // targets the plain "monitor" file.
            SerialNr = serialNr != null ? serialNr : string.Empty;
            SetDoneAction(doneAction);
            Sequence seq = new Sequence(doneCb: loadFromDeviceDone);
            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;
            FileInfo monitorFile = GetMonitorFile(serialNr);
            // The device's /proc/monitor is downloaded into the same local path the watcher
            // observes, so the received file is parsed in loadFromDeviceDone.
            seq.Add(new RecvFile("/proc/monitor", monitorFile.FullName));
            seq.BusyString = SharedStrings.Resources.DeviceInfoLoadingBusyString;
            seq.Start();
        }

        /// <summary>
        /// Builds the local path under the application's config directory; a null, empty or
        /// whitespace serial gives "monitor", otherwise e.g. "monitor_123".
        /// </summary>
        private static FileInfo GetMonitorFile(String serialNr)
        {
            string monitorFile = "monitor";
            if (!string.IsNullOrWhiteSpace(serialNr))
                monitorFile = monitorFile + "_" + serialNr;
            return new FileInfo(Path.Combine(CommonSettings.ProgramConfigCompanyAndProductAndAppPath, monitorFile));
        }

        public override void SaveToDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
        }

        public override bool SaveToFile(string fileName)
        {
            return true;
        }

        public override bool LoadFromFile(string fileName)
        {
            return true;
        }

        public override void Reset()
        {
            // Events are switched off before listeners are notified, so no file change is parsed
            // during or after the reset until the next load re-enables the watcher.
            watcher.EnableRaisingEvents = false;
            OnRepoChanged(new RepositoryResultEventArgs() { Success = true });
            base.Reset();
        }

        // Private Methods (7) 

        private void loadFromDeviceDone(TransactionCollBase coll)
        {
            // The sequence holds one transaction, the RecvFile added in LoadFromDevice, so index 0
            // is that download.
            var seq = (Sequence)coll;

            RepositoryResultEventArgs args;

            if (coll.Success)
            {
                var localPath = ((RecvFile)seq.Transactions[0]).LocalPath;
                // Parsing happens only on success; a failed download leaves Data as it was.
                ParseMonitorFile(localPath);
                try
                {
                    // The received file is removed after parsing so a later write to that name is
                    // a new event for the watcher.
                    FileDelete(localPath);
                }
                catch (Exception e)
                {
                    _logger.Error("delete file \"" + localPath + "\" failed: " + e.Message);
                }
            }


            // Enabled on both success and failure, so device-side writes are picked up even after
            // a failed initial load.
            watcher.EnableRaisingEvents = true;


            // Success mirrors the download's error flag; DisconnectedByHost is true only when the
            // error came from the network.
            args = new RepositoryResultEventArgs()
            {
                Success = !seq.Transactions[0].Error,
                DisconnectedByHost = (seq.Transactions[0].ErrorSource == TransactionErrorSourceType.Network),
            };
            args.Info = "Realtime data was " + (args.Success ? string.Empty : "not ") + "loaded.";
            Done(args);
            OnRepoChanged(args);
            IsInitialized = true;
        }


        /// <summary>
        /// Splits at the first '=' only, so "A=B=C" gives key "A" and value "B=C"; a line without
        /// '=' returns false and is skipped by the caller. Neither part is trimmed.
        /// </summary>
        private static bool parseLine(string line, out string key, out string value)
        {

            key = value = null;
            string[] parts = line.Split(new char[] { '=' }, 2);
            if (parts.Count() != 2)
            {
                return false;
            }
            key = parts[0];
            value = parts[1];
            return true;
        }

        /// <summary>
        /// Remove all old incorrectly monitor files
        /// </summary>
        /// <returns></returns>
        private int RemoveOrphanFiles(string monitorDirectoryPath)
        {
            // With an empty SerialNr the pattern becomes "monitor_*" and matches every serial's
            // file. Each failed delete is skipped, and a failing directory listing gives 0.
            string fileName = "monitor_" + SerialNr + "*";
            int deletedFilesCount = 0;
            try
            {
                foreach (var file in Directory.GetFiles(monitorDirectoryPath, fileName))
                {
                    try
                    {
                        File.Delete(file);
                        deletedFilesCount++;
                    }
                    catch { }
                }
            }
            catch { }
            return deletedFilesCount;
        }

        /// <summary>
        /// Remove all incorrectly monitor files created by another processes
        /// </summary>
        /// <returns>counts of removed orphan files</returns>
        private int RemoveAllOrphanFiles(string directoryName, string executingAssemblyName=null)
        {
            // The last folder of the monitor directory is used as the process name; if the lookup
            // throws, or more than one such process runs, nothing is deleted and 0 is returned.
            Process[] p = null;
            if (String.IsNullOrEmpty(executingAssemblyName))
                executingAssemblyName = Path.GetFileName(directoryName);
            try
            {
                p = Process.GetProcessesByName(executingAssemblyName);
            }
            catch { }
            if (p == null || p.Length > 1) // application is running from another process
                return 0;
            return RemoveOrphanFiles(directoryName);
        }

        /// <summary>
        /// Runs on a watcher thread; the work is queued to Dispatcher, so Data and listeners are
        /// touched there and a null Dispatcher throws here.
        /// </summary>
        private void onFileChanged(object source, FileSystemEventArgs e)
        {
            if (e == null)
                return;

            Dispatcher.BeginInvoke(this, new Action(() =>
                {
                    // A file like "monitor_123" yields "123"; "monitor" yields an empty string,
                    // which matches only when SerialNr is empty.
                    if (ExtractSerialNum(e.Name) == SerialNr)
                    {
                        _logger.Debug("found monitor file \"" + e.Name + "\"");

                        // One write can raise several LastWrite events; once the first handler has
                        // deleted the file, later ones take the not-found branch and log an error.
                        if (File.Exists(e.FullPath))
                        {
                            // An empty file is not parsed but is still deleted below.
                            if (new System.IO.FileInfo(e.FullPath).Length > 0)
                                ParseMonitorFile(e.FullPath);
                            try
                            {
                                FileDelete(e.FullPath);
                            }
                            catch (Exception fileException)
                            {
                                _logger.Error("delete monitor file \"" + e.Name + "\" failed: " + fileException.Message);
                            }

                            // After the current file, any remaining "monitor_<serial>*" files in
                            // the same directory are also cleared and counted.
                            int deletedOldFilesCount = RemoveOrphanFiles(Directory.GetParent(e.FullPath).FullName);
                            if (deletedOldFilesCount > 0)
                                _logger.Debug(String.Format("removed {0} old monitor files", deletedOldFilesCount));
                        }
                        else
                        {
                            _logger.Error("monitor file \"" + e.Name + "\" not found");
                            return;
                        }

                    }
                    else
                    {
                        _logger.Debug("ignore monitor file \"" + e.Name + "\"");
                    }

                }),null);
        }

        /// <summary>
        /// Returns the text between the first and second underscore, e.g. "monitor_12_a" gives
        /// "12"; a name without '_' gives an empty string.
        /// </summary>
        private string ExtractSerialNum(string fileName)
        {
            string [] stringParts = fileName.Split(new char [] {'_'});
            if (stringParts.Length <= 1)
                return String.Empty;
            return stringParts[1];
        }

        /// <summary>
        /// Any delete failure is swallowed here, so the callers' catch blocks only see errors from
        /// File.Exists.
        /// </summary>
        private void FileDelete(string fpFileName)
        {
            if (File.Exists(fpFileName))
            {
                try
                {
                    File.Delete(fpFileName);
                }
                catch { }
            }
        }

        /// <summary>
        /// The low 16 bits give the first line's state and the high 16 bits the second: "65539"
        /// (0x00010003) gives (3, 1). A negative or non-numeric value throws and ends the whole
        /// parse.
        /// </summary>
        private (int, int) GetLinesState(string valueState)
        {
            uint bothStates = uint.Parse(valueState);
            // the first two bytes contain the value for the first line
            int extlState = (int) (bothStates & 0xFFFF); //pierwsze dwa bajty zawieraja wartosc dla pierwszej linii
            // shifting by two bytes leaves the second line's value in the two lowest bytes
            int extl2State = (int) (bothStates >> 16); //przesuwam o dw bajty i uzyskuje wart dla drugiej linii na dw najmlodszych bajtach

            return (extlState, extl2State);
        }

        /// <summary>
        /// Values are applied line by line as they are read; any exception (bad number, missing
        /// property) is caught once at the end, so lines before it stay applied and the rest of the
        /// file is skipped.
        /// </summary>
        private void ParseMonitorFile(string fileName)
        {
            try
            {
                _logger.Debug("parse incoming \"" + Path.GetFileName(fileName) + "\"");
                if (!File.Exists(fileName))
                {
                    _logger.Error("monitor file not found: \"" + Path.GetFileName(fileName) + "\"");
                    // A missing file clears only the IP address and core state; all other fields
                    // keep their previous values.
                    Data.IpAddress = string.Empty;
                    Data.CoreState = 0;
                }
                else
                {
                    // Opened read-only with FileShare.Read, so other readers can open the file
                    // while it is parsed.
                    FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    using (StreamReader srReader = new StreamReader(fileStream))
                    {
                        string line;
                        while ((line = srReader.ReadLine()) != null)
                        {
                            string key, value;
                            if (!parseLine(line, out key, out value))
                            {
                                continue;
                            }

                            if (key.StartsWith(IO_MODULE))
                            {
                                // Only one character is read as the number, so "IO_MODULE12_..."
                                // gives module 1; a non-digit there throws and ends the parse.
                                int moduleNr = int.Parse(new string(new char[] {key[IO_MODULE.Length]}));
                                // STATE is tested before INPUTS and OUTPUTS, so a key containing
                                // several of these words sets only the state.
                                if (key.Contains("STATE"))
                                {
                                    // The property is found by name, e.g. "IOModule3State"; a
                                    // number with no such property makes GetProperty return null
                                    // and SetValue throw, ending the parse. State is true only for
                                    // the value 1.
                                    Data.GetType().GetProperty("IOModule" + moduleNr + "State")
                                        .SetValue(Data, int.Parse(value) == 1);
                                }
                                else if (key.Contains("INPUTS"))
                                {
                                    Data.GetType().GetProperty("IOModule" + moduleNr + "In")
                                        .SetValue(Data, int.Parse(value));
                                }
                                else if (key.Contains("OUTPUTS"))
                                {
                                    Data.GetType().GetProperty("IOModule" + moduleNr + "Out")
                                        .SetValue(Data, int.Parse(value));
                                }
                            }
                            else if (key.StartsWith(CAMERA))
                            {
                                // Same single-character numbering as the IO modules, mapped to
                                // "Camera<n>State"; camera keys without "STATE" are ignored.
                                int cameraNr = int.Parse(new string(new char[] { key[CAMERA.Length] }));
                                if (key.Contains("STATE"))
                                {
                                    Data.GetType().GetProperty("Camera" + cameraNr + "State")
                                        .SetValue(Data, int.Parse(value) == 1);
                                }
                            }
                            else
                            {
                                // Keys not listed here are ignored without logging.
                                switch (key)
                                {
                                    case "CORE_STATE":
                                        Data.CoreState = int.Parse(value);
                                        break;
                                    case "FS_FREE_SPACE":
                                        Data.FsFreeSpace = int.Parse(value);
                                        break;
                                    case "FS_USED_SPACE":
                                        Data.FsUsedSpace = int.Parse(value);
                                        break;
                                    case "FS_TOTAL_SPACE":
                                        Data.FsTotalSpace = int.Parse(value);
                                        break;
                                    case "EXT_LINE_TYPE":
                                        Data.ExtlType = int.Parse(value);
                                        // The raw line type is cast to ModuleType, and listeners
                                        // are notified at once, during parsing and before the
                                        // remaining lines are read.
                                        ModuleType = (ModuleType)Data.ExtlType;
                                        OnRepoChanged(new RepositoryResultEventArgs() { Success = true });
                                        break;
                                    case "EXT_LINE_CAPABILITIES":
                                        Data.ExtlCapabilities = int.Parse(value);
                                        break;
                                    case "EXT_LINE_STATE":
                                        (Data.ExtlState, Data.Extl2State) = GetLinesState(value);
                                        break;
                                    case "EXT_LINE_STATE_EX":
                                        (Data.ExtlStateEx, Data.Extl2StateEx) = GetLinesState(value);
                                        break;
                                    case "GSM_OPERATOR_NAME":
                                        Data.GsmOperator = value;
                                        break;
                                    case "GSM_OPERATOR_ID":
                                        Data.GsmOperatorId = value;
                                        break;
                                    case "GSM_IMSI":
                                        Data.GsmImsi = value;
                                        break;
                                    case "GSM_IMEI":
                                        Data.GsmImei = value;
                                        break;
                                    case "GSM_ICCID":
                                        Data.GsmIccid = value;
                                        break;
                                    case "GSM_SIGNAL":
                                        Data.GsmSignal = int.Parse(value);
                                        break;
                                    case "GSM_SIM_LOCK":
                                        // Only the exact text "1" locks; any other value,
                                        // including "true", sets false.
                                        if (value == "1") { Data.GsmSimLock = true; }
                                        else { Data.GsmSimLock= false; }
                                        break;
                                    case "GSM_IP_ADDR":
                                        Data.GsmIpAddress = value;
                                        break;
                                    case "GSM_MODULE_MANUF":
                                        Data.GsmModuleManuf = value;
                                        break;
                                    case "GSM_MODULE_TYPE":
                                        Data.GsmModuleType = value;
                                        break;
                                    case "GSM_MODULE_FW_VER":
                                        // A value like "A B" gives firmware "A" and application
                                        // firmware "B"; words after the second are dropped, and a
                                        // single word leaves the application version empty.
                                        var tmp=value.Split(' ');
                                        Data.GsmModuleAppFwVer = (tmp.Length > 1) ? tmp[1] : string.Empty;
                                        Data.GsmModuleFwVer = tmp[0];
                                        _moduleFwVersionUpdated?.Invoke();
                                        break;
                                    case "GSM_ACCESS_TECHNOLOGY":
                                        int tech = -1;
                                        // TryParse sets tech to 0 when the text is not a number,
                                        // so a bad value stores 0 instead of ending the parse.
                                        Int32.TryParse(value, out tech);
                                        Data.GsmTechnology = tech;
                                        break;
                                    case "PWR_BATT_VOLTAGE":
                                        Data.PwrBattVoltage = int.Parse(value);
                                        break;
                                    case "PWR_BATT_CAPACITY":
                                        Data.PwrBattCapacity = int.Parse(value);
                                        break;
                                    case "PWR_BATT_UPTIME_MIN":
                                        Data.PwrBattAge = int.Parse(value);
                                        break;
                                    case "PWR_IN_OUT_CURRENT":
                                        Data.PwrBattCurrent = int.Parse(value);
                                        break;
                                    case "PWR_IN_OUT_TIME_EST":
                                        Data.PwrBattTimeEst = int.Parse(value);
                                        break;
                                    case "BATTERY_STATE":
                                        Data.PwrBattState = int.Parse(value);
                                        break;
                                    case "VOIP_NET_IPADDR":
                                        Data.IpAddress = value;
                                        break;
                                    case "VOIP_NET_NETMASK":
                                        Data.IpNetmask = value;
                                        break;
                                    case "VOIP_NET_GW":
                                        Data.IpGw = value;
                                        break;
                                    case "VOIP_NET_DNS":
                                        Data.IpDns = value;
                                        break;
                                    case "SYS_ERROR_FLAGS":
                                        Data.SysErrorFlags = value;
                                        break;

                                } //switch
                            } //else


                        }
                        // Closing the reader also closes the underlying stream, so the later
                        // fileStream.Close has nothing left to release.
                        srReader.Close();
                    } //using 
                    fileStream.Close();
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text; the file is not deleted here, as deletion is left
                // to the callers.
                _logger.Error("realtimeDataRepository parse monitor file error: {0} ", ex.ToString());
            }

        }
        #endregion Methods 
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        public delegate void ModuleFwVersionUpdated();
    }
}
