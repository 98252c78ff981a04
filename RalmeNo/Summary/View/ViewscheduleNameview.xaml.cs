using System.Windows;
using System.Windows.Controls;

namespace RalmeNo.Summary.View
{
    /// <summary>
    /// Lists the model's schedules; the window's data context is a ViewscheduleNamevm.
    /// </summary>
    public partial class ViewscheduleNameview : UserControl
    {
        public ViewscheduleNameview()
        {
            InitializeComponent();
        }

        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null) window.Close();
        }
    }
}
