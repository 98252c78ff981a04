/*
 * Reads string values from one subkey of HKEY_CURRENT_USER, opening it read-only on each call.
 */
using System;
using Microsoft.Win32;

namespace MelnoRo.Persistence
{
    internal class RegistryReader : IPersistenceReader
    {
        #region Data Members
        private String _subKeyPath = String.Empty;
        #endregion

        #region Constructor
        internal RegistryReader(String rootKey)
        {
           _subKeyPath = rootKey;
        } 
        #endregion

        #region IPersistenceReader Members
        public string GetValue(string key)
        {
            // The keys are closed when the value has been read.
            using (RegistryKey sweetsKeyBase = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Default))
            using (RegistryKey subKey = sweetsKeyBase.OpenSubKey(_subKeyPath, false))
            {
                // A missing subkey or value yields an empty string rather than null.
                object val = (subKey == null) ? null : subKey.GetValue(key);
                string value = (val == null) ? String.Empty : val.ToString();
                // A stored literal text "null" is also returned as empty.
                if (value == "null") value = String.Empty;
                return value;
            }
        }
        #endregion

    }
}
