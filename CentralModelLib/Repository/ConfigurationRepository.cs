/*
 * Loads, edits and saves a unit's configuration, which has three parts: schema-described settings,
 * IO module settings, and notifications that are compiled into scripts. Loading from a zip archive
 * runs on a worker task in LoadFromFileAsync. Loading from the unit chains transaction sequences:
 * LoadFromDevice reads the schema CRC, and GetSettings then downloads the settings, IO and
 * notification files into temp files. Both load paths end in SetupRepo, which builds one
 * ConfigurationItem per schema element and fills its value from the settings XML. Saving reverses
 * this: SaveCfgHelper and SaveScriptsHelper write temp files that are then zipped or sent to the
 * unit. Commit and Revert move values between Value and OldValue.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Data;
using System.ComponentModel;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using pclibCS.Protocol;
using AppLib.Cfg;
using pclibCS.Protocol.Transactions;
using System.IO.Packaging;
using System.Text;
using CentralModelLib.Repository;
using CentralModelLib.Model;

namespace CentralModelLib.Repository
{
    /// <summary>
    /// Repository, na ktorom sa necha napristupovat konfiguracia vo formatate xml.
    /// </summary>
    public class ConfigurationRepository : AppLib.RepositoryBase
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// These formats are shared by ParseValue and Serialize, so a date or time written to a
        /// settings file is read back with the same pattern.
        /// </summary>
        public const string DATE_FORMAT = "dd.MM.yyyy";
        public const string TIME_FORMAT = "HH:mm:ss";
        public const string DATETIME_FORMAT = "dd.MM.yyyy HH:mm:ss";
        /// <summary>
        /// LoadFromFileCompleted uses this signature. It is raised once per LoadFromFileAsync call,
        /// on the UI thread, after OnRepoChanged.
        /// </summary>
        public delegate void LoadFromFileCompletedHandler(object sender, AppLib.RepositoryResultEventArgs e);

        /// <summary>
        /// Schema cache keyed by configuration version and schema CRC. Loads store schemas in it
        /// through SetSchema. SaveToFile, NewCfg and TryConvertCfg read them back with
        /// GetSchemaStream or GetSchema.
        /// </summary>
        private readonly AppLib.Cfg.CfgDb db;
        /// <summary>
        /// Source of the unit's script version, firmware version, schema CRC and unit type. The
        /// conversion, save and schema-building code reads these values from here.
        /// </summary>
        private readonly DeviceInfoRepository diRepo;
        private readonly AppLib.LnMain lnMain;
        public event LoadFromFileCompletedHandler LoadFromFileCompleted;
        /// <summary>
        /// Holds the parsed settings document while ParseSett waits for the schema download, so the
        /// transaction handler can pass it to SetupRepo when the file arrives.
        /// </summary>
        private XmlDocument settingsHelper;

        public Model.Configuration Configuration { get; protected set; }

        public bool IOConfigurationLoaded { get; protected set; }

        /// <summary>
        /// Backing field for IOConfiguration. It is replaced as a whole through SetIOConfiguration,
        /// never edited in place by this class.
        /// </summary>
        private Model.IOModuleSettings _ioConfiguration;

        public Model.IOModuleSettings IOConfiguration
        {
            get { return _ioConfiguration; } 
        }

        /// <summary>
        /// Set by GetSettings when the unit runs a script version newer than the local compiler
        /// supports and its scripts are reset. While it is true, SaveToDevice skips conversion and
        /// sends only the settings file.
        /// </summary>
        public bool NotSupportedScriptsInTheUnit { get; internal set; }

        /// <summary>
        /// True when the last load or save dropped behaviors or notification content during
        /// conversion. SaveToDevice uses it to tell listeners to refresh after the upload.
        /// </summary>
        public bool RemovedFromScript { get; internal set; }

        /// <summary>
        /// Script version of the loaded IO and notification data. The loads set it from the archive
        /// or the unit, NewNotifications can replace it, SaveToDevice sets it to the unit's
        /// version, and SaveToFile writes it (capped) into the archive.
        /// </summary>
        public int ScriptVersion { get; internal set; }

        /// <summary>
        /// Stores only the configuration and its loaded flag. The scriptVersion argument is not
        /// kept here, so callers set ScriptVersion themselves.
        /// </summary>
        private void SetIOConfiguration(Model.IOModuleSettings cfg, bool successfullyLoaded, int scriptVersion)
        {
            _ioConfiguration = cfg;
            IOConfigurationLoaded = successfullyLoaded;
        }

        public bool Dirty
        {
            get
            {
                // The configuration counts as dirty whenever any options are loaded.
                return Configuration.Options.Count > 0;
            }
        }

        private const string SCRIPT_VERSION_FILE_NAME = "/cfg/script_version.ver";
        /// <summary>
        /// Positions of the download transactions in the sequence that GetSettings builds. Index 3
        /// is the notification script download, and only its error flag is checked.
        /// </summary>
        private const int SETTINGS_FILE_INDEX = 0;
        private const int IO_FILE_INDEX = 1;
        private const int NOTIF_FILE_INDEX = 2;
        private const int ALL_SCRIPTS_FILE_INDEX = 3;
        /// <summary>
        /// Use to get overview about supporting IO settings
        /// </summary>
        public bool IoModulesSupported { get; set; }
        /// <summary>
        /// Notification repository shared with the IO code. It deserializes, converts, serializes
        /// and resets notifications. NewNotifications returns the script version that the fresh
        /// notifications use.
        /// </summary>
        public INotificationsRepository _notifRepo;
        /// <summary>
        /// Short type names mapped to setting types. Only ParseType reads this map, and the
        /// constructor inverts it into typeSerDict.
        /// </summary>
        private IDictionary<string, SettingsType> typeDeserDict = new Dictionary<string,SettingsType>();
        /// <summary>
        /// Filled in the constructor and read by NewCfg, SetupRepo and TryConvertCfg. Two lookups
        /// go through it: the schema type name of each element's type attribute, and the optional
        /// third regex comment of a pattern facet.
        /// </summary>
        private IDictionary<string, SettingsType> typeSchemaDeserDict = new Dictionary<string, SettingsType>();
        /// <summary>
        /// Reverse of typeDeserDict. Each setting type there appears once, so the inversion loses
        /// no entry.
        /// </summary>
        private IDictionary<SettingsType, string> typeSerDict = new Dictionary<SettingsType, string>();
        /// <summary>
        /// Inserted into the root element's namespace by SaveCfgHelper, so saved settings files
        /// carry the device name.
        /// </summary>
        private readonly string _deviceName;


        /// <summary>
        /// Only stores the dependencies and builds the type maps. Nothing is loaded until one of
        /// the load methods or NewCfg is called.
        /// </summary>
        public ConfigurationRepository(AppLib.LnMain lnMain, AppLib.Cfg.CfgDb db, DeviceInfoRepository diRepo, INotificationsRepository notifRepo, string deviceName)
        {
            this.lnMain = lnMain;

            // These map the schema's type names to setting types. A type missing from this map
            // throws KeyNotFoundException while the schema is parsed.
            this.typeSchemaDeserDict["typedef_date_time"] = SettingsType.DateTimeType;
            this.typeSchemaDeserDict["typedef_time"] = SettingsType.TimeType;
            this.typeSchemaDeserDict["typedef_date"] = SettingsType.DateType;
            this.typeSchemaDeserDict["typedef_interval"] = SettingsType.TimeIntervalType;
            this.typeSchemaDeserDict["typedef_ipv4"] = SettingsType.Ipv4Type;
            this.typeSchemaDeserDict["typedef_ipv6"] = SettingsType.Ipv6Type;
            this.typeSchemaDeserDict["typedef_string"] = SettingsType.StringType;
            this.typeSchemaDeserDict["typedef_tel_num"] = SettingsType.TelephoneNrType;
            this.typeSchemaDeserDict["typedef_password"] = SettingsType.PasswordType;
            this.typeSchemaDeserDict["typedef_int32"] = SettingsType.IntegerType;
            this.typeSchemaDeserDict["typedef_int64"] = SettingsType.LongIntegerType;
            // This key is not a schema type name. It can only be reached through the third regex
            // comment of a pattern facet, which SetupRepo and NewCfg look up in this same map.
            this.typeSchemaDeserDict["attr:masked"] = SettingsType.MaskedStringType;


            this.typeDeserDict["date_and_time"] = SettingsType.DateTimeType;
            this.typeDeserDict["time"] = SettingsType.TimeType;
            this.typeDeserDict["date"] = SettingsType.DateType;
            this.typeDeserDict["interval"] = SettingsType.TimeIntervalType;
            this.typeDeserDict["ipv4"] = SettingsType.Ipv4Type;
            this.typeDeserDict["ipv6"] = SettingsType.Ipv6Type;
            this.typeDeserDict["string"] = SettingsType.StringType;
            this.typeDeserDict["tel_num"] = SettingsType.TelephoneNrType;
            this.typeDeserDict["password"] = SettingsType.PasswordType;
            this.typeDeserDict["int32"] = SettingsType.IntegerType;
            this.typeDeserDict["int64"] = SettingsType.LongIntegerType;

            // This is the reverse map, from setting type to the short name used in typeDeserDict.
            foreach (var item in this.typeDeserDict)
            {
                this.typeSerDict[item.Value] = item.Key;
            }

            this.db = db;
            this.diRepo = diRepo;
            this._notifRepo = notifRepo;
            this._deviceName = deviceName;

            // Starts with an empty Configuration, so Dirty is false and Options can be read safely
            // before the first load.
            this.Configuration = new Configuration();
            // When IoModulesSupported is true, the IO module settings and notifications are
            // handled along with the settings file on every load and save. Callers can clear it
            // for units without IO modules.
            IoModulesSupported = true;
        }

        /// <summary>
        /// helper for loading file from device
        /// </summary>
        System.IO.FileInfo tmpFileHelper;
        /// <summary>
        /// Temp files for the IO settings XML, the compiled IO script, the notifications XML and
        /// the compiled notification script. Each is replaced by a fresh temp file before the
        /// operation that fills it, and deleted when that operation ends.
        /// </summary>
        System.IO.FileInfo tmpIOFileHelper;
        System.IO.FileInfo tmpIOScriptFileHelper;
        System.IO.FileInfo tmpNotificationsFileHelper;
        System.IO.FileInfo tmpNotificationsScriptFileHelper;

        /// <summary>
        /// Used only inside SaveToFile, to hold the script version text before it is copied into
        /// the archive.
        /// </summary>
        System.IO.FileInfo tmpScriptsVersionFileHelper;
        /// <summary>
        /// The synchronous variant reports failure without reading anything. Archives are loaded
        /// through LoadFromFileAsync.
        /// </summary>
        public override bool LoadFromFile(string fileName)
        {
            return false;
        }

        /// <summary>
        /// Reads an archive written by SaveToFile. The version entry is read first, then IO
        /// settings, notifications, and finally settings with their schema. The result is reported
        /// through OnRepoChangedAsync, which also ends the async operation opened by
        /// AsyncFuncStart.
        /// </summary>
        public void LoadFromFileAsync(string fileName)
        {
            lnMain.AsyncFuncStart("Load config");
            // The culture is captured on the calling thread when StartNew is called, and passed in
            // as the task's state object.
            Task.Factory.StartNew((object culture) =>
            {
                // The caller's culture is passed into the worker so that resource strings and
                // parsing behave as they do on the UI thread.
                Thread.CurrentThread.CurrentCulture = (System.Globalization.CultureInfo)culture;
                Thread.CurrentThread.CurrentUICulture = (System.Globalization.CultureInfo)culture;
                // A missing file is reported as a failed load through the same event path as the
                // other outcomes.
                if (!File.Exists(fileName))
                {
                    OnRepoChangedAsync(false, "no cfg file!");
                }
                else
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open))
                    {
                        try
                        {
                            // Entry names are read as ASCII. The archive takes ownership of the
                            // stream only for its own lifetime (leaveOpen is false).
                            using (Telerik.Windows.Zip.ZipArchive za = new Telerik.Windows.Zip.ZipArchive(fs, Telerik.Windows.Zip.ZipArchiveMode.Read, false, Encoding.ASCII))
                            {
                                // Entries are matched by exact full name, including the leading
                                // slash. SaveToFile writes them with the same names.
                                Telerik.Windows.Zip.ZipArchiveEntry scriptsVersionItem = za.Entries.FirstOrDefault((it) => it.FullName == SCRIPT_VERSION_FILE_NAME);
                                // An archive without a version entry is treated as written for the
                                // local compiler's script version.
                                int tmpScriptVersion = luaLibCS.External.GetScriptVersion();
                                if (scriptsVersionItem != null)
                                {
                                    // The version entry holds the script version as text. Text
                                    // that does not parse throws, and the catch below reports the
                                    // exception message.
                                    tmpScriptVersion = Int32.Parse(System.Text.Encoding.Default.GetString(AppLib.Utils.ReadFully(scriptsVersionItem.Open())));
                                }

                                // An archive written for a newer script version than the local
                                // compiler supports is rejected before anything is deserialized.
                                if (tmpScriptVersion > luaLibCS.External.GetScriptVersion())
                                {
                                    OnRepoChangedAsync(false, "Unsupported IO or notifications version.");
                                    // Returning from the lambda ends the task. The failure has
                                    // already been reported, so nothing further is read from the
                                    // archive.
                                    return false;
                                }

                                ScriptVersion = tmpScriptVersion;

                                // The IO entry is optional. When it is missing, the IO
                                // configuration currently in memory is kept.
                                Telerik.Windows.Zip.ZipArchiveEntry ioItem = za.Entries.FirstOrDefault((it) => it.FullName == "/cfg/io_module_settings.xml");
                                if (ioItem != null)
                                {
                                    // DeserializeIOConfig also converts to the archive's script
                                    // version. Its return value is not used here, so
                                    // RemovedFromScript is left as it was.
                                    this.DeserializeIOConfig(ioItem.Open(), ScriptVersion);
                                }

                                Telerik.Windows.Zip.ZipArchiveEntry notifItem = za.Entries.FirstOrDefault((it) => it.FullName == "/cfg/notifications_settings.xml");
                                if (notifItem != null)
                                {
                                    this._notifRepo.DeserializeNotificationsConfig(notifItem.Open(), ScriptVersion);
                                }
                                else
                                {
                                    // Without a notifications entry, fresh notifications are
                                    // created, and their script version replaces the one read from
                                    // the archive.
                                    ScriptVersion = this._notifRepo.NewNotifications();
                                }

                                // IO settings and notifications have already been applied when
                                // this check runs. A missing settings entry therefore still leaves
                                // them changed.
                                Telerik.Windows.Zip.ZipArchiveEntry settitem = za.Entries.FirstOrDefault((it) => it.FullName == "/cfg/settings.xml");
                                if (settitem == null)
                                {
                                    OnRepoChangedAsync(false, "not a cfg file, settings missing!");
                                }
                                else
                                {
                                    Telerik.Windows.Zip.ZipArchiveEntry schemaitem = za.Entries.FirstOrDefault((it) => it.FullName == "scheme.xsd");
                                    if (schemaitem == null)
                                    {
                                        OnRepoChangedAsync(false, "not a cfg file, schema missing!");
                                    }
                                    else
                                    {
                                        // ParseSettAsync stores the schema in db under its CRC,
                                        // sets Version and Crc, and builds the options. It returns
                                        // false after SetupRepo has already emptied the options.
                                        if (ParseSettAsync(settitem, schemaitem))
                                        {
                                            // tu sme inicializovali nastavenia, notify to vsetko
                                            OnRepoChangedAsync(true, null);
                                        }
                                        else
                                        {
                                            OnRepoChangedAsync(false, SharedStrings.Resources.NotProperScheme);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception thrown while reading entries or parsing lands here,
                            // including bad XML, a bad version number and a failed schema read.
                            // Its message becomes the Info of the failed result.
                            OnRepoChangedAsync(false, ex.Message);
                        }
                    }
                }                                
                return true;
            }, System.Threading.Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// The event is raised on the UI thread. lnMain.AsyncFuncDone balances the AsyncFuncStart
        /// call in LoadFromFileAsync, so every path of the load must end here exactly once.
        /// </summary>
        private void OnRepoChangedAsync(bool result, string str)
        {
            // Dispatcher.Invoke blocks the worker until the UI thread has run all three steps in
            // order: the repository change, the completion event, and the AsyncFuncDone that
            // balances AsyncFuncStart.
            Application.Current.Dispatcher.Invoke(new Action<bool, string>((bool r, string s) =>
            {
                AppLib.RepositoryResultEventArgs e = new AppLib.RepositoryResultEventArgs() { Success = r, Info = s };
                this.OnRepoChanged(e);
                LoadFromFileCompleted?.Invoke(this, e);
                lnMain.AsyncFuncDone();
            }), result, str);
        }

        /// <summary>
        /// The schema is copied into memory because it is read several times: once for the CRC,
        /// once by db.SetSchema and twice inside SetupRepo. Version and Crc are set before
        /// SetupRepo runs, so they describe the new archive even if parsing fails.
        /// </summary>
        private bool ParseSettAsync(Telerik.Windows.Zip.ZipArchiveEntry settitem, Telerik.Windows.Zip.ZipArchiveEntry schemaitem)
        {
            XmlDocument sett = new XmlDocument();
            // A malformed settings document throws here. The exception propagates to the catch in
            // LoadFromFileAsync.
            sett.Load(settitem.Open());

            MemoryStream schemaStr = new MemoryStream();
            schemaitem.Open().CopyTo(schemaStr);
            // The stream is rewound so the CRC covers the whole schema. It is rewound again
            // afterwards because computing the CRC reads it to the end.
            schemaStr.Seek(0, System.IO.SeekOrigin.Begin);
            uint crc = CRC32.Compute(schemaStr);

            schemaStr.Seek(0, System.IO.SeekOrigin.Begin);
            this.db.SetSchema(schemaStr, crc);

            // The first attribute of the root element is taken as the configuration version.
            this.Configuration.Version = sett.DocumentElement.Attributes[0].Value;
            this.Configuration.Crc = crc;

            // The memory stream is closed only after SetupRepo returns; SetupRepo rewinds it for
            // its second read.
            bool parsed = this.SetupRepo(sett, schemaStr);
            schemaStr.Close();
            return parsed;
        }

        /// <summary>
        /// Settings downloaded by GetSettings arrive here with no schema stream, so the schema
        /// comes from the cache or from a new download. When asynchronous is true, Done completes
        /// the action passed to LoadFromDevice on every path.
        /// </summary>
        private void ParseSett(XmlDocument sett, Stream schemaStr, bool asynchronous, uint crc)
        {
            // Attributes[0] requires the root element to have at least one attribute.
            // SaveCfgHelper writes version first, so files it creates satisfy this.
            string ver = sett.DocumentElement.Attributes[0].Value;

            this.Configuration.Version = ver;
            this.Configuration.Crc = crc;

            if (schemaStr != null)
            {
                this.db.SetSchema(schemaStr, crc);
                AppLib.RepositoryResultEventArgs e = new AppLib.RepositoryResultEventArgs() { Success = this.SetupRepo(sett, schemaStr) };
                if (asynchronous)
                {
                    // Done completes the callback that LoadFromDevice registered with
                    // SetDoneAction.
                    this.Done(e);
                }
                return;
            }


            // The schema cache is looked up by version and CRC. When there is no entry, the schema
            // is downloaded from the unit, cached in db, and the settings are parsed in the
            // transaction callback.
            schemaStr = this.db.GetSchemaStream(this.Configuration.Version, crc);
            if (schemaStr == null)
            {
                this.settingsHelper = sett;
                // Temp file that receives the downloaded schema. It is deleted in the handler
                // after the schema has been cached and parsed.
                System.IO.FileInfo tmpScheme = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };
                // The third argument handles the result of the queued download. The err flag
                // decides whether a failure is reported or the schema is cached and parsed.
                Sequence seq = new Sequence(
                    true,
                    null,
                    (tran, err, source) =>
                    {
                        AppLib.RepositoryResultEventArgs e;

                        // A failed schema download still raises OnRepoChanged and Done, so the
                        // load ends with a failure instead of waiting.
                        if (err)
                        {
                            e = new AppLib.RepositoryResultEventArgs() { Success = false, Info = SharedStrings.Resources.CannotDownloadScheme };
                        }
                        else
                        {
                            using (System.IO.Stream schemafs = tmpScheme.OpenRead())
                            {
                                // The downloaded schema is stored in db so the next load with the
                                // same version and CRC does not download it again.
                                this.db.SetSchema(tmpScheme.FullName, crc);
                                schemafs.Seek(0, System.IO.SeekOrigin.Begin);
                                e = new AppLib.RepositoryResultEventArgs() { Success = this.SetupRepo(this.settingsHelper, schemafs) };
                            }
                            // The temp schema is deleted after the using block has closed its
                            // stream.
                            tmpScheme.Delete();
                        }
                        this.OnRepoChanged(e);
                        if (asynchronous)
                        {
                            this.Done(e);
                        }
                    }
                );
                
                // TargetId and TargetTunnel come from the base repository, so this download goes
                // to the same unit as the settings download.
                seq.TargetId = this.TargetId;
                seq.Tunnel = this.TargetTunnel;
                // The schema is fetched from the same path whose CRC LoadFromDevice computed, so
                // the cache key matches the file.
                seq.Add(new RecvFile("/cfg/settings.xsd", tmpScheme.FullName));
                seq.Start();
            }
            else
            {
                // A cached schema skips the download. SetupRepo runs at once with the stream
                // returned by db.
                AppLib.RepositoryResultEventArgs e = new AppLib.RepositoryResultEventArgs() { Success = this.SetupRepo(sett, schemaStr) };
                if (asynchronous)
                {
                    this.Done(e);
                }
            }
        }

        public void Load(Stream str)
        {
        }

        /// <summary>
        /// Downloads the settings and, when IO modules are supported, the IO settings, the
        /// notifications and the notification script, each into its own temp file. The completion
        /// lambda runs once after all transactions. It parses the settings first, then loads or
        /// resets IO and notifications, and finally reports success.
        /// </summary>
        private void GetSettings(uint crc)
        {

            // The completion lambda receives the sequence itself, whose Transactions list is
            // indexed by the constants defined above.
            Sequence seq = new Sequence(true, (coll)=>
            {
                Sequence seqq = (Sequence)coll;
                
                // If the settings cannot be downloaded, the load fails before any IO or
                // notification handling takes place.
                if (!seqq.Transactions[SETTINGS_FILE_INDEX].Error)
                {
                    // Delete runs after the using block, once the stream opened on this file has
                    // been closed.
                    FileInfo tmpFile = tmpFileHelper;
                    using (FileStream fs = tmpFileHelper.OpenRead())
                    {
                        XmlDocument sett = new XmlDocument();
                        sett.Load(fs);
                        // Passing null as the schema makes ParseSett look up the cache with the
                        // CRC from LoadFromDevice, and start another download when the cache has
                        // no entry.
                        this.ParseSett(sett, null, true, crc);
                    }
                    tmpFile.Delete();
                }
                else
                {
                    // DisconnectedByHost is true when the settings transaction failed on the host
                    // side.
                    AppLib.RepositoryResultEventArgs args = new AppLib.RepositoryResultEventArgs() { Success = false, DisconnectedByHost = (seqq.Transactions[SETTINGS_FILE_INDEX].ErrorSource == TransactionErrorSourceType.Host), Info = "cannot download settings" };
                    this.OnRepoChanged(args);
                    this.Done(args);
                    // Every temp file created for this sequence is removed on failure. The IO and
                    // notification files exist only when IoModulesSupported was true.
                    tmpFileHelper.Delete();
                    if (IoModulesSupported)
                    {
                        tmpIOFileHelper.Delete();
                        tmpNotificationsFileHelper.Delete();
                        tmpNotificationsScriptFileHelper.Delete();
                    }
                    return;
                }

                if (IoModulesSupported)
                {
                    // RemovedFromScript is cleared here so it only reflects conversions done
                    // during this load.
                    RemovedFromScript = false;
                    // The unit runs a newer script version than the local compiler supports.
                    if (this.diRepo.DeviceInfo.ScriptVersion > luaLibCS.External.GetScriptVersion())
                    {
                        // Example: the unit reports version 5 while the local compiler supports 4.
                        // If the unit holds a notification script, or the downloaded IO file uses
                        // a behavior unknown to version 4, IO and notifications are reset.
                        // Otherwise they are loaded at the unit's version.
                        if (!seqq.Transactions[ALL_SCRIPTS_FILE_INDEX].Error || CheckIfIoConfigIsNewerVersion(tmpIOFileHelper.FullName, luaLibCS.External.GetScriptVersion()))
                        {
                            // In this case IO and notification settings are started fresh, and
                            // NotSupportedScriptsInTheUnit blocks scripts from being uploaded in
                            // SaveToDevice.
                            ScriptVersion = _notifRepo.NewNotifications();
                            SetIOConfiguration(this.NewIOCfg(), true, luaLibCS.External.GetScriptVersion());
                            NotSupportedScriptsInTheUnit = true;
                        }
                        else
                        {
                            // The unit's own script version is used for deserialization and
                            // conversion in this branch.
                            ScriptVersion = this.diRepo.DeviceInfo.ScriptVersion;
                            NotSupportedScriptsInTheUnit = false;

                            // Each deserializer that dropped something adds one to this count.
                            // Example: IO drops a behavior, notifications drop nothing, the count
                            // is 1, and RemovedFromScript becomes true.
                            Int32 tmpCurrConvCount = 0;

                            // A failed IO download falls back to an empty default IO configuration
                            // instead of failing the load.
                            if (!seqq.Transactions[IO_FILE_INDEX].Error)
                            {
                                using (Stream str = File.OpenRead(tmpIOFileHelper.FullName))
                                {
                                    tmpCurrConvCount += DeserializeIOConfig(str, ScriptVersion) ? 1 : 0;
                                    str.Close();
                                    tmpIOFileHelper.Delete();
                                }
                            }
                            else
                            {
                                SetIOConfiguration(this.NewIOCfg(), true, luaLibCS.External.GetScriptVersion());
                            }

                            if (!seqq.Transactions[NOTIF_FILE_INDEX].Error)
                            {
                                using (Stream str = File.OpenRead(tmpNotificationsFileHelper.FullName))
                                {
                                    tmpCurrConvCount += _notifRepo.DeserializeNotificationsConfig(str, ScriptVersion) ? 1 : 0;
                                    str.Close();
                                    tmpNotificationsFileHelper.Delete();
                                }
                            }
                            else
                            {
                                // When the notifications download fails, notifications start
                                // fresh. ScriptVersion takes the version that NewNotifications
                                // returns.
                                ScriptVersion = _notifRepo.NewNotifications();
                                _notifRepo.NewNotifications();
                            }

                            // This is true when deserialization dropped behaviors that the current
                            // script version does not support.
                            RemovedFromScript = tmpCurrConvCount > 0;
                        }
                    }
                    else
                    {
                        // The unit runs a script version the local compiler supports, so its IO
                        // and notification files are always read and converted to that version.
                        ScriptVersion = diRepo.DeviceInfo.ScriptVersion;
                        NotSupportedScriptsInTheUnit = false;

                        Int32 tmpCurrConvCount = 0;

                        if (!seqq.Transactions[IO_FILE_INDEX].Error)
                        {
                            using (Stream str = File.OpenRead(tmpIOFileHelper.FullName))
                            {
                                tmpCurrConvCount += DeserializeIOConfig(str, ScriptVersion) ? 1 : 0;
                                str.Close();
                                tmpIOFileHelper.Delete();
                            }
                        }
                        else
                        {
                            SetIOConfiguration(this.NewIOCfg(), true, luaLibCS.External.GetScriptVersion());
                        }

                        if (!seqq.Transactions[NOTIF_FILE_INDEX].Error)
                        {
                            using (Stream str = File.OpenRead(tmpNotificationsFileHelper.FullName))
                            {
                                tmpCurrConvCount += _notifRepo.DeserializeNotificationsConfig(str, ScriptVersion) ? 1 : 0;
                                str.Close();
                                tmpNotificationsFileHelper.Delete();
                            }
                        }
                        else
                        {
                            ScriptVersion = _notifRepo.NewNotifications();
                            _notifRepo.NewNotifications();
                        }

                        RemovedFromScript = tmpCurrConvCount > 0;
                    }
                    // The notification script is only downloaded; like the files not read above,
                    // it is not kept.
                    tmpIOFileHelper.Delete();
                    tmpNotificationsFileHelper.Delete();
                    tmpNotificationsScriptFileHelper.Delete();
                }

                // Reported after IO and notifications are in place. When ParseSett started a
                // schema download, the settings options are filled later, in that download's
                // handler.
                this.OnRepoChanged(new AppLib.RepositoryResultEventArgs() { Success = true });
                
                
            });
            // The settings download is routed to the unit chosen in the base repository.
            seq.TargetId = this.TargetId;
            seq.Tunnel = this.TargetTunnel;
            
            // The temp files must be created before the transactions that write into them are
            // queued.
            tmpFileHelper = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };
            if (IoModulesSupported)
            {
                tmpIOFileHelper = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };
                tmpNotificationsFileHelper = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };
                tmpNotificationsScriptFileHelper= new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };
            }
            // BusyString is the text shown while the sequence runs.
            seq.BusyString = SharedStrings.Resources.ConfigurationRepositoryLoadingBusyString;
            // Transactions are added in the order settings, IO, notifications, script. This order
            // must match SETTINGS_FILE_INDEX and the other index constants that the completion
            // handler uses.
            seq.Add(new RecvFile("/cfg/settings.xml", tmpFileHelper.FullName));
            if (IoModulesSupported)
            {
                seq.Add(new RecvFile("/cfg/io_module_settings.xml", tmpIOFileHelper.FullName));
                seq.Add(new RecvFile("/cfg/notifications_settings.xml", tmpNotificationsFileHelper.FullName));
                seq.Add(new RecvFile("/usr/notif.luc", tmpNotificationsScriptFileHelper.FullName));
            }
            
            // Start only queues the work. The method returns before any file has arrived.
            seq.Start();
        }

        /// <summary>
        /// Deserializes the IO settings with XmlSerializer and converts them to scriptVersion. It
        /// returns true when behaviors unknown to that version were removed.
        /// </summary>
        private bool DeserializeIOConfig(Stream sr, int scriptVersion)
        {
            XmlSerializer s = new XmlSerializer(typeof(Model.IOModuleSettings));
            try
            {
                SetIOConfiguration((Model.IOModuleSettings)s.Deserialize(sr), true, scriptVersion);
            }
            catch
            {
                // An unreadable IO file becomes a default configuration and is flagged as not
                // loaded.
                SetIOConfiguration(this.NewIOCfg(), false, scriptVersion);
            }

            // Inputs refer to actions that were deserialized as separate objects. Each input is
            // relinked, by Idx, to the instance in IOActions so that an edit to an action reaches
            // every input that uses it.
            this.IOConfiguration.IOActions.ForEach((IOActionModel item) =>
            {
                // Inputs are arrays, so SelectMany flattens every module's inputs. The relinking
                // costs one pass over all inputs for each action.
                this.IOConfiguration.IOModules.SelectMany((c) => c.Inputs).ToList().ForEach((c) =>
                    {
                        if (c.ActivationAction != null &&
                            c.ActivationAction.Idx == item.Idx)
                        {
                            c.ActivationAction = item;
                        }

                        if (c.DeactivationAction != null &&
                           c.DeactivationAction.Idx == item.Idx)
                        {
                            c.DeactivationAction = item;
                        }
                    });
            });

            // After this call, IOConfiguration is never null. A failed read has been replaced by
            // NewIOCfg.
            return this.ConvertIoConfiguration(scriptVersion);
        }

        /// <summary>
        /// Reads the IO file without changing anything and reports whether any behavior type is
        /// unknown to scriptVersion. Any exception, including a missing or unreadable file, makes
        /// it return false.
        /// </summary>
        private bool CheckIfIoConfigIsNewerVersion(string fileName, int scriptVersion)
        {
            try
            {
                using (Stream str = File.OpenRead(fileName))
                {
                    // GetBehaviors returns the behavior type names available in the given script
                    // version.
                    string[] dict = Model.IOBehaviorModel.GetBehaviors(scriptVersion);

                    XmlSerializer s = new XmlSerializer(typeof(Model.IOModuleSettings));
                    Model.IOModuleSettings tmpSettings = (Model.IOModuleSettings)(s.Deserialize(str));
                    foreach (Model.IOActionModel action in tmpSettings.IOActions)
                    {
                        for (int i = action.Behavior.Count - 1; i >= 0 ; i--)
                        {
                            // Array.Find returns null when no name matches, so a null result means
                            // this behavior type is unknown to the version. The first unknown
                            // behavior ends the search.
                            if (Array.Find(dict, (x) => x == action.Behavior[i].Type) == null)
                            {
                                return true;
                            }
                        }                        
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Converts IO actions in place to the given script version. Actions with a null Behavior
        /// list are left alone.
        /// </summary>
        private bool ConvertIoConfiguration(int scriptVersion)
        {
            string[] dict = Model.IOBehaviorModel.GetBehaviors(scriptVersion);
            // Becomes true as soon as one behavior is removed, which lets callers count
            // conversions that changed something.
            bool tmpOk = false;

            foreach (Model.IOActionModel action in this.IOConfiguration.IOActions)
            {
                if (action.Behavior != null)
                {
                    // The loop runs backwards so that RemoveAt does not skip the element that
                    // follows a removed one.
                    for (int i = action.Behavior.Count - 1; i >= 0; i--)
                    {
                        // A behavior whose type is not in the list for this script version is
                        // dropped, and the method then returns true.
                        if (Array.Find(dict, (x) => x == action.Behavior[i].Type) == null)
                        {
                            action.Behavior.RemoveAt(i);
                            tmpOk = true;
                        }
                    }
                }
            }

            return tmpOk;
        }

        /// <summary>
        /// Loads from the unit and reports failures through OnRepoChanged as well as through
        /// doneAction.
        /// </summary>
        public override void LoadFromDevice(EventHandler<AppLib.RepositoryResultEventArgs> doneAction)
        {
            this.LoadFromDevice(doneAction, true);
        }

        /// <summary>
        /// doneAction is stored by SetDoneAction and called through Done at the end of the chain.
        /// That chain is this CRC sequence, then GetSettings, then possibly a schema download in
        /// ParseSett.
        /// </summary>
        public void LoadFromDevice(EventHandler<AppLib.RepositoryResultEventArgs> doneAction, bool reportChanges)
        {
            base.SetDoneAction(doneAction);

            Sequence seq1 = new Sequence(
                true,
                (coll) =>
                {
                    // The completion lambda does nothing. All work happens in the result handler,
                    // which receives the FileCRC transaction.
                    return;
                },
                (tran, err, source) =>
                {
                    if (err)
                    {
                        AppLib.RepositoryResultEventArgs e = new AppLib.RepositoryResultEventArgs() { Success = false, DisconnectedByHost = (source == TransactionErrorSourceType.Host), Info = SharedStrings.Resources.CannotComputeCrc };
                        // reportChanges only controls the failure report here. A successful load
                        // is always reported by GetSettings.
                        if (reportChanges)
                        {
                            this.OnRepoChanged(e);
                        }
                        this.Done(e);
                    }
                    else
                    {
                        FileCRC e = (FileCRC)tran;
                        // The CRC of the unit's schema is handed on as the cache key used in
                        // ParseSett.
                        this.GetSettings(e.Crc);
                    }
                }
            );
            seq1.TargetId = this.TargetId;
            seq1.Tunnel = this.TargetTunnel;
            // The CRC of the unit's schema is read first. GetSettings uses it together with the
            // version to find a cached schema or download a new one.
            seq1.Add(new FileCRC("/cfg/settings.xsd"));                       
            seq1.Start();
            
        }

        /// <summary>
        /// The archive uses the entry names that LoadFromFileAsync looks for: the schema, the
        /// settings, and, with IO modules, the IO settings, the notifications and the script
        /// version.
        /// </summary>
        public override bool SaveToFile(string fileName)
        {
            // FileMode.Create truncates an existing file of the same name.
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
            {
                // This writes the settings temp file, which must exist before the zip entry below
                // copies it.
                this.SaveCfgHelper();
                using (Telerik.Windows.Zip.ZipArchive za = new Telerik.Windows.Zip.ZipArchive(fs, Telerik.Windows.Zip.ZipArchiveMode.Create, false, Encoding.ASCII))
                {
                    // The schema is taken from db by the current Version and Crc, the same key the
                    // load paths stored it under.
                    using (Telerik.Windows.Zip.ZipArchiveEntry zipitem = za.CreateEntry("scheme.xsd"))
                    using (Stream schemaStr = this.db.GetSchemaStream(this.Configuration.Version, this.Configuration.Crc))
                    {
                        schemaStr.CopyTo(zipitem.Open());
                    }

                    using (Telerik.Windows.Zip.ZipArchiveEntry zipitem = za.CreateEntry("/cfg/settings.xml"))
                    using (var tmpstr = tmpFileHelper.Open(FileMode.Open, FileAccess.Read))
                    {
                        tmpstr.CopyTo(zipitem.Open());
                    }

                    if (IoModulesSupported)
                    {
                        // This regenerates the IO and notification temp files that are copied into
                        // the archive next.
                        SaveScriptsHelper();

                        using (Telerik.Windows.Zip.ZipArchiveEntry zipitem = za.CreateEntry("/cfg/io_module_settings.xml"))
                        using (var tmpstr = tmpIOFileHelper.Open(FileMode.Open, FileAccess.Read))
                        {
                            tmpstr.CopyTo(zipitem.Open());
                        }

                        using (Telerik.Windows.Zip.ZipArchiveEntry zipitem = za.CreateEntry("/cfg/notifications_settings.xml"))
                        using (var tmpstr = tmpNotificationsFileHelper.Open(FileMode.Open, FileAccess.Read))
                        {
                            tmpstr.CopyTo(zipitem.Open());
                        }

                        // A separate temp file holds the version text, so it can be copied into
                        // its entry like the other files.
                        tmpScriptsVersionFileHelper = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };

                        using (System.IO.StreamWriter sw = tmpScriptsVersionFileHelper.CreateText())
                        {
                            // The stored version is capped at the highest script version the local
                            // compiler supports. This keeps LoadFromFileAsync from rejecting the
                            // archive later.
                            sw.Write(this.ScriptVersion <= luaLibCS.External.GetScriptVersion() ? this.ScriptVersion : luaLibCS.External.GetScriptVersion());
                            sw.Close();
                        }

                        using (Telerik.Windows.Zip.ZipArchiveEntry zipitem = za.CreateEntry(SCRIPT_VERSION_FILE_NAME))
                        using (var tmpstr = tmpScriptsVersionFileHelper.Open(FileMode.Open, FileAccess.Read))
                        {
                            tmpstr.CopyTo(zipitem.Open());
                        }
                    }
                }

                // The temp files are removed only after the archive has been disposed and written
                // to the stream.
                tmpFileHelper.Delete();
                if (IoModulesSupported)
                {
                    this.DeleteTmpScriptFiles();
                    tmpScriptsVersionFileHelper.Delete();
                }

                // After a successful save, the current values become the baseline that Revert
                // returns to.
                this.Commit();
                return true;
            }
        }

        /// <summary>
        /// Converts IO and notifications to the unit's script version, compiles them, and uploads
        /// the results with the settings file. Commit runs only when the upload succeeds. A compile
        /// failure ends the operation through Done before anything is sent.
        /// </summary>
        public override void SaveToDevice(EventHandler<AppLib.RepositoryResultEventArgs> doneAction)
        {
            base.SetDoneAction(doneAction);

            Sequence seq = new Sequence(
                false,
                (coll) =>
                {
                    Sequence seqq = (Sequence)coll;
                    // Temp files are deleted in the completion handler whatever the outcome, since
                    // the sequence no longer needs them.
                    tmpFileHelper.Delete();
                    if (IoModulesSupported)
                    {
                        this.DeleteTmpScriptFiles();
                    }

                    AppLib.RepositoryResultEventArgs e;
                    // Success requires the last transaction, settings.xml, to succeed. When
                    // scripts were queued, transaction 0 (notifications_settings.xml) must also
                    // succeed.
                    if (!seqq.Transactions[(seqq.Transactions.Count - 1)].Error && (!IoModulesSupported || NotSupportedScriptsInTheUnit || (IoModulesSupported && !NotSupportedScriptsInTheUnit && !seqq.Transactions[0].Error)))
                    {
                        e = new AppLib.RepositoryResultEventArgs() { Success = true };
                        this.Commit();
                    }
                    else
                    {
                        e = new AppLib.RepositoryResultEventArgs() { Success = false, Info = SharedStrings.Resources.CannotUploadSettings };
                    }

                    this.Done(e);

                    // Conversion may have removed behaviors, so listeners are told to refresh
                    // after the save.
                    if (RemovedFromScript)
                    {
                        // This notice comes after Done, so the done callback sees the result
                        // before listeners refresh.
                        OnRepoChanged(new AppLib.RepositoryResultEventArgs() { Success = true });
                    }
                }
                );
            seq.TargetId = this.TargetId;
            seq.Tunnel = this.TargetTunnel;
            // Before anything is compiled, IO actions and notifications are converted to the
            // unit's script version. Behaviors the unit does not know are removed, and
            // RemovedFromScript records whether that happened.
            if (IoModulesSupported && !NotSupportedScriptsInTheUnit)
            {
                RemovedFromScript = false;
                Int32 tmpCurrConvCount = 0;

                // Notifications are converted first, then IO actions. Both use the unit's script
                // version, which then becomes ScriptVersion.
                tmpCurrConvCount += this._notifRepo.ConvertNotifications(this.diRepo.DeviceInfo.ScriptVersion) ? 1 : 0;
                tmpCurrConvCount += this.ConvertIoConfiguration(this.diRepo.DeviceInfo.ScriptVersion) ? 1 : 0;
                ScriptVersion = this.diRepo.DeviceInfo.ScriptVersion;


                RemovedFromScript = tmpCurrConvCount > 0;

                // SaveScriptsHelper returns null when compilation succeeded. Any text it returns
                // means failure, so the temp files are removed and nothing is sent to the unit.
                if (!string.IsNullOrEmpty(this.SaveScriptsHelper()))
                {
                    tmpFileHelper.Delete();
                    this.DeleteTmpScriptFiles();
                    AppLib.RepositoryResultEventArgs e = new AppLib.RepositoryResultEventArgs() { Success = false, Info = SharedStrings.Resources.InvalidScript };
                    this.Done(e);
                    return;
                }
            }
            // The settings temp file is written only after scripts compiled. A compile failure
            // returns earlier, having deleted the temp files.
            this.SaveCfgHelper();

            seq.BusyString = SharedStrings.Resources.ConfigurationRepositorySavingBusyString;

            if(IoModulesSupported && !NotSupportedScriptsInTheUnit)
            {
                // Notifications are queued first. The completion handler checks Transactions[0]
                // and relies on this position.
                seq.Add(new SendFile("/cfg/notifications_settings.xml", tmpNotificationsFileHelper.FullName));

                   // The IO module settings and the IO events script are sent only when the remote
                   // host reports this description.
                   if(this.lnMain.RemoteHostSupportedDescription == "CENTRAL_UNIT")
                   {
                       seq.Add(new SendFile("/cfg/io_module_settings.xml", tmpIOFileHelper.FullName));
                       // The compiled IO events script is uploaded only if at least one input has
                       // an activation or deactivation action. Otherwise the script is removed
                       // from the unit.
                       if (IOConfiguration.IOModules.Exists(c => Array.Exists(c.Inputs, (i) => i.ActivationAction != null || i.DeactivationAction != null)))
                        {
                            seq.Add(new SendFile("/usr/io_events.luc", tmpIOScriptFileHelper.FullName));
                        }
                        else
                        {
                            seq.Add(new FileRemove("/usr/io_events.luc"));
                        }
                   }

                   // The notification script follows the same rule: it is uploaded when
                   // notifications exist and removed otherwise.
                   if (this._notifRepo.ContainsNotifs())
                   {
                       seq.Add(new SendFile("/usr/notif.luc", tmpNotificationsScriptFileHelper.FullName));
                   }
                   else
                   {
                       seq.Add(new FileRemove("/usr/notif.luc"));
                   }
            }
            
            // The settings file is always queued last, which is why the completion handler reads
            // its result at Count - 1.
            seq.Add(new SendFile("/cfg/settings.xmn", tmpFileHelper.FullName));

            seq.Start();
        }

        /// <summary>
        /// Creates four fresh temp files and fills them: IO settings XML, notifications XML, and
        /// the two compiled scripts. It returns null on success or error text otherwise. Each call
        /// replaces the FileInfo fields, so earlier files must be deleted by their own operation
        /// before this runs again.
        /// </summary>
        private string SaveScriptsHelper()
        {
            tmpIOFileHelper = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };
            tmpIOScriptFileHelper = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };
            tmpNotificationsFileHelper = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };
            tmpNotificationsScriptFileHelper = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };

            // An activated IO script with no text is rejected before anything is compiled.
            if (string.IsNullOrWhiteSpace(this.IOConfiguration.IOScript.Script) && IOConfiguration.IOScript.IsActivated)
            {
                // Returns before anything is serialized. The four temp files exist but are still
                // empty.
                return "Empty string";
            }

            using (StreamWriter sw = tmpIOFileHelper.CreateText())
            {
                XmlSerializer s = new XmlSerializer(typeof(Model.IOModuleSettings));
                // The whole IO configuration is written as XML, the same format that
                // DeserializeIOConfig reads.
                s.Serialize(sw, this.IOConfiguration);
                sw.Close();
            }

            // Compile fills this through ref when it has a message to report.
            string tmpError = null;

            using (StreamWriter sw = tmpNotificationsFileHelper.CreateText())
            {
                // The notification repository writes its own XML format into the notifications
                // temp file.
                this._notifRepo.Serialize(sw);
                sw.Close();
            }

            // The compiler reads the two XML files and writes the two script files. It may fail
            // without setting an error text, in which case a generic message is returned below.
            bool tmpRetVal = luaLibCS.External.Compile(tmpIOFileHelper.FullName, tmpIOScriptFileHelper.FullName, tmpNotificationsFileHelper.FullName, tmpNotificationsScriptFileHelper.FullName, ref tmpError);
            if (!tmpRetVal && tmpError == null)
            {
                return "Compile error.";
            }

            // Text returned from a successful compile is passed through as well. SaveToDevice
            // treats any non-empty text as a failure.
            return tmpError;
        }

        /// <summary>
        /// Compiles the current IO and notification data without saving anything. It returns null
        /// when the scripts compile, or the error text otherwise.
        /// </summary>
        public string VerifyScript()
        {
            // Only the compile result is needed, so every temp file is deleted afterwards.
            string tmpRetVal = SaveScriptsHelper();
            DeleteTmpScriptFiles();
            return tmpRetVal;
        }

        /// <summary>
        /// Deletes the files created by SaveScriptsHelper. The IO script field may still be unset
        /// if SaveScriptsHelper has not run yet.
        /// </summary>
        private void DeleteTmpScriptFiles()
        {
            tmpIOFileHelper.Delete();
            // Unset when no script was compiled yet (a save that sends no scripts).
            tmpIOScriptFileHelper?.Delete();
            tmpNotificationsScriptFileHelper.Delete();
            tmpNotificationsFileHelper.Delete();
        }

        /// <summary>
        /// Writes all options to a new temp settings file in the format SetupRepo reads. The whole
        /// document is built in memory first and written in one call.
        /// </summary>
        private void SaveCfgHelper()
        {
            tmpFileHelper = new System.IO.FileInfo(System.IO.Path.GetTempFileName()) { Attributes = System.IO.FileAttributes.Temporary };
            using (StreamWriter sw = tmpFileHelper.CreateText())
            {
                StringBuilder serStr = new StringBuilder();
                serStr.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                // The root element carries the configuration version and a namespace built from
                // the device name. ParseSett later reads the version back as the first attribute
                // of the root.
                serStr.AppendLine(string.Format("<LN2Database version=\"{0}\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"urn:vendor.example:{1}:database:1.0\" xsi:schemaLocation=\"urn:vendor.example:{1}:database:1.0 scheme.xsd\">", Configuration.Version, this._deviceName));
                // Options are written in list order, and each one becomes one self-closing element
                // produced by Serialize.
                foreach (ConfigurationItem item in Configuration.Options)
                {
                    serStr.AppendLine(this.Serialize(item));
                }
                serStr.AppendLine("</LN2Database>");
                sw.Write(serStr.ToString());
            }
        }

        /// <summary>
        /// Because a handler is passed to XmlSchema.Read, schema errors are reported here instead
        /// of thrown. The empty body lets reading continue.
        /// </summary>
        private void OnValidationError(object sender, ValidationEventArgs e)
        {
        }

        /// <summary>
        /// Moves the current values into a configuration built from the schema of the unit's
        /// firmware, keyed by the unit's schema CRC. TryConvertCfg reports what this conversion
        /// will change.
        /// </summary>
        public void ConvertCfg()
        {
            string v = this.diRepo.DeviceInfo.FwVersion.ToShortVersionString();
            // The CRC is passed explicitly, so NewCfg looks up the exact schema the unit uses
            // rather than any schema of that version.
            var newCfg = this.NewCfg(v, this.diRepo.DeviceInfo.SchemeCrc);

            // Values are carried over by code into the schema of the unit's firmware, and any
            // value outside the new limits is truncated. Options that are not in the new schema
            // are dropped, and new options keep their defaults.
            Dictionary<string, ConfigurationItem> dic = newCfg.Options.ToDictionary((it) => it.Code);
            foreach (ConfigurationItem item in this.Configuration.Options)
            {
                ConfigurationItem newItem;
                // Both codes come from schema element names, so an option kept across versions
                // keeps the same code.
                if (dic.TryGetValue(item.Code, out newItem))
                {
                    newItem.Value = item.Value;
                    newItem.truncateValue();
                }
            }

            // The new Configuration object replaces the old one. Holders of the previous object no
            // longer see changes.
            this.Configuration = newCfg;
            this.OnRepoChanged(new AppLib.RepositoryResultEventArgs() { Success = true });
        }

        /// <summary>
        /// Starts from the newest schema version in db, an empty IO configuration and fresh
        /// notifications. It then tells listeners that everything changed.
        /// </summary>
        public void NewCfg()
        {
            this.Configuration = this.NewCfg(this.db.GetLatestVersion());
            SetIOConfiguration(this.NewIOCfg(), true, luaLibCS.External.GetScriptVersion());
            ScriptVersion = _notifRepo.NewNotifications();
            logger.Info("new cfg end.");
            this.OnRepoChanged(new AppLib.RepositoryResultEventArgs() { Success = true });
        }

        /// <summary>
        /// Builds an IO configuration with no actions, an empty script and a fixed grid of modules
        /// and ports, using the counts in RealTimeDataRepository.
        /// </summary>
        private Model.IOModuleSettings NewIOCfg()
        {
            Model.IOModuleSettings sett = new Model.IOModuleSettings();
            sett.IOActions = new List<IOActionModel>();
            sett.IOScript = new IOScriptModel();
            sett.IOModules = new List<IOModuleModel>();

            // A default configuration has 8 modules, each with 4 inputs and 4 outputs, all
            // numbered from 1.
            for (int i = 0; i < RealTimeDataRepository.IO_MODULES_COUNT; i++)
            {
                Model.IOModuleModel unit = new Model.IOModuleModel() { Idx = i + 1 };
                unit.Inputs = new Model.IOInputModel[RealTimeDataRepository.IO_PORTS_COUNT];
                unit.Outputs = new Model.IOOutputModel[RealTimeDataRepository.IO_PORTS_COUNT];
                for (int j = 0; j < RealTimeDataRepository.IO_PORTS_COUNT; j++)
                {
                    unit.Inputs[j] = new Model.IOInputModel() { Idx = j + 1 };
                }
                for (int k = 0; k < RealTimeDataRepository.IO_PORTS_COUNT; k++)
                {
                    unit.Outputs[k] = new Model.IOOutputModel() { Idx = k + 1 };
                }
                sett.IOModules.Add(unit);
            }
            return sett;
        }

        /// <summary>
        /// Builds a configuration from a cached schema alone. Every option starts with its schema
        /// default, and password defaults are also turned into hashes.
        /// </summary>
        private Model.Configuration NewCfg(string version, uint? crc = null)
        {
            // Without a CRC, the overload that takes an out parameter fills tmpCrc from the schema
            // it finds.
            uint tmpCrc = crc != null ? (uint)crc : 0;

            XmlSchema schema = null;
            if (crc != null)
            {
                schema = this.db.GetSchema(version, tmpCrc);
            }
            else
            {
                schema = this.db.GetSchema(version, out tmpCrc);
            }

            Model.Configuration config = new Model.Configuration
            {
                Version = version,
                Crc = tmpCrc
            };
            // The settings are the xs:all children of the first global element in the schema. Each
            // child's attributes describe one setting.
            XmlSchemaAll all = (schema.Elements.Values.Cast<XmlSchemaElement>().First().ElementSchemaType as XmlSchemaComplexType).ContentTypeParticle as XmlSchemaAll;
            if (all != null)
            {
                foreach (XmlSchemaElement item in all.Items)
                {
                    XmlSchemaComplexType itemType = item.ElementSchemaType as XmlSchemaComplexType;
                    if (itemType != null)
                    {
                        IEnumerable<XmlSchemaAttribute> attrs = itemType.AttributeUses.Values.Cast<XmlSchemaAttribute>();

                        // The item is added to Options before its fields are set. An exception
                        // later in the loop therefore leaves a partly built item in the list.
                        Model.ConfigurationItem prop = new Model.ConfigurationItem(this.diRepo.DeviceInfo.UnitType);
                        config.Options.Add(prop);
                        prop.Code = item.Name;
                        prop.Name = attrs.First((att) => att.Name == "name").DefaultValue;
                        // A type attribute whose schema type is not in typeSchemaDeserDict throws
                        // KeyNotFoundException.
                        prop.Type = typeSchemaDeserDict[attrs.First((att) => att.Name == "type").SchemaTypeName.Name];

                        XmlSchemaAttribute attrIsVisible = attrs.FirstOrDefault((c) => c.Name == "is_visible");
                        // Only the exact value "0" hides an option. A missing attribute or any
                        // other value leaves it visible.
                        prop.IsVisible = (attrIsVisible == null || attrIsVisible.DefaultValue != "0");

                        XmlSchemaAttribute attrenum_value = attrs.FirstOrDefault((c) => c.Name == "enum_values");
                        if (attrenum_value != null)
                        {
                            prop.Type = SettingsType.EnumType;

                            // Default and current value are parsed separately. Both are boxed
                            // longs, so changing one does not affect the other.
                            prop.DefaultValue = long.Parse(attrs.First((att) => att.Name == "value").DefaultValue);
                            prop.Value = long.Parse(attrs.First((att) => att.Name == "value").DefaultValue);

                            prop.EnumValues = new List<Model.IntegerTypeEnumItem>();
                            // enum_values has the form "(text:number,...)". For example,
                            // "(Off:0,On:1)" gives the items ("Off", 0) and ("On", 1). An entry
                            // without ':' or with a value that is not an integer throws.
                            foreach (string valuetAndName in attrenum_value.DefaultValue.Trim(new char[] { '(', ')' }).Split(new char[] { ',' }))
                            {
                                string[] spl = valuetAndName.Split(new char[] { ':' });
                                prop.EnumValues.Add(new Model.IntegerTypeEnumItem(spl[0], Int64.Parse(spl[1])));
                            }
                            
                            prop.IsDefaultValueVisible = true;
                            prop.Validator = new Model.ConfigurationItemValidator() { Required = false };
                        }
                        else if (prop.Type == SettingsType.TimeIntervalType)
                        {
                            prop.DefaultValue = new DateTimeInterval
                            {
                                StartValue = (DateTime)ParseValue(attrs.First((att) => att.Name == "startvalue").DefaultValue, SettingsType.TimeType),
                                EndValue = (DateTime)ParseValue(attrs.First((att) => att.Name == "endvalue").DefaultValue, SettingsType.TimeType)
                            };
                            // Clone gives Value its own interval object, so editing Value does not
                            // change DefaultValue.
                            prop.Value = (prop.DefaultValue as DateTimeInterval).Clone();

                            prop.Validator = new Model.ConfigurationItemValidator() { Required = true };
                        }
                        else if (prop.Type == SettingsType.PasswordType)
                        {
                            // VersionInt[1] is treated as the minor version. Below 5, the default
                            // value itself is kept as the hash.
                            if (int.Parse(config.VersionInt[1]) < 5)
                            {
                                prop.Hash = prop.DefaultValue;
                            }
                            else
                            {
                                // Example: an empty or null default gives a null hash. Any other
                                // default is hashed, and the first 30 characters are kept.
                                prop.Hash = (prop.DefaultValue == null || string.IsNullOrEmpty(prop.DefaultValue.ToString())) ? null : pclibCS.External.Externals.ComputeHash(prop.DefaultValue.ToString()).Substring(0, 30);
                            }
                            prop.IsDefaultValueVisible = true;

                            prop.Validator = new Model.ConfigurationItemValidator();

                            // itemType.Attributes lists the attributes declared on the type
                            // itself, which is where min_len, max_len, pattern and
                            // default_password live.
                            foreach (XmlSchemaObject schemaItem in itemType.Attributes)
                            {
                                XmlSchemaAttribute attr = (XmlSchemaAttribute)schemaItem;
                                if (attr.Name == "min_len")
                                {
                                    prop.Validator.MinLength = (long)int.Parse(attr.DefaultValue);
                                    // Example: min_len 0 leaves the password optional, and min_len
                                    // 8 makes it required.
                                    prop.Validator.Required = prop.Validator.MinLength > 0;
                                }
                                else if (attr.Name == "max_len")
                                {
                                    prop.Validator.MaxLength = (long)int.Parse(attr.DefaultValue);
                                }
                                else if (attr.Name == "pattern")
                                {
                                    prop.Validator.RegExpr = attr.DefaultValue;
                                    // Regex comments carry metadata. In
                                    // "^\d+$(?#Key)(?#typedef_ipv4)", the first comment gives the
                                    // help key "Key". The second comment, if present and known,
                                    // overrides the setting type.
                                    string[] tmpExprHelp = attr.DefaultValue.Split(new string[] { "(?#" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (tmpExprHelp.Length > 1)
                                    {
                                        // The text before the first ')' of the second part becomes
                                        // the help key. A part with no ')' makes Remove throw.
                                        string tmpExprHelpStr = (tmpExprHelp[1].Remove(tmpExprHelp[1].IndexOf(')')));
                                        prop.Validator.RegExprHelpKey = tmpExprHelpStr;
                                    }
                                }
                                else if (attr.Name == "default_password")
                                {
                                    prop.DefaultValue = attr.DefaultValue;
                                    // A default_password attribute overrides the hash computed
                                    // above with the hash of that password.
                                    prop.Hash = pclibCS.External.Externals.ComputeHash(attr.DefaultValue).Substring(0, 30);
                                }
                            }

                            // The default value is marked visible only when there is no default
                            // password.
                            prop.IsDefaultValueVisible = string.IsNullOrEmpty((string)prop.DefaultValue);
                        }
                        else
                        {
                            XmlSchemaAttribute tmpAttrValues = attrs.First((att) => att.Name == "value");

                            // DefaultValue and Value start as the same object. This is harmless
                            // because the parsed values are strings, boxed numbers or DateTime
                            // values.
                            prop.DefaultValue = prop.Value = ParseValue(tmpAttrValues.DefaultValue, prop.Type);
                            // An option is required when its value attribute is declared with
                            // use="required".
                            prop.Validator = new Model.ConfigurationItemValidator() { Required = tmpAttrValues.Use == XmlSchemaUse.Required };
                            if (tmpAttrValues.SchemaType != null)
                            {
                                XmlSchemaAttribute tmpAttrInterp = attrs.FirstOrDefault((att) => att.Name == "interpretation");
                                if (tmpAttrInterp != null)
                                {
                                    // The interpretation text is looked up in resources under
                                    // "ConfigurationEditor_" plus the attribute value. A missing
                                    // key gives null.
                                    prop.Interpr = SharedStrings.Resources.ResourceManager.GetString("ConfigurationEditor_" + tmpAttrInterp.DefaultValue);
                                }

                                // Only restrictions carry facets. A value type built another way
                                // gets no limits from the schema.
                                XmlSchemaSimpleTypeRestriction restr = tmpAttrValues.SchemaType.Content as XmlSchemaSimpleTypeRestriction;
                                if(restr != null)
                                {
                                    foreach (XmlSchemaObject restriction in restr.Facets)
                                    {
                                        if (restriction is XmlSchemaPatternFacet)
                                        {
                                            XmlSchemaPatternFacet rr = restriction as XmlSchemaPatternFacet;
                                            string tmpPattern = rr.Value;
                                            prop.Validator.RegExpr = tmpPattern;
                                            string[] tmpExprHelp = tmpPattern.Split(new string[] { "(?#" }, StringSplitOptions.RemoveEmptyEntries);
                                            if (tmpExprHelp.Length > 1)
                                            {
                                                string tmpExprHelpStr = (tmpExprHelp[1].Remove(tmpExprHelp[1].IndexOf(')')));
                                                    
                                                prop.Validator.RegExprHelpKey = tmpExprHelpStr;
                                            }

                                            // Example: "^\d+$(?#Key)(?#typedef_ipv4)" splits into
                                            // "^\d+$", "Key)" and "typedef_ipv4)". That yields
                                            // help key Key and type Ipv4Type. An unknown third
                                            // name leaves the type unchanged.
                                            if (tmpExprHelp.Length > 2)
                                            {
                                                string tmpExprHelpStr = (tmpExprHelp[2].Remove(tmpExprHelp[2].IndexOf(')')));
                                                if (this.typeSchemaDeserDict.Any((c) => c.Key == tmpExprHelpStr))
                                                {
                                                   prop.Type= this.typeSchemaDeserDict[tmpExprHelpStr];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Every facet except a pattern must have an integer
                                            // value, or this throws.
                                            long tmpVal = long.Parse(((XmlSchemaFacet)restriction).Value);
                                            // Only the four facet kinds below set a limit. Other
                                            // numeric facets are parsed and ignored.
                                            if (restriction is XmlSchemaMinInclusiveFacet)
                                            {
                                                prop.Validator.MinVal = tmpVal;
                                            }
                                            else if (restriction is XmlSchemaMaxInclusiveFacet)
                                            {
                                                prop.Validator.MaxVal = tmpVal;
                                            }else if (restriction is XmlSchemaMinLengthFacet)
                                            {
                                                prop.Validator.MinLength =tmpVal;
                                            }
                                            else if (restriction is XmlSchemaMaxLengthFacet)
                                            {
                                                prop.Validator.MaxLength = tmpVal;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return config;
        }

        /// <summary>
        /// Builds one ConfigurationItem per element of the schema's xs:all group, reads the
        /// settings document into a DataSet, and copies each table's values into the matching item.
        /// It returns false after emptying the options and reporting NotProperScheme when any step
        /// throws.
        /// </summary>
        private bool SetupRepo(XmlDocument sett, Stream schemaStr)
        {
            try
            {

                Dictionary<string, Model.ConfigurationItem> list = new Dictionary<string, Model.ConfigurationItem>();
                DataSet data = new DataSet();
                // ReadXmlSchema reads from the stream's current position, so callers pass the
                // schema stream positioned at its start.
                data.ReadXmlSchema(schemaStr);
                // The settings document is read through an XmlNodeReader, so it is not parsed a
                // second time.
                data.ReadXml(new XmlNodeReader(sett));

                // ReadXmlSchema has consumed the stream, so it is rewound before the schema
                // objects are read from it again.
                schemaStr.Seek(0, System.IO.SeekOrigin.Begin);
                XmlSchema schema = XmlSchema.Read(schemaStr, new ValidationEventHandler(this.OnValidationError));
                XmlSchemaSet set = new XmlSchemaSet();
                set.Add(schema);
                set.Compile();
                // Compiling the set fills ElementSchemaType and AttributeUses, which the loop
                // below depends on. The compiled schema is then taken back out of the set.
                schema = set.Schemas().Cast<XmlSchema>().First();

                XmlSchemaAll all = (schema.Elements.Values.Cast<XmlSchemaElement>().First().ElementSchemaType as XmlSchemaComplexType).ContentTypeParticle as XmlSchemaAll;
                if (all != null)
                {
                    foreach (XmlSchemaElement item in all.Items)
                    {
                        // An entry is created for every element, even one without a complex type,
                        // so that each table name found in the data has a target.
                        Model.ConfigurationItem it = new Model.ConfigurationItem(this.diRepo.DeviceInfo.UnitType);
                        // Items are keyed by element name. A repeated name would replace the
                        // earlier item.
                        list[item.Name] = it;
                        XmlSchemaComplexType itemType = item.ElementSchemaType as XmlSchemaComplexType;
                        if (itemType != null)
                        {
                            IEnumerable<XmlSchemaAttribute> attrs = itemType.AttributeUses.Values.Cast<XmlSchemaAttribute>();

                            it.Name = attrs.First((att) => att.Name == "name").DefaultValue;
                            it.Type = typeSchemaDeserDict[attrs.First((att) => att.Name == "type").SchemaTypeName.Name];

                            XmlSchemaAttribute tmpAttVis = attrs.FirstOrDefault((c) => c.Name == "is_visible");
                            it.IsVisible = (tmpAttVis == null || tmpAttVis.DefaultValue != "0");

                            XmlSchemaAttribute attrenum_value = attrs.FirstOrDefault((c) => c.Name == "enum_values");
                            if (attrenum_value != null)
                            {
                                it.Type = SettingsType.EnumType;

                                // The enum default is parsed as a long through ParseValue.
                                it.DefaultValue = ParseValue(attrs.First((att) => att.Name == "value").DefaultValue, SettingsType.EnumType);

                                it.EnumValues = new List<Model.IntegerTypeEnumItem>();
                                foreach (string valuetAndName in attrenum_value.DefaultValue.Trim(new char[] { '(', ')' }).Split(new char[] { ',' }))
                                {
                                    string[] spl = valuetAndName.Split(new char[] { ':' });
                                    it.EnumValues.Add(new Model.IntegerTypeEnumItem(spl[0], Int64.Parse(spl[1])));
                                }

                                it.IsDefaultValueVisible = true;
                                it.Validator = new Model.ConfigurationItemValidator() { Required = false };
                            }
                            else if (it.Type == SettingsType.TimeIntervalType)
                            {
                                it.DefaultValue = new DateTimeInterval
                                {
                                    StartValue = (DateTime)ParseValue(attrs.First((att) => att.Name == "startvalue").DefaultValue, SettingsType.TimeType),
                                    EndValue = (DateTime)ParseValue(attrs.First((att) => att.Name == "endvalue").DefaultValue, SettingsType.TimeType)
                                };

                                // Value is left unset here. Deserialize fills it from the settings
                                // row or from the column default.
                                it.Validator = new Model.ConfigurationItemValidator() { Required = true };
                            }
                            else
                            {
                                XmlSchemaAttribute tmpAttrVal = attrs.First((att) => att.Name == "value");
                                // Only the default is set here. Deserialize assigns the current
                                // value afterwards from the settings data.
                                it.DefaultValue = ParseValue(tmpAttrVal.DefaultValue, it.Type);
                                it.Validator = new Model.ConfigurationItemValidator() { Required = tmpAttrVal.Use == XmlSchemaUse.Required };
                                if (tmpAttrVal.SchemaType != null)
                                {
                                    XmlSchemaAttribute tmpAttrInterp = attrs.FirstOrDefault((att) => att.Name == "interpretation");
                                    if (tmpAttrInterp != null)
                                    {
                                        it.Interpr = SharedStrings.Resources.ResourceManager.GetString("ConfigurationEditor_" + tmpAttrInterp.DefaultValue);
                                    }

                                    XmlSchemaSimpleTypeRestriction restr= tmpAttrVal.SchemaType.Content as XmlSchemaSimpleTypeRestriction;

                                    // For passwords, the limits come from attributes on the type,
                                    // not from facets. Unlike NewCfg, no hash is computed here,
                                    // because Deserialize loads the stored hash.
                                    if (it.Type == SettingsType.PasswordType)
                                    {
                                        foreach (XmlSchemaObject schemaItem in itemType.Attributes)
                                        {
                                            XmlSchemaAttribute attr = (XmlSchemaAttribute)schemaItem;
                                            if (attr.Name == "min_len")
                                            {
                                                it.Validator.MinLength = (long)int.Parse(attr.DefaultValue);
                                                it.Validator.Required = it.Validator.MinLength > 0;
                                            }
                                            else if (attr.Name == "max_len")
                                            {
                                                it.Validator.MaxLength = (long)int.Parse(attr.DefaultValue);
                                            }
                                            else if (attr.Name == "pattern")
                                            {
                                                it.Validator.RegExpr = attr.DefaultValue;
                                                string[] tmpExprHelp = attr.DefaultValue.Split(new string[] { "(?#" }, StringSplitOptions.RemoveEmptyEntries);
                                                if (tmpExprHelp.Length > 1)
                                                {
                                                    string tmpExprHelpStr = (tmpExprHelp[1].Remove(tmpExprHelp[1].IndexOf(')')));
                                                    it.Validator.RegExprHelpKey = tmpExprHelpStr;
                                                }
                                            }
                                            else if (attr.Name == "default_password")
                                            {
                                                // The default password is kept as plain text in
                                                // DefaultValue, and IsDefaultValueVisible becomes
                                                // false.
                                                it.DefaultValue = attr.DefaultValue;
                                            }
                                        }
                                        it.IsDefaultValueVisible = string.IsNullOrEmpty((string)it.DefaultValue);
                                    }
                                    else
                                    {
                                        // For other types, the facets of the value restriction set
                                        // the pattern, numeric limits and length limits in the
                                        // same way as NewCfg.
                                        foreach (XmlSchemaObject restriction in restr.Facets)
                                        {
                                            if (restriction is XmlSchemaPatternFacet)
                                            {
                                                XmlSchemaPatternFacet rr = restriction as XmlSchemaPatternFacet;
                                                string tmpPattern = rr.Value;
                                                it.Validator.RegExpr = tmpPattern;
                                                string[] tmpExprHelp = tmpPattern.Split(new string[] { "(?#" }, StringSplitOptions.RemoveEmptyEntries);
                                                if (tmpExprHelp.Length > 1)
                                                {
                                                    string tmpExprHelpStr = (tmpExprHelp[1].Remove(tmpExprHelp[1].IndexOf(')')));

                                                    it.Validator.RegExprHelpKey = tmpExprHelpStr;
                                                }

                                                if (tmpExprHelp.Length > 2)
                                                {
                                                    string typestr = (tmpExprHelp[2].Remove(tmpExprHelp[2].IndexOf(')')));
                                                    if (this.typeSchemaDeserDict.Any((c) => c.Key == typestr))
                                                    {
                                                        it.Type = this.typeSchemaDeserDict[typestr];
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                long tmpVal = long.Parse(((XmlSchemaFacet)restriction).Value);
                                                if (restriction is XmlSchemaMinInclusiveFacet)
                                                {
                                                    it.Validator.MinVal = tmpVal;
                                                }
                                                else if (restriction is XmlSchemaMaxInclusiveFacet)
                                                {
                                                    it.Validator.MaxVal = tmpVal;
                                                }
                                                else if (restriction is XmlSchemaMinLengthFacet)
                                                {
                                                    it.Validator.MinLength = tmpVal;
                                                }
                                                else if (restriction is XmlSchemaMaxLengthFacet)
                                                {
                                                    it.Validator.MaxLength = tmpVal;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }



                // Table 0 is skipped. Every later table must be named after a schema element that
                // has a key in list. If it does not, the lookup throws and the catch below reports
                // NotProperScheme.
                for (int i = 1; i < data.Tables.Count; i++)
                {
                    // DataSet creates a table for every complex element of the schema, so an
                    // option absent from the settings file still arrives here with no rows.
                    // Deserialize then falls back to the column default.
                    this.Deserialize(data.Tables[i], list[data.Tables[i].TableName]);
                }
                
                // Options are replaced through the dispatcher because this method also runs on the
                // worker task that LoadFromFileAsync starts.
                Application.Current.Dispatcher.Invoke(new Action<List<Model.ConfigurationItem>>((List<Model.ConfigurationItem> d) =>
                {
                    // Options is replaced as one new list, so listeners never see a half-filled
                    // list.
                    this.Configuration.Options = d;
                }), list.Select((e) => e.Value).ToList());
                return true;
            }
            catch
            {
                // On any parse failure the options are emptied. This makes Dirty false and reports
                // NotProperScheme instead of throwing; false tells the caller.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.Configuration.Options.Clear();
                    this.OnRepoChanged(new AppLib.RepositoryResultEventArgs() { Success = false, Info = SharedStrings.Resources.NotProperScheme });
                });
                return false;
            }
        }

        /// <summary>
        /// Compares the current options with the schema of the unit's firmware without changing
        /// anything. It reports added options with their defaults, values that would be clamped or
        /// cut, and options that would disappear.
        /// </summary>
        public ConfigurationConversionReport TryConvertCfg()
        {
            string v = this.diRepo.DeviceInfo.FwVersion.ToShortVersionString();
            uint crc = this.diRepo.DeviceInfo.SchemeCrc;

            // The schema must already be cached under the unit's firmware version and CRC.
            XmlSchema schema = this.db.GetSchema(v, crc);

            ConfigurationConversionReport report = new ConfigurationConversionReport();
            // Codes are compared without their first character, which is the underscore that
            // Serialize adds. Duplicate keys would throw.
            Dictionary<string, ConfigurationItem> dic = this.Configuration.Options.ToDictionary((it) => it.Code.Substring(1));

            XmlSchemaAll all = (schema.Elements.Values.Cast<XmlSchemaElement>().First().ElementSchemaType as XmlSchemaComplexType).ContentTypeParticle as XmlSchemaAll;
            // Every element here must have a complex type with a type attribute and a name
            // attribute. Otherwise a cast or First() throws.
            foreach (XmlSchemaObject item in all.Items)
            {
                XmlSchemaElement element = (XmlSchemaElement)item;

                IEnumerable<XmlSchemaAttribute> attrs = (element.ElementSchemaType as XmlSchemaComplexType).AttributeUses.Values.Cast<XmlSchemaAttribute>();

                string desc = attrs.First((att) => att.Name == "name").DefaultValue;
                XmlSchemaAttribute type = attrs.First((att) => att.Name == "type");
                XmlSchemaAttribute val = attrs.FirstOrDefault((att) => att.Name == "value");
                // Options without a value attribute report a null default in the added message.
                string sval = val?.DefaultValue;
                // Stripping the first character matches the form used for the stored codes, so the
                // two sides can be compared.
                string elementName = element.Name.Substring(1);

                ConfigurationItem change;
                if (!dic.TryGetValue(elementName, out change))
                {
                    if (typeSchemaDeserDict[type.SchemaTypeName.Name] == SettingsType.TimeIntervalType)
                    {
                        string val1 = attrs.First((att) => att.Name == "startvalue").DefaultValue;
                        string val2 = attrs.First((att) => att.Name == "endvalue").DefaultValue;
                        // An added interval option is reported as "start-end".
                        sval = val1 + "-" + val2;
                        report.Changes.Add(new ConfigurationConversionChange() { Type = ConfigurationConversionType.ADDED, Message = string.Format(SharedStrings.Resources.Cfg_OptionAdded, desc, sval) });
                    }
                    else
                    {
                        report.Changes.Add(new ConfigurationConversionChange() { Type = ConfigurationConversionType.ADDED, Message = string.Format(SharedStrings.Resources.Cfg_OptionAdded, desc, sval) });
                    }
                }
                else
                {
                    // Matched options are removed here. Whatever remains after the loop is
                    // reported as removed.
                    dic.Remove(elementName);
                    if (val?.SchemaType != null)
                    {
                        XmlSchemaSimpleTypeRestriction restr = (val.SchemaType.Content as XmlSchemaSimpleTypeRestriction);
                        if (restr != null)
                        {
                            if (change.Type == SettingsType.IntegerType || change.Type == SettingsType.LongIntegerType)
                            {
                                foreach (XmlSchemaObject restriction in restr.Facets)
                                {
                                    // Every facet is parsed as a number, so integer options are
                                    // expected to carry only numeric facets.
                                    long tmpRes = long.Parse(((XmlSchemaFacet)restriction).Value);
                                    if (restriction is XmlSchemaMinInclusiveFacet)
                                    {
                                        // The report only describes changes. The values themselves
                                        // are clamped later by ConvertCfg through truncateValue.
                                        if ((long)change.Value < tmpRes)
                                        {
                                            // Example: a stored value of 3 with minInclusive 5
                                            // reports 3 truncated to 5.
                                            report.Changes.Add(new ConfigurationConversionChange() { Type = ConfigurationConversionType.TRUNCATION, Message = string.Format(SharedStrings.Resources.Cfg_OptionTruncated, desc, change.Value, tmpRes) });
                                        }
                                    }
                                    else if (restriction is XmlSchemaMaxInclusiveFacet)
                                    {
                                        if ((long)change.Value > tmpRes)
                                        {
                                            report.Changes.Add(new ConfigurationConversionChange() { Type = ConfigurationConversionType.TRUNCATION, Message = string.Format(SharedStrings.Resources.Cfg_OptionTruncated, desc, change.Value, tmpRes) });
                                        }
                                    }
                                }
                            }
                            else if (change.Type == SettingsType.StringType || change.Type == SettingsType.TelephoneNrType || change.Type == SettingsType.MaskedStringType)
                            {
                                foreach (XmlSchemaObject restriction in restr.Facets)
                                {
                                    if (!(restriction is XmlSchemaPatternFacet))
                                    {
                                        // Example: "ABCDEFGHIJ" with maxLength 8 is reported as
                                        // becoming "ABCDEFGH". Pattern facets are skipped before
                                        // parsing.
                                        int tmpRes = int.Parse(((XmlSchemaFacet)restriction).Value);
                                        if (restriction is XmlSchemaMaxLengthFacet)
                                        {
                                            if (change.Value.ToString().Length > tmpRes)
                                            {
                                                // The message shows both the old value and its
                                                // truncated form.
                                                report.Changes.Add(new ConfigurationConversionChange() { Type = ConfigurationConversionType.TRUNCATION, Message = string.Format(SharedStrings.Resources.Cfg_OptionTruncated, desc, change.Value, change.Value.ToString().Substring(0, tmpRes)) });
                                            }
                                        }
                                    }
                                }
                            }
                            else if (change.Type == SettingsType.PasswordType)
                            {
                                foreach (XmlSchemaObject restriction in restr.Facets)
                                {
                                    if (!(restriction is XmlSchemaPatternFacet))
                                    {
                                        int tmpRes = int.Parse(((XmlSchemaFacet)restriction).Value);
                                        if (restriction is XmlSchemaMaxLengthFacet)
                                        {
                                            // Passwords are checked by the length of their stored
                                            // hash, not by their value.
                                            if (change.Hash.ToString().Length > tmpRes)
                                            {
                                                report.Changes.Add(new ConfigurationConversionChange() { Type = ConfigurationConversionType.TRUNCATION, Message = string.Format(SharedStrings.Resources.Cfg_OptionTruncatedShort, desc) });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Each option left in the dictionary has no element in the new schema. It is reported
            // with its name and current value.
            foreach (KeyValuePair<string, ConfigurationItem> item in dic)
            {
                ConfigurationItem c = item.Value;
                report.Changes.Add(new ConfigurationConversionChange() { Type = ConfigurationConversionType.REMOVED, Message = string.Format(SharedStrings.Resources.Cfg_OptionRemoved, c.Name, c.Value) });
            }

            return report;
        }

        /// <summary>
        /// Restores every option to the value recorded by the last Commit, then tells listeners to
        /// refresh.
        /// </summary>
        public void Revert()
        {
            foreach (ConfigurationItem item in this.Configuration.Options)
            {
                if (item.Type == SettingsType.TimeIntervalType)
                {
                    // Intervals are cloned so that later edits to Value do not also change
                    // OldValue. Commit clones in the same way.
                    item.Value = item.OldValue != null ? (item.OldValue as DateTimeInterval).Clone() : null;
                }
                else
                {
                    item.Value = item.OldValue;
                }
            }

            this.OnRepoChanged(new AppLib.RepositoryResultEventArgs() { Success = true });
        }

        /// <summary>
        /// Records the current values as the baseline. SaveToFile calls it, and SaveToDevice calls
        /// it only when the upload succeeds.
        /// </summary>
        public void Commit()
        {
            foreach (ConfigurationItem item in this.Configuration.Options)
            {
                if (item.Type == SettingsType.TimeIntervalType)
                {
                    item.OldValue = item.Value != null ? (item.Value as DateTimeInterval).Clone() : null;
                }
                else
                {
                    item.OldValue = item.Value;
                }
            }
        }

        /// <summary>
        /// Writes one option as a self-closing element. Example: an integer option with code
        /// _timeout and value 30 becomes &lt;_timeout value="30" /&gt;. Intervals use startvalue
        /// and endvalue attributes instead of value.
        /// </summary>
        private string Serialize(ConfigurationItem item)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<");
            // Element names are always written with a leading underscore. TryConvertCfg depends on
            // this because it strips the first character of both the stored codes and the schema
            // element names before comparing them.
            sb.Append((item.Code.StartsWith("_") ? "" : "_") + item.Code);
            if (item.Type == SettingsType.TimeIntervalType)
            {
                sb.Append(" startvalue=\"");
                // A missing start or end time leaves its attribute empty rather than omitting it.
                if (item.Value is DateTimeInterval && ((DateTimeInterval)item.Value).StartValue != null)
                {
                    sb.Append(((DateTimeInterval)item.Value).StartValue.Value.ToString(TIME_FORMAT));
                }
                sb.Append("\" endvalue=\"");
                if (item.Value is DateTimeInterval && ((DateTimeInterval)item.Value).EndValue != null)
                {
                    sb.Append(((DateTimeInterval)item.Value).EndValue.Value.ToString(TIME_FORMAT));
                }
                sb.Append('\"');
            }
            else
            {
                sb.Append(" value=\"");
                // A password is always written, even when no value has been entered, so that the
                // existing hash survives a save.
                if (item.Value != null || item.Type == SettingsType.PasswordType)
                {
                    switch (item.Type)
                    {
                        case SettingsType.DateTimeType:
                            sb.Append(((DateTime)item.Value).ToString(DATETIME_FORMAT));
                            break;
                        case SettingsType.DateType:
                            sb.Append(((DateTime)item.Value).ToString(DATE_FORMAT));
                            break;
                        case SettingsType.TimeType:
                            sb.Append(((DateTime)item.Value).ToString(TIME_FORMAT));
                            break;
                        case SettingsType.PasswordType:
                            if (int.Parse(this.Configuration.VersionInt[0]) == 1 &&
                                int.Parse(this.Configuration.VersionInt[1]) < 5)
                            {
                                // On these versions the entered text is written when present,
                                // otherwise the stored hash. The hash="md5" attribute added below
                                // marks the value.
                                sb.Append(item.Value != null ? item.Value : item.Hash);
                            }
                            else
                            {
                                // On firmware 1.x with minor version below 5, the plain value is
                                // written as it stands. On later firmware only the first 30
                                // characters of the computed hash are written. A null value keeps
                                // the hash that was read from the unit.
                                sb.Append(item.Value == null ? item.Hash : pclibCS.External.Externals.ComputeHash(item.Value.ToString()).Substring(0, 30));
                            }
                            break;
                        case SettingsType.StringType:
                        case SettingsType.MaskedStringType:
                            // Strings are escaped by hand because the element is built as text,
                            // not through an XML writer.
                            string safeStr = item.Value.ToString();

                            // '&' must be replaced first. Otherwise the entities added by the
                            // later replacements would be escaped a second time.
                            safeStr = safeStr.Replace("&", "&amp;");
                            safeStr = safeStr.Replace("<", "&lt;");
                            safeStr = safeStr.Replace(">", "&gt;");
                            safeStr = safeStr.Replace("\"", "&quot;");
                            safeStr = safeStr.Replace("'", "&apos;");

                            sb.Append(safeStr);
                            break;
                        case SettingsType.TelephoneNrType:
                            string val = item.Value.ToString();

                            if (Model.ConfigurationItemValidator.ValidateIpv4Address(val))
                            {
                                string prefix = string.Empty;
                                if (val.StartsWith("sip:"))
                                {
                                    prefix = "sip:";
                                    val = val.Substring("sip:".Length);
                                }

                                val = val.Replace('.', '*');
                                val = val.Replace(':', '#');

                                // A "sip:" prefix is kept in front of the "pp" marker, and
                                // ParseValue strips it in the same order.
                                sb.Append(prefix + "pp" + val);
                            }
                            else
                            {
                                sb.Append(val);
                            }
                            break;
                        default:
                            // Other types, such as integers, enums and IP addresses, are written
                            // with their ToString text.
                            sb.Append(item.Value.ToString());
                            break;
                    }
                }
                sb.Append('\"');
            }

            // Only settings with minor version below 5 mark the password value as md5.
            if (item.Type == SettingsType.PasswordType && int.Parse(this.Configuration.VersionInt[1]) < 5)
            {
                sb.Append(" hash=\"");
                sb.Append("md5");
                sb.Append('\"');
            }
            sb.Append(" />");

            return sb.ToString();
        }

        /// <summary>
        /// Reads the first row of an element's table into the item. When the table has no rows, the
        /// schema column defaults are used. Code is set from the table name, leading underscore
        /// included.
        /// </summary>
        private void Deserialize(DataTable table, Model.ConfigurationItem item)
        {
            DataRow row = null;
            if (table.Rows.Count > 0)
            {
                row = table.Rows[0];
            }

            item.Code = table.TableName;

            if (item.Type == SettingsType.TimeIntervalType)
            {
                DateTimeInterval val = new DateTimeInterval();
                // When the element has no row, the column default from the schema is used.
                val.StartValue = (DateTime)ParseValue(row != null ? row["startvalue"].ToString() : table.Columns["startvalue"].DefaultValue.ToString(), SettingsType.TimeType);
                val.EndValue = (DateTime)ParseValue(row != null ? row["endvalue"].ToString() : table.Columns["endvalue"].DefaultValue.ToString(), SettingsType.TimeType);
                item.Value = val;
            }
            else if (item.Type == SettingsType.PasswordType)
            {
                // For passwords only the stored hash is loaded. Value stays empty until the user
                // enters a new password.
                item.Hash = ParseValue(row != null ? row["value"].ToString() : table.Columns["value"].DefaultValue.ToString(), item.Type);
            }
            else if (item.Type == SettingsType.EnumType)
            {
                // Example: with values Off:0 and On:1, a stored 1 is kept, while a stored 7 is
                // replaced by the schema default.
                long val = (long)ParseValue(row != null ? row["value"].ToString() : table.Columns["value"].DefaultValue.ToString(), item.Type);

                // A stored enum value that is not among the allowed values falls back to the
                // schema default.
                item.Value = item.EnumValues.Find((Model.IntegerTypeEnumItem e) => e.Value == val)  != null ? (object)val : long.Parse(table.Columns["value"].DefaultValue.ToString());
            }
            else if (item.Type == SettingsType.TelephoneNrType)
            {
                // Telephone values pass through ParseValue, which turns the "pp" form back into an
                // address.
                item.Value = ParseValue(row != null ? row["value"].ToString() : table.Columns["value"].DefaultValue.ToString(), item.Type);
            }
            else
            {
                item.Value = ParseValue(row != null ? row["value"].ToString() : table.Columns["value"].DefaultValue.ToString(), item.Type);
            }
        }

        /// <summary>
        /// The inverse of the value formats in Serialize. Types with no case here, such as
        /// intervals and UnknownType, give null, so intervals are parsed part by part as TimeType.
        /// </summary>
        private Object ParseValue(string value, SettingsType type)
        {
            switch (type)
            {
                case SettingsType.IntegerType:
                case SettingsType.LongIntegerType:
                case SettingsType.EnumType:
                    // Integer, long and enum values must be plain integers, or long.Parse throws.
                    return long.Parse(value);

                case SettingsType.StringType:
                case SettingsType.PasswordType:
                case SettingsType.Ipv4Type:
                case SettingsType.Ipv6Type:
                case SettingsType.MaskedStringType:
                    return value;

                case SettingsType.DateTimeType:
                    // Dates and times must match the exact formats defined above, parsed with the
                    // invariant culture. For example, "05.03.2021 14:07:00".
                    return DateTime.ParseExact(value, DATETIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);

                case SettingsType.DateType:
                    return DateTime.ParseExact(value, DATE_FORMAT, System.Globalization.CultureInfo.InvariantCulture);

                case SettingsType.TimeType:
                    return DateTime.ParseExact(value, TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);

                case SettingsType.TelephoneNrType:
                    string prefix = string.Empty;
                    if (value.StartsWith("sip:"))
                    {
                        value = value.Substring("sip:".Length);
                        prefix = "sip:";
                    }

                    if (value.StartsWith("pp"))
                    {
                        string tmp = value.Substring(2);
                        tmp = tmp.Replace('*', '.');
                        tmp = tmp.Replace('#', ':');

                        if (Model.ConfigurationItemValidator.ValidateIpv4Address(tmp))
                        {
                            return prefix + tmp;
                        }
                    }
                    return prefix + value;
                default:
                    return null;
            }
        }

        private SettingsType ParseType(string type)
        {
            SettingsType settingsType;
            if (!this.typeDeserDict.TryGetValue(type, out settingsType))
            {
                // Unknown type names become UnknownType instead of throwing.
                return SettingsType.UnknownType;
            }
            return settingsType;
        }

        /// <summary>
        /// Clearing the options also makes Dirty false.
        /// </summary>
        public override void Reset()
        {
            this.Configuration.Options.Clear();
            this.Configuration.Version = "";
            this.Configuration.Crc = 0;
            // Listeners are told about the emptied configuration before the base class resets its
            // own state.
            this.OnRepoChanged(new AppLib.RepositoryResultEventArgs() { Success = true });
            base.Reset();
        }
    }
}
