/*
 * Holds display settings for a log view: which parts to show, colors, text size, refresh rate,
 * autoscroll and timestamp format, plus lists of level and group items. Colors are kept as
 * strings: SerializeColor writes a Color as #AARRGGBB hex, and DeserializeColor reads that form
 * back. A static table maps each of five log levels to a short label.
 */
using pclibCS.External;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace CentralModelLib.Model
{
    [Serializable]
    public class LnLogsSettings
    {
        /// <summary>
        /// Filled once by the static constructor; being public and static, it is shared by every
        /// instance.
        /// </summary>
        public static Dictionary<ELnLogLevel, string> _levelStrings;
        const string _colorSerializeFormat = "#{0:X2}{1:X2}{2:X2}{3:X2}";

        public bool UseColors { get; set; }
        public bool ShowTimeStamps { get; set; }
        public bool ShowLevels { get; set; }
        public bool ShowGroups { get; set; }
        public string DefaultTextColor { get; set; }
        public double TimerRefreshRate { get; set; }
        public bool AutoscrollLogs { get; set; }
        public int TextSize { get; set; }
        public string CustomFormat { get; set; }
        public TimestampFormat TimestampFormat { get; set; }

        public string[] _groupStrings;

        public List<LevelItem> LevelIds { get; set; }
        public List<GroupIdItem> GroupIds { get; set; }

        public static readonly Color _defaultForeColor = Color.FromArgb(255, 224, 224, 224);
        public static readonly Color _defaultBackColor = Colors.Transparent;

        static LnLogsSettings()
        {
            _levelStrings = new Dictionary<ELnLogLevel, string>();
            _levelStrings.Add(ELnLogLevel.LL_ERROR, "ERR");
            _levelStrings.Add(ELnLogLevel.LL_DEBUG, "DEBUG");
            _levelStrings.Add(ELnLogLevel.LL_INFO, "INFO");
            _levelStrings.Add(ELnLogLevel.LL_WARN, "WARN");
            _levelStrings.Add(ELnLogLevel.LL_FATAL, "FATAL");
        }

       

        public LnLogsSettings()
        {
            UseColors = false;
            ShowTimeStamps = true;
            ShowLevels = true;
            ShowGroups = true;
            DefaultTextColor = SerializeColor(_defaultForeColor);
            TextSize = 12;
            AutoscrollLogs = true;
            // 60 * 1000 gives 60000.
            TimerRefreshRate = 60 * 1000;
            // .NET custom format: day.month.year with 24-hour time and milliseconds.
            CustomFormat = "dd.MM.yyyy HH:mm:ss.fff";
            this.TimestampFormat = CentralModelLib.Model.TimestampFormat.System;

            LevelIds = new List<LevelItem>();
            GroupIds = new List<GroupIdItem>();
        }

        /// <summary>
        /// Writes alpha, red, green and blue as two hex digits each, so the default fore color
        /// (255, 224, 224, 224) becomes #FFE0E0E0.
        /// </summary>
        public static string SerializeColor(Color value)
        {
            return string.Format(_colorSerializeFormat, value.A, value.R, value.G, value.B);
        }

        /// <summary>
        /// Reads the four byte pairs at fixed offsets 1, 3, 5 and 7, so the first character is not
        /// checked. A string shorter than nine characters throws ArgumentOutOfRangeException, and
        /// non-hex digits throw FormatException.
        /// </summary>
        public static Color DeserializeColor(string value)
        {
            // Expected format: #{0:X2}{1:X2}{2:X2}{3:X2}
            byte a = byte.Parse(value.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
            byte r = byte.Parse(value.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(value.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(value.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);

            return Color.FromArgb(a, r, g, b);
        }
    }
}
