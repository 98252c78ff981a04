/*
 * Implements the file reader for the persistence factory. GetValue ignores the key and returns an
 * empty string.
 */
using System;

namespace MelnoRo.Persistence
{
    public class FileReader : IPersistenceReader
    {
        private String _path = String.Empty;

        internal FileReader()
        { }

        internal FileReader(String path)
        {
            _path = path;
        }

        #region IPersistenceReader Members

        public string GetValue(string key)
        {
            return String.Empty;
        }

        #endregion
    }
}
