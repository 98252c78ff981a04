namespace MelnoRo.Persistence
{
    /// <summary>
    /// Defines the allowed types of persistence for state data, currently limited
    /// to the registry (IE: per user per machine), and files, but could be extended
    /// to use a database of some kind potentially.
    /// </summary>
    public enum PersistenceType
    {
        /// <summary>
        /// Persists state using the registry of the machine, very volatile and
        /// not considered great practice (its a persistence mechanism used for
        /// windows not a data store).
        /// </summary>
        Registry,
        /// <summary>
        /// Persists state using a file that is shared across all instances of
        /// a given user on a particular machine.
        /// </summary>
        File,
        /// <summary>
        /// Defines the use of relational database of an unspecified type.
        /// </summary>
        Database
    }
}
