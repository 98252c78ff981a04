using System.Windows.Controls;

namespace RalmeNo.Summary.View
{
    /// <summary>
    /// The busy bar shown while reports are made.
    /// </summary>
    public partial class ProgressbarView : UserControl
    {
        public ProgressbarView()
        {
            InitializeComponent();
        }
    }
}
