/*
 * Maps a persistence type to a reader or writer. Registry ones are rooted under SOFTWARE\Sweets\,
 * file ones take the path unchanged, and any other type throws NotSupportedException.
 */
using System;

namespace MelnoRo.Persistence
{
    public class PersistenceFactory
    {
        private const String sweetsRegistryRootKey = @"SOFTWARE\Sweets\";

        public static IPersistenceReader GetReader(PersistenceType type, String path)
        {
            if (type == PersistenceType.Registry)
            {
                // A non-empty path is appended as a subkey, so "DevSession" becomes
                // SOFTWARE\Sweets\DevSession. A null or empty path uses the root key itself.
                if (!string.IsNullOrEmpty(path))
                {
                    return new RegistryReader(sweetsRegistryRootKey + path);
                }
                else
                {
                    return new RegistryReader(sweetsRegistryRootKey);
                }
            }
            else if (type == PersistenceType.File)
            {
                return new FileReader(path);
            }

            throw new NotSupportedException();
        }

        public static IPersistenceWriter GetWriter(PersistenceType type, String path)
        {
            if (type == PersistenceType.Registry)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    return new RegistryWriter(sweetsRegistryRootKey + path);
                }
                else
                {
                    return new RegistryWriter(sweetsRegistryRootKey);
                }
            }
            else if (type == PersistenceType.File)
            {
                return new FileWriter(path);
            }

            throw new NotSupportedException();
        }
    }
}
