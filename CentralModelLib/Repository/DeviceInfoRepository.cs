/*
 * Reads device details from a connected unit and keeps them in one DeviceInfo object. It also
 * writes the device time, the password hash and a restart command back to the unit. Each device
 * operation stores the caller's done handler, builds a Sequence of file transfers aimed at
 * TargetId over TargetTunnel, and finishes in a callback that calls Done. The hardware info XML is
 * parsed into DeviceInfo, and each field raises PropertyChanged under its name. Every operation
 * keeps its file in the shared tmpFileHelper field, so only one should run at a time.
 */
using AppLib;
using CentralModelLib.Model;
using pclibCS.External;
using pclibCS.Protocol;
using pclibCS.Protocol.Transactions;
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;

namespace CentralModelLib.Repository
{

    /// <summary>
    /// Collects conversion changes; AnyChanges is true once Changes holds at least one entry.
    /// </summary>
    public class ConfigurationConversionReport
    {
        public Boolean AnyChanges
        {
            get { return Changes.Count > 0; }
        }

        public System.Collections.Generic.IList<ConfigurationConversionChange> Changes { get; private set; }

        public ConfigurationConversionReport()
        {
            Changes = new System.Collections.Generic.List<ConfigurationConversionChange>();
        }

    }

    /// <summary>
    /// Type and Message have internal setters, so only code inside this assembly fills them in.
    /// </summary>
    public class ConfigurationConversionChange
    {
        public ConfigurationConversionType Type { get; internal set; }
        public String Message { get; internal set; }
    }



    public class DeviceInfoRepository : RepositoryBase
    {
        private DeviceInfo _deviceInfo;
        /// <summary>
        /// Every operation reassigns this field, and its completion callback reads or deletes
        /// whatever the field points to at that moment. A second operation started before the first
        /// finishes would swap the file under the first callback.
        /// </summary>
        private FileInfo tmpFileHelper;
        private const String CENTRAL_UNIT = "CentralUnit";

        private const String SERIAL_NUMBER = "sn";
        private const String FW_VERSION = "fw_version";
        private const String FW_BUILD_AT = "fw_build_at";
        private const String MODULE_FW_VERSION = "CellularVersion";
        private const String VM_LANG = "vm_lang";
        private const String VM_CRC = "vm_crc";
        private const String HW_VERSION = "hw_version";
        private const String GIT_HASH = "git_hash";
        private const String SCRIPT_VERSION = "script_version";
        private const String MAC_ADDRESS = "mac_address";

        private const String EXT_LINE_UNIT = "ExtLineUnit";
        private const String EXT_DATA_UNIT = "ExtDataUnit";

        private const String TYPE = "type";

        private const String RESTART_LINE = "restart 1\n";

        public const Int32 LN_HW_TYPE_NONE = 0;
        public const Int32 LN_HW_TYPE_PSTN = 20;
        public const Int32 LN_HW_TYPE_TELIT_xE910_FAMILY = 21;
        public const Int32 LN_HW_TYPE_VOIP = 22;
        public const Int32 LN_HW_TYPE_QUECTEL_EG25 = 23;

        public const Int32 EXT_DATA_UNIT_TYPE_ETH = 31;
        public const Int32 EXT_DATA_UNIT_TYPE_RS232 = 30;

        /// <summary>
        /// Name of the child element of the hwinfo root that holds the main unit's attributes.
        /// </summary>
        private String _unitString;

        public DeviceInfo DeviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action SuccessfullyRestarted;

        /// <summary>
        /// A null unitString falls back to "CentralUnit". DeviceInfo is created here once and is
        /// then filled in place by every load.
        /// </summary>
        public DeviceInfoRepository(String unitString, pclibCS.CentralUnitType unitType, Boolean disableScripts = false)
        {
            _unitString = (unitString == null) ? CENTRAL_UNIT : unitString;
            _deviceInfo = new DeviceInfo(disableScripts);
            _deviceInfo.UnitType = unitType;
        }


        /// <summary>
        /// The transactions are added in the order hwinfo, time, CRC. LoadedFromDeviceDone finds
        /// them by the indices 0, 1 and 2, so the order must be kept.
        /// </summary>
        public override void LoadFromDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            SetDoneAction(doneAction);

