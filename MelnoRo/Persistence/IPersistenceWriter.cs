using System;

namespace MelnoRo.Persistence
{
    /// <summary>
    /// Defines basic writing of state using reasonably abstract terms.
    /// </summary>
    public interface IPersistenceWriter
    {
        /// <summary>
        /// Returns the given key value writes the given value into whatever backing
        /// store is implemented.
        /// </summary>
        /// <param name="key">The key to write.</param>
        /// <param name="value">He value to write for the given key.</param>
        /// <returns>True on success.</returns>
        bool SetValue(String key, String value);
    }
}
