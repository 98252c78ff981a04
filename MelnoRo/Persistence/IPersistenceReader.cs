using System;
using System.Linq;

namespace MelnoRo.Persistence
{
    /// <summary>
    /// Defines basic reading of state using reasonably abstract terms.
    /// </summary>
    public interface IPersistenceReader
    {
        /// <summary>
        /// Returns the given key value from whatever backing store is implemented.
        /// </summary>
        /// <param name="key">The key to fetch.</param>
        /// <returns>The value of the key, or null if not found.</returns>
        string GetValue(String key);
    }
}
