using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ServerViewModelLib
{
    /// <summary>
    /// Records as CSV text: one a line, fields separated by ';' and quoted when they hold a ';', a
    /// quote or a line break.
    /// </summary>
    public static class Csv
    {
        private const char Separator = ';';

        public static void Write(string fileName, IEnumerable<IEnumerable<object>> records)
        {
            File.WriteAllLines(fileName, records.Select(r => string.Join(Separator, r.Select(Field))), Encoding.UTF8);
        }

        /// <summary>
        /// The records of the stream; empty lines are skipped.
        /// </summary>
        public static List<string[]> Read(Stream stream)
        {
            var text = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            var records = new List<string[]>();
            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i <= text.Length; i++)
            {
                var c = i < text.Length ? text[i] : '\n';
                if (quoted && c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    field.Append(text[++i]);
                else if (c == '"')
                    quoted = !quoted;
                else if (quoted || (c != Separator && c != '\n'))
                    field.Append(c);
                else
                {
                    fields.Add(field.ToString().TrimEnd('\r'));
                    field.Clear();
                    if (c == '\n')
                    {
                        if (fields.Count > 1 || fields[0] != "")
                            records.Add(fields.ToArray());
                        fields.Clear();
                    }
                }
            }
            return records;
        }

        /// <summary>
        /// Asks the user for a CSV file to import: its content, null when cancelled, and the number
        /// of records after its header line.
        /// </summary>
        public static MemoryStream AskImportFile(out int records)
        {
            records = 0;
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "CSV|*.csv" };
            if (dialog.ShowDialog() != true)
                return null;
            var stream = new MemoryStream(File.ReadAllBytes(dialog.FileName));
            records = Read(stream).Count - 1;
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Asks the user where to export; null when cancelled.
        /// </summary>
        public static string AskFileName(string defaultName)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "CSV|*.csv", FileName = defaultName };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private static string Field(object value)
        {
            var text = Convert.ToString(value) ?? "";
            return text.IndexOfAny(new[] { Separator, '"', '\n', '\r' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
