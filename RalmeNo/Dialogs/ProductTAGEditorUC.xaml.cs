/*
 * A WPF dialog body whose only handled action is Cancel, which finds the window hosting the
 * control, sets DialogResult to false and closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalmeNo.Dialogs
{
    /// <summary>
    /// Interaction logic for ProductTAGEditorUC.xaml
    /// </summary>
    public partial class ProductTAGEditorUC : UserControl
    {
        public ProductTAGEditorUC()
        {
            InitializeComponent();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        /// <summary>
        /// GetWindow returns null when the control is not inside a window, and then nothing is
        /// closed.
        /// </summary>
        private void CloseWindow()
        {
            Window window = Window.GetWindow(this);
            if(window != null)
            {
                window.DialogResult = false;
                window.Close();
            }
        }
    }
}
