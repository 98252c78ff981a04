/*
 * Code-behind for the profile window: pressing the left mouse button on its grid drags the whole
 * window through Window.DragMove.
 */
using System.Windows;
using System.Windows.Input;

namespace MelnoRo.Dialogs.Profile
{
    /// <summary>
    /// Interaction logic for ProfileWindow.xaml
    /// </summary>
    public partial class ProfileWindow : Window
    {
        public ProfileWindow()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
