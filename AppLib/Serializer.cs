/*
 * Saves and loads one object per XML file with XmlSerializer. Both directions catch every
 * exception, log it with the file name, and return false instead of throwing. Deserialize leaves
 * the caller's object as it was when the file is absent or unreadable, so a default built
 * beforehand survives.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using NLog;

namespace AppLib
{
    /// <summary>
    /// Keeps settings objects in XML files; false when a file can't be written or read.
    /// </summary>
    public static class Serializer
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static bool Serialize<T>(string fileName, T obj)
        {
            return Serialize(typeof(T), fileName, obj);
        }

        public static bool Serialize(Type type, string fileName, object obj)
        {
            try
            {
                // File.Create replaces any existing file of that name, and the using block closes
                // the stream before success is reported.
                using (var stream = File.Create(fileName))
                    new XmlSerializer(type).Serialize(stream, obj);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error("saving " + fileName + " failed: " + e.Message);
                return false;
            }
        }

        public static bool Deserialize<T>(string fileName, ref T obj)
        {
            // A missing file returns false without logging anything, unlike a read failure.
            if (!File.Exists(fileName))
                return false;
            try
            {
                using (var stream = File.OpenRead(fileName))
                    obj = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error("loading " + fileName + " failed: " + e.Message);
                return false;
            }
        }
    }
}
