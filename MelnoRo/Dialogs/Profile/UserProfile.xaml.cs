namespace MelnoRo.Dialogs.Profile
{
    /// <summary>
    /// Interaction logic for UserProfile.xaml
    /// </summary>
    public partial class UserProfile
    {
        /// <summary>
        /// Builds the read-only review page whose bindings come from UserProfileViewModel.
        /// </summary>
        public UserProfile()
        {
            InitializeComponent();
        }
    }
}
