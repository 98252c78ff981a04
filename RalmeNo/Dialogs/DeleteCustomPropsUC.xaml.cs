/*
 * User control whose Delete button hands the work to a DeleteCustomPropsVM taken from DataContext
 * and whose Cancel button closes the hosting window with a false result.
 */
using System.Windows;
using System.Windows.Controls;
using RalmeNo.Utilities;

namespace RalmeNo.Dialogs
{
    /// <summary>
    /// Interaction logic for DeleteCustomPropsUC.xaml
    /// </summary>
    public partial class DeleteCustomPropsUC : System.Windows.Controls.UserControl
    {
        public DeleteCustomPropsUC()
        {
            InitializeComponent();
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // If DataContext is anything other than a DeleteCustomPropsVM, Delete does nothing.
            DeleteCustomPropsVM viewModel = this.DataContext as DeleteCustomPropsVM;
            if (viewModel != null)
            {
                viewModel.DeleteCustomProperties();            
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void CloseWindow()
        {
            Window parent = Window.GetWindow(this);
            if (parent != null)
            {
                // WPF accepts DialogResult only for a window opened with ShowDialog and throws
                // InvalidOperationException otherwise.
                parent.DialogResult = false;
                parent.Close();
            }
        }
    }
}
