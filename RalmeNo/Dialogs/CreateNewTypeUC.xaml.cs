/*
 * A WPF dialog body that asks for a new type name and a replace flag. OK copies the text box and
 * check box into the public properties, and Cancel clears them. Both buttons close the host window
 * with DialogResult false, so callers must read NewTypeName and IsReplaceType to tell the outcomes
 * apart.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalmeNo.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateNewTypeUC.xaml
    /// </summary>
    public partial class CreateNewTypeUC : UserControl
    {
        public CreateNewTypeUC()
        {
            InitializeComponent();
        }

        public string NewTypeName { get; set; }
        public bool IsReplaceType { get; set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
            NewTypeName = this.txtBoxNewTypeName.Text;
            // IsChecked is a nullable bool because a check box can be three-state; null is treated
            // as not checked.
            IsReplaceType = this.chkBoxReplaceType.IsChecked ?? false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.CloseWindow();
            this.txtBoxNewTypeName.Text = string.Empty;
            // Both the text box and the property are cleared, so a reused control does not show a
            // name from an earlier, cancelled entry.
            NewTypeName = string.Empty;
            IsReplaceType = false;
        }

        private void CloseWindow()
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }
        }
    }
}
