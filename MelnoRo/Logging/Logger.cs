/*
 * Appends timestamped text entries to a log file under the machine-wide application data folder,
 * writing through the file writer supplied by the persistence factory.
 */
using System;
using System.IO;

using MelnoRo.Persistence;

namespace MelnoRo.Logging
{
    public static class Logger
    {
        private static string _path;

        static Logger()
        {
            _path = String.Empty;
            // The Logs folder is created the first time the class is used. The file name is
            // appended only after the directory check.
            _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sweets", "Logs");

            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }

            _path = Path.Combine(_path, "N2AnalyticsData.log");
        }

        public static void Log(String entry)
        {
            IPersistenceWriter writer = PersistenceFactory.GetWriter(PersistenceType.File, _path);
            // Each call opens a new writer, and the timestamp becomes the key. Each line is
            // therefore local time with five fractional-second digits, a comma, and the entry.
            // Write failures are swallowed by the writer, and its result is ignored.
            writer.SetValue(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fffff"), entry);
        }

        public static void LogException(String message, Exception ex)
        {
            // ex must not be null. The message, exception message and stack trace go on separate
            // lines of one entry.
            Log(message + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
        }
    }
}
