using System;
using System.IO;
using System.Reflection;

namespace AppLib.Settings
{
    public static class CommonSettings
    {
        /// <summary>
        /// The running program's own folder among the user's settings, created when missing.
        /// </summary>
        public static string ProgramConfigCompanyAndProductAndAppPath
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ControlPanel",
                    Assembly.GetEntryAssembly()?.GetName().Name ?? "ControlPanel");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>
    /// One settings object of type T, loaded from the program's config folder on first use.
    /// </summary>
    public static class AppConfigProvider<T> where T : new()
    {
        private static T _data;

        private static string FileName
        {
            get { return Path.Combine(CommonSettings.ProgramConfigCompanyAndProductAndAppPath, typeof(T).Name + ".config"); }
        }

        public static T GetConfigData
        {
            get
            {
                if (_data == null)
                {
                    _data = new T();
                    Serializer.Deserialize(FileName, ref _data);
                }
                return _data;
            }
        }

        public static void SaveConfigData()
        {
            Serializer.Serialize(FileName, GetConfigData);
        }
    }
}