            Sequence seq = new Sequence(true, LoadedFromDeviceDone, null, null, null);
            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;

            tmpFileHelper = new FileInfo(Path.GetTempFileName()) { Attributes = FileAttributes.Temporary };
            seq.Add(new pclibCS.Protocol.Transactions.RecvFile("/proc/hwinfo.xml", tmpFileHelper.FullName));

            // tmpFileHelper is overwritten here, so it ends up naming the time file. The hwinfo
            // temp file is reached only through transaction 0's LocalPath.
            tmpFileHelper = new FileInfo(Path.GetTempFileName()) { Attributes = FileAttributes.Temporary };
            seq.Add(new pclibCS.Protocol.Transactions.RecvFile("/proc/time", tmpFileHelper.FullName));

            seq.Add(new pclibCS.Protocol.Transactions.FileCRC("/cfg/settings.xsd"));

            seq.BusyString = SharedStrings.Resources.DeviceInfoLoadingBusyString;
            seq.Start();
        }

        /// <summary>
        /// Builds the result from the three transactions. Success depends only on hwinfo (0) and
        /// time (1), and the CRC result (2) never affects it. DisconnectedByHost is set if either
        /// of the first two ended because the host disconnected.
        /// </summary>
        private void LoadedFromDeviceDone(TransactionCollBase coll)
        {
            Sequence seq = (Sequence)coll;
            DeviceInfoRepositoryResultEventArgs rArgs = null;
            string invalid = null;

            try
            {
                // A failed hwinfo transfer skips parsing without throwing, and Success later comes
                // out false. Only a file that loads but lacks the unit element takes the "LIP"
                // path.
                if (!seq.Transactions[0].Error && !ParseHwInfoFromFile(((pclibCS.Protocol.Transactions.FileTran)seq.Transactions[0]).LocalPath))
                {
                    invalid = "LIP";
                    throw new Exception();
                }

                // The schema CRC is stored even when other transfers failed.
                if (!seq.Transactions[2].Error)
                {
                    _deviceInfo.SchemeCrc = ((FileCRC)seq.Transactions[2]).Crc;
                    OnPropertyChanged("SchemeCRC");
                }

                if (!seq.Transactions[1].Error)
                {
                    FileInfo t = tmpFileHelper;
                    if (t.Exists)
                    {
                        using (StreamReader reader = t.OpenText())
                        {
                            double x = 0;
                            // The file holds seconds since the Unix epoch, so "86400" becomes
                            // 1970-01-02 00:00 UTC. Text that does not parse leaves the previous
                            // time unchanged.
                            if (double.TryParse(reader.ReadToEnd(), out x))
                            {
                                _deviceInfo.ActualDeviceTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(x);

                            }
                        }
                        t.Delete();
                    }
                    else
                    {
                        // A missing time file clears the time, which is different from unparsable
                        // text.
                        _deviceInfo.ActualDeviceTime = null;
                    }
                }

                rArgs = new DeviceInfoRepositoryResultEventArgs() { HwInfoFileName = ((pclibCS.Protocol.Transactions.RecvFile)seq.Transactions[0]).LocalPath, Success = !seq.Transactions[0].Error && !seq.Transactions[1].Error, DisconnectedByHost = ((seq.Transactions[0].ErrorSource == TransactionErrorSourceType.DisconnectedByHost) || (seq.Transactions[1].ErrorSource == TransactionErrorSourceType.DisconnectedByHost)) };
                rArgs.Info = "Device info was " + ((rArgs.Success) ? String.Empty : "not ") + "loaded.";
            }
            catch
            {
                // Any exception raised while parsing lands here, such as bad XML or a non-numeric
                // script_version. Info carries the "LIP" marker when the unit element was missing,
                // and the generic message otherwise.
                rArgs = new DeviceInfoRepositoryResultEventArgs() { Success = false, Info = (invalid == null) ? "Device info was not loaded (invalid incoming file)." : invalid, DisconnectedByHost = ((seq.Transactions[0].ErrorSource == TransactionErrorSourceType.DisconnectedByHost) || (seq.Transactions[1].ErrorSource == TransactionErrorSourceType.DisconnectedByHost)) };
            }

            // Listeners see the change before the done handler runs. The temp files are deleted
            // only after both have been called.
            OnRepoChanged(rArgs);
            Done(rArgs);

            try
            {
                // Both temp files are deleted whatever the transfers' results (the time file may be
                // gone already). Delete failures are ignored, so the result already sent stands.
                File.Delete(((pclibCS.Protocol.Transactions.RecvFile)seq.Transactions[0]).LocalPath);
                File.Delete(((pclibCS.Protocol.Transactions.RecvFile)seq.Transactions[1]).LocalPath);
            }
            catch { }
        }

