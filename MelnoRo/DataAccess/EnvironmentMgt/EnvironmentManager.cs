using System;
using MelnoRo.Persistence;

namespace MelnoRo.DataAccess.EnvironmentMgt
{
    /// <summary>
    /// Keeps the chosen environment in the registry, under the Sweets root key, so the dev tab
    /// finds it again in the next session.
    /// </summary>
    public class EnvironmentManager
    {
        private const String ENVIRONMENT_KEY = "Environment";

        /// <summary>
        /// Stores the choice and makes it the current environment, so that the session reset the
        /// selector makes right after reads the new environment's registry subkey.
        /// </summary>
        public void PersistEnvironment(EnvironmentTypes environment)
        {
            IPersistenceWriter regWrt = PersistenceFactory.GetWriter(PersistenceType.Registry, String.Empty);
            regWrt.SetValue(ENVIRONMENT_KEY, environment.ToString());
            SweetsEnvironment.SetEnvironment(environment);
        }

        /// <summary>
        /// Production when nothing, or nothing known, is stored.
        /// </summary>
        public EnvironmentTypes GetPersistedEnvironment()
        {
            IPersistenceReader regRdr = PersistenceFactory.GetReader(PersistenceType.Registry, String.Empty);
            EnvironmentTypes environment;
            if (Enum.TryParse(regRdr.GetValue(ENVIRONMENT_KEY), out environment))
            {
                return environment;
            }
            return EnvironmentTypes.Production;
        }
    }
}
