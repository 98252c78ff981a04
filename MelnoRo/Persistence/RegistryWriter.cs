using System;
using Microsoft.Win32;

namespace MelnoRo.Persistence
{
    /// <summary>
    /// Writes string values to a subkey of HKEY_CURRENT_USER and creates the subkey the first time
    /// it is needed.
    /// </summary>
    internal class RegistryWriter : IPersistenceWriter
    {
        #region Data Members
        private String _subKeyPath = String.Empty;
        #endregion

        #region Constructor
        internal RegistryWriter(String rootKey)
        {
            _subKeyPath = rootKey;
        }
        #endregion

        #region IPersistenceWriter Members

        public bool SetValue(string key, string value)
        {
            try
            {
                // The keys are closed, and so written, when the value has been set.
                using (RegistryKey sweetsKeyBase = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Default))
                {
                    // The key is opened writable. It is null when the subkey does not exist yet, and
                    // is then created.
                    using (RegistryKey subKey = sweetsKeyBase.OpenSubKey(_subKeyPath, true)
                        ?? sweetsKeyBase.CreateSubKey(_subKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryOptions.None))
                    {
                        if (subKey != null)
                        {
                            // A null value is stored as an empty string, because the registry
                            // cannot hold a null value.
                            subKey.SetValue(key, value ?? String.Empty);
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any exception and a subkey that still cannot be obtained both end here as false,
            // with nothing logged.
            return false;
        }

        #endregion
    }
}
