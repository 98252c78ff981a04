/*
 * Code-behind for the material view; the constructor only loads its XAML layout and sets no
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace RalmeNo.MaterialDlg
{
    /// <summary>
    /// Interaction logic for MaterialView.xaml
    /// </summary>
    public partial class MaterialView
    {
        public MaterialView()
        {
            InitializeComponent();
        }
    }
}
