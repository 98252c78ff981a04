namespace MelnoRo.Dialogs.Profile
{
    /// <summary>
    /// Interface to allow ProfileNav to interact with views.
    /// </summary>
    public interface INavigable
    {
        /// <summary>
        /// Return validation result otherwise return true
        /// if no validation available.
        /// </summary>
        /// <returns>Validation result.</returns>
        bool Validate();

        /// <summary>
        /// Perform cancel action on form.
        /// </summary>
        void CancelChanges();

        /// <summary>
        /// Save the current state of UI within undo/redo storage.
        /// </summary>
        void SaveState();

        /// <summary>
        /// Return true when no changes are awaiting save.
        /// </summary>
        /// <returns>False if changes are awaiting save.</returns>
        bool IsDirty();
    }
}