        private String parseSingleParam(XAttribute attribute, String Defaultvalue)
        {
            return (attribute == null) ? Defaultvalue : attribute.Value;
        }

        /// <summary>
        /// Returns false only when the unit element is missing. Other problems throw to the caller.
        /// The file is loaded again for each of the three elements it reads.
        /// </summary>
        private Boolean ParseHwInfoFromFile(String fileName)
        {
            XElement unit = XElement.Load(fileName).Element(_unitString);
            if (unit == null) 
                return false;
           
            _deviceInfo.SerialNumber = parseSingleParam(unit.Attribute(SERIAL_NUMBER), "-");
            OnPropertyChanged("SerialNumber");
            try
            {
                // fw_version must have at least five dot-separated byte values, so "1.2.3.4.5"
                // gives ELnVersion(1,2,3,4,5). A missing attribute, fewer parts, or a value above
                // 255 falls back to 0.0.0.0.0.
                string[] parsed = unit.Attribute(FW_VERSION).Value.Split('.');
                _deviceInfo.FwVersion = new ELnVersion(byte.Parse(parsed[0]), byte.Parse(parsed[1]), byte.Parse(parsed[2]), byte.Parse(parsed[3]), byte.Parse(parsed[4]));
            }
            catch
            {
                _deviceInfo.FwVersion = new ELnVersion(0, 0, 0, 0, 0);
            }
            OnPropertyChanged("FwVersion");
            _deviceInfo.VoiceMenuLanguage = parseSingleParam(unit.Attribute(VM_LANG), "-");
            OnPropertyChanged("VoiceMenuLanguage");
            _deviceInfo.HwVersion = parseSingleParam(unit.Attribute(HW_VERSION), "1.0");
            OnPropertyChanged("HwVersion");
            _deviceInfo.GitHash = parseSingleParam(unit.Attribute(GIT_HASH), "-");
            OnPropertyChanged("GitHash");
            _deviceInfo.FwBuildAt = parseSingleParam(unit.Attribute(FW_BUILD_AT), "-");
            OnPropertyChanged("FwBuildAt");
            // An absent script_version becomes -1, but a present non-numeric value throws.
            _deviceInfo.ScriptVersion = int.Parse(parseSingleParam(unit.Attribute(SCRIPT_VERSION), "-1"));
            OnPropertyChanged("ScriptVersion");
            // MacAddress stays null when absent. A VoIP line unit below may replace it with its
            // own address.
            _deviceInfo.MacAddress = parseSingleParam(unit.Attribute(MAC_ADDRESS), null);
            OnPropertyChanged("MacAddress");

            unit = XElement.Load(fileName).Element(EXT_LINE_UNIT);
            if (unit != null)
            {
                int value;
                // ExtLineUnitType is set only when the type parses. Of the type codes, only VoIP
                // (22) and Quectel EG25 (23) read extra attributes.
                if (int.TryParse(unit.Attribute(TYPE).Value, out value))
                {
                    _deviceInfo.ExtLineUnitType = value;
                    switch (value)
                    {
                        case LN_HW_TYPE_VOIP:
                            string macAddress = parseSingleParam(unit.Attribute(MAC_ADDRESS), null);
                            if (macAddress != null)
                            {
                                _deviceInfo.MacAddress = macAddress;
                                OnPropertyChanged("MacAddress");
                            }
                            break;
                        case LN_HW_TYPE_QUECTEL_EG25:
                            string moduleAppFwVersion = parseSingleParam(unit.Attribute(MODULE_FW_VERSION), null);
                            if (moduleAppFwVersion != null)
                            {
                                _deviceInfo.ModuleAppFwVersion = moduleAppFwVersion;
                                OnPropertyChanged("ModuleAppFwVersion");
                            }
                            break;
                    }
                }
            }

            // The presence of ExtDataUnit alone decides IsExtDataUnit. Without it the type is
            // reset to 0, so data from an earlier load does not linger.
            unit = XElement.Load(fileName).Element(EXT_DATA_UNIT);
            if(unit != null)
            {
                _deviceInfo.IsExtDataUnit = true;
                _deviceInfo.ExtDataUnitHwVersion = parseSingleParam(unit.Attribute(HW_VERSION), "1.0");
                OnPropertyChanged("ExtDataUnitHwVersion");

                // A type that does not parse leaves value at 0.
                int value; int.TryParse(unit.Attribute(TYPE).Value, out value);
                _deviceInfo.ExtDataUnitType = value;
            }
            else
            {
                _deviceInfo.IsExtDataUnit = false;
                _deviceInfo.ExtDataUnitType = 0;
            }
            // These two notifications are raised on both branches.
            OnPropertyChanged("ExtDataUnitType");
            OnPropertyChanged("IsExtDataUnit");

            return true;
        }

