/*
 * Code-behind for the project info view. The constructor only loads the XAML layout; no
 * DataContext is assigned in code, so its bindings depend on one set in XAML or inherited from a
 * parent element.
 */
using Autodesk.Revit.UI;
using RalmeNo.Summary.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Binding = System.Windows.Data.Binding;
using TextBox = System.Windows.Controls.TextBox;

namespace RalmeNo.Summary.View
{
    ///  <summary>
    ///  Interaction logic for ProjectInfoView.xaml
    ///  </summary>
    public partial class ProjectInfoView
    {

        #region Properties
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectInfoView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
