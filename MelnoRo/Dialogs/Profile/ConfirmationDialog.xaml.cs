/*
 * Confirmation window, draggable by its grid, that closes through two buttons and hands the choice
 * back to ShowDialog's caller via DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelnoRo.Dialogs.Profile
{
    /// <summary>
    /// Interaction logic for ConfirmationDialog.xaml
    /// </summary>
    public partial class ConfirmationDialog : Window
    {
        public ConfirmationDialog()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void ReturnButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel yields true, so ShowDialog returns true for Cancel and false for Return.
            this.DialogResult = true;
            this.Close();
        }
    }
}