        /// <summary>
        /// Returns true whenever parsing does not throw, even if the unit element was missing and
        /// nothing was read.
        /// </summary>
        public override Boolean LoadFromFile(String fileName)
        {
            try
            {
                ParseHwInfoFromFile(fileName);
                return true;
            }
            catch {
                return false;
            }
        }

        public override void SaveToDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {


        }

        /// <summary>
        /// Sends the file at fullPath to the device time path. The per-transaction callback deletes
        /// that file, which belongs to the caller, and calls Done without raising OnRepoChanged.
        /// </summary>
        public void SaveTimeToDevice(EventHandler<RepositoryResultEventArgs> doneAction, string fullPath)
        {
            SetDoneAction(doneAction);

            Sequence seq = new Sequence(true, (col) => { return; }, (tran, error, source) => {
                //delete tmp file
                tmpFileHelper.Delete();
                RepositoryResultEventArgs repoArgs;
                if (error)
                {
                    repoArgs = new RepositoryResultEventArgs() { Success = false, Info = "Cannot update time settings" };
                }
                else
                {
                    repoArgs = new RepositoryResultEventArgs() { Success = true, Info = "Time settings updated sucessfully" };
                }
                Done(repoArgs);
                return;
            }, (tran, progress) => { return; }, null);

            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;

            
            // Marks the caller's file as temporary, because it is about to be consumed and
            // deleted.
            tmpFileHelper = new FileInfo(fullPath) { Attributes = FileAttributes.Temporary };

            
            seq.BusyString = "Time update in progress";

            seq.Add(new SendFile("proc/time", tmpFileHelper.FullName));            

            seq.Start();
        }




        /// <summary>
        /// Downloads only the time file and parses it the same way as LoadFromDevice. Both success
        /// and failure raise OnRepoChanged and then call Done.
        /// </summary>
        public void LoadTimeFromDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {

            SetDoneAction(doneAction);

            Sequence seq = new Sequence(true, (col) => {
                RepositoryResultEventArgs repoArgs;  
                // A failed collection deletes the temp file and reports failure without touching
                // ActualDeviceTime.
                if (!col.Success)
                {
                    repoArgs = new RepositoryResultEventArgs() { Success = false, Info = "Cannot update time settings" };
                    OnRepoChanged(repoArgs);
                    Done(repoArgs);
                    tmpFileHelper.Delete();
                    return;
                }
                repoArgs = new RepositoryResultEventArgs() { Success = true, Info = "Time settings loaded sucessfully" };
                FileInfo t = tmpFileHelper;
                if (t.Exists)
                {
                    using (StreamReader reader = t.OpenText())
                    {
                        double x = 0;
                        if (double.TryParse(reader.ReadToEnd(), out x))
                        {
                            _deviceInfo.ActualDeviceTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(x);

                        }
                    }
                    t.Delete();
                }
                else
                {
                    _deviceInfo.ActualDeviceTime = null;
                }
                OnRepoChanged(repoArgs);
                Done(repoArgs);
                return;
             }, null, (tran, progress) => { return; }, null);

            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;

            

            // A fresh temp file for this download. The completion callback reads it through
            // tmpFileHelper.
            tmpFileHelper = new FileInfo(Path.GetTempFileName()) { Attributes = FileAttributes.Temporary };

            seq.BusyString = SharedStrings.Resources.ConfigurationRepositoryLoadingBusyString;

            seq.Add(new pclibCS.Protocol.Transactions.RecvFile("/proc/time", tmpFileHelper.FullName));

            seq.Start();
        }

        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// The device receives the first 30 characters of the hash of NewPassword, not the password
        /// itself.
        /// </summary>
        public void SavePasswordToDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            // The completion callback copies NewPassword into the login context, then clears both
            // password fields. Clearing happens only on success, so a failed save keeps the typed
            // values.
            SetDoneAction(doneAction);

