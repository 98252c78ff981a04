using System.Windows.Controls;

namespace RalmeNo.Dialogs
{
    /// <summary>
    /// The project reports dialog; its window's data context is a ProjectReportsDlgVm.
    /// </summary>
    public partial class ProjectReportsDlg : UserControl
    {
        public ProjectReportsDlg()
        {
            InitializeComponent();
        }
    }
}
