using System.Windows.Controls;

namespace MelnoRo.Dialogs.Profile
{
	public partial class ProfessionalInfo : UserControl
	{
		public ProfessionalInfo()
		{
			// Loads the XAML markup; named elements stay null until this runs.
			this.InitializeComponent();
		}
	}
}