            Sequence seq = new Sequence(true, (col) => {
                RepositoryResultEventArgs repoArgs;
                if (!col.Success)
                {
                    repoArgs = new RepositoryResultEventArgs() { Success = false, Info = "Cannot save password" };
                    OnRepoChanged(repoArgs);
                    Done(repoArgs);
                    tmpFileHelper.Delete();
                    return;
                }
                AppLib.LnApp.LnMain.LoginContext.Password = _deviceInfo.NewPassword;
                _deviceInfo.NewPassword = String.Empty;
                _deviceInfo.CurrentPassword = String.Empty;

                repoArgs = new RepositoryResultEventArgs() { Success = true, Info = "New password save successfully." };
                OnRepoChanged(repoArgs);
                Done(repoArgs);
                return;
            }, null, (tran, progress) => { return; }, null);

            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;

            seq.BusyString = SharedStrings.Resources.ConfigurationRepositoryLoadingBusyString;
           
            tmpFileHelper = new FileInfo(Path.GetTempFileName());
            // Only the first 30 characters of the hash are written and sent.
            File.WriteAllText(tmpFileHelper.FullName, pclibCS.External.Externals.ComputeHash(_deviceInfo.NewPassword).Substring(0, 30));
            seq.Add(new pclibCS.Protocol.Transactions.SendFile("/proc/setpwd", tmpFileHelper.FullName));

            seq.Start();
        }


        /// <summary>
        /// The password fields are cleared on every reset as well as after a successful save.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _deviceInfo.NewPassword = String.Empty;
            _deviceInfo.CurrentPassword = String.Empty;
        }



        /// <summary>
        /// Restarts the unit by sending a shell command file to /proc/shell.
        /// </summary>
        public void RestartDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            SetDoneAction(doneAction);

            Sequence seq = new Sequence(true, (col) => {
                RepositoryResultEventArgs repoArgs;
                if (!col.Success)
                {
                    repoArgs = new RepositoryResultEventArgs() { Success = false, Info = "Cannot restart" };
                    Done(repoArgs);
                    tmpFileHelper.Delete();
                    return;
                }
                // SuccessfullyRestarted fires before Done, only on success, and OnRepoChanged is
                // not raised.
                if (SuccessfullyRestarted != null)
                    SuccessfullyRestarted();
                repoArgs = new RepositoryResultEventArgs() { Success = true, Info = "Restarted successfully." };             
                Done(repoArgs);
                return;
            }, null, (tran, progress) => { return; }, null);

            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;
            
            tmpFileHelper = new FileInfo(Path.GetTempFileName());
            File.WriteAllText(tmpFileHelper.FullName, RESTART_LINE);
            seq.Add(new pclibCS.Protocol.Transactions.SendFile("/proc/shell", tmpFileHelper.FullName));

            seq.Start();
        }
    }

    /// <summary>
    /// Adds the local path of the downloaded hwinfo file to the usual result.
    /// </summary>
    public class DeviceInfoRepositoryResultEventArgs : RepositoryResultEventArgs
    {
        public string HwInfoFileName { get; set; }
    }
}
