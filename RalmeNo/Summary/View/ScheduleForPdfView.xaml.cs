/*
 * Code-behind for the PDF schedule view; after loading the XAML it gives each new view its own
 * ScheduleForPdfVm as DataContext.
 */
using System.Windows.Controls;
using RalmeNo.Summary.ViewModel;

namespace RalmeNo.Summary.View
{
    public partial class ScheduleForPdfView
    {
        #region Properties

        /// <summary>
        /// Constructor
        /// </summary>

        public ScheduleForPdfView()
        {
            InitializeComponent();
            DataContext = new ScheduleForPdfVm();
        }


        #endregion
    }

}
