using System;
using System.IO;

namespace MelnoRo.Persistence
{
    /// <summary>
    /// File-backed writer that appends one "key,value" line per call.
    /// </summary>
    public class FileWriter : IPersistenceWriter
    {
        private String _path = String.Empty;

        internal FileWriter() { }

        internal FileWriter(String path) 
        {
            // Combining a single segment leaves the path unchanged.
            _path = Path.Combine(new String[] { path });
        }

        #region IPersistenceWriter Members

        public bool SetValue(string key, string value)
        {
            try
            {
                // Passing true opens the file in append mode and creates it if it is missing. The
                // using block closes the file after each line, so no handle stays open between
                // calls.
                using (StreamWriter writer = new StreamWriter(_path, true))
                {
                    writer.WriteLine(String.Format("{0},{1}", key, value));
                }
                return true;
            }
            catch (Exception)
            {
                // ignore...not a big deal to lose logging here
            }
            // Reached only when the line could not be written.
            return false;
        }

        #endregion
    }
}
