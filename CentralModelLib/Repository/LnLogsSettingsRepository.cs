/*
 * Holds the log view settings and find-window state, persisted as .config files in the
 * application's config folder. Loading falls back to defaults when the settings file cannot be
 * read. It then refreshes the group names from the log message strings file and aligns the
 * per-group items to them before raising the repository-changed event. The constructor loads and
 * Dispose saves, so both files round-trip over the object's lifetime; device and generic file
 * operations throw NotSupportedException.
 */
using AppLib;
using CentralModelLib.Model;
using pclibCS;
using pclibCS.External;
using System;
using System.IO;
using System.Linq;

namespace CentralModelLib.Repository
{
    public class LnLogsSettingsRepository : RepositoryBase
    {
        internal const string _FileName = "LogsViewSettings";
        internal const string _FindWindowFileName = "LogsViewFindWindow";

        private FindWindow _findWindow;
        private LnLogsSettings _LogsSettings;

        public FindWindow FindWindow { get { return _findWindow; } }
        public LnLogsSettings LogsSettings { get { return _LogsSettings; } }

        public LnLogsSettingsRepository()
        {
            // Loading here means the change event fires before any handler could be attached to
            // this instance.
            Load();
        }

        public void Save()
        {
            Serializer.Serialize(typeof(LnLogsSettings), GetFileName(_FileName), _LogsSettings);
            Serializer.Serialize(typeof(FindWindow), GetFileName(_FindWindowFileName), _findWindow);
        }

		public void Save(string fullPath)
		{
			// Writes only the settings; the find-window state is left out of files saved to a
			// chosen path.
			Serializer.Serialize(typeof(LnLogsSettings), fullPath, _LogsSettings);
		}

		public void Load()
        {
            if (!Serializer.Deserialize<LnLogsSettings>(GetFileName(_FileName), ref _LogsSettings))
                SetDefaults();
			// Group names are not taken from the saved settings; they are re-read from the strings
			// file the log decoder uses, and a null result throws.
			_LogsSettings._groupStrings = Externals.GetLogGroupIdNames(LnLogsRepository._liftfmtStringsFileName);
			if (_LogsSettings._groupStrings == null) throw new Exception("Log group strings was not loaded.");
            // No fallback here, so FindWindow stays null if its file cannot be read and none was
            // loaded before.
            Serializer.Deserialize<FindWindow>(GetFileName(_FindWindowFileName), ref _findWindow);
            this.LoadGroupIds();
            this.OnRepoChanged(new RepositoryResultEventArgs() { Success = true, Info = "Log settings changed" });
        }

		public void Load(string fullPath)
		{
			if (!Serializer.Deserialize<LnLogsSettings>(fullPath, ref _LogsSettings))
				SetDefaults();
			_LogsSettings._groupStrings = Externals.GetLogGroupIdNames(LnLogsRepository._liftfmtStringsFileName);
			if (_LogsSettings._groupStrings == null) throw new Exception("Log group strings was not loaded.");
			this.LoadGroupIds();
			this.OnRepoChanged(new RepositoryResultEventArgs() { Success = true, Info = "Log settings changed" });
		}

        private string GetFileName(string fileName)
        {
            // Example: _FileName yields LogsViewSettings.config inside the config folder.
            return Path.Combine(AppLib.Settings.CommonSettings.ProgramConfigCompanyAndProductAndAppPath, fileName + ".config");
        }

        private void SetDefaults()
        {
            _LogsSettings = new LnLogsSettings();
            FillLevelIds();
        }

        internal void LoadGroupIds()
        {
            // Aligns GroupIds to the names by index: it appends when the list is short and inserts
            // a new item where the names differ, then trims the tail. Example: items [A,X,B] with
            // names [A,B]; at index 1 B differs from X, so B is inserted giving [A,B,X,B], and
            // trimming to two leaves [A,B] with a new B item replacing the stored one.
            for (int i = 0; i < _LogsSettings._groupStrings.Length; i++)
            {
                if (i >= _LogsSettings.GroupIds.Count)
                    _LogsSettings.GroupIds.Add(new GroupIdItem(_LogsSettings._groupStrings[i]));
                else if (_LogsSettings._groupStrings[i] != _LogsSettings.GroupIds[i].Group)
                    _LogsSettings.GroupIds.Insert(i, new GroupIdItem(_LogsSettings._groupStrings[i]));
            }

            for (int i = _LogsSettings.GroupIds.Count - 1; i >= _LogsSettings._groupStrings.Length; i--)
                _LogsSettings.GroupIds.RemoveAt(i);
        }

        private void FillLevelIds()
        {
            // Called only for defaults, so fresh settings show all five levels, from Major to
            // Detail.
            _LogsSettings.LevelIds.Add(new LevelItem() { Level = LnLogs.Defs.LevelStrings[ELnLogLevel.Major], Show = true});
            _LogsSettings.LevelIds.Add(new LevelItem() { Level = LnLogs.Defs.LevelStrings[ELnLogLevel.Minor], Show = true });
            _LogsSettings.LevelIds.Add(new LevelItem() { Level = LnLogs.Defs.LevelStrings[ELnLogLevel.Info], Show = true });
            _LogsSettings.LevelIds.Add(new LevelItem() { Level = LnLogs.Defs.LevelStrings[ELnLogLevel.Debug], Show = true });
            _LogsSettings.LevelIds.Add(new LevelItem() { Level = LnLogs.Defs.LevelStrings[ELnLogLevel.Detail], Show = true });
        }

        public override void Dispose()
        {
            this.Save();
        }

        public override void LoadFromDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            throw new NotSupportedException();
        }

        public override void SaveToDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            throw new NotSupportedException();
        }

        public override bool SaveToFile(string fileName)
        {
            throw new NotSupportedException();
        }

        public override bool LoadFromFile(string fileName)
        {
            throw new NotSupportedException();
        }
    }
}
