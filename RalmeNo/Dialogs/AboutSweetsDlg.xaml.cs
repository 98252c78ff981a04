/*
 * About window that shows the licence text loaded as RTF from a resource string, the executing
 * assembly's version and a build stamp built from AlviRo's linker time in UTC.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using RalmeNo.Utilities;

namespace RalmeNo.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutSweetsDlg.xaml
    /// </summary>
    public partial class AboutSweetsDlg : Window
    {
        public AboutSweetsDlg()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // The resource string is converted back to bytes with the default encoding so the RTF
            // text can be loaded from a stream.
            MemoryStream stream = new MemoryStream(System.Text.Encoding.Default.GetBytes(Properties.Resources.BELSADEX_Sweets_EULA));
            LicRichTextBox.Selection.Load(stream, DataFormats.Rtf);

            // build number
            Version InfoVer = Assembly.GetExecutingAssembly().GetName().Version;
            bldVer.Content = InfoVer;
            // build time
            DateTime linkTime = AlviRo.GetLinkerTime(Assembly.GetExecutingAssembly(), TimeZoneInfo.Utc);
            // The "H" format has no leading zero, so a link time of 9:05 gives "905" and 14:30
            // gives "1430", each after the yyyyMMdd date and a double underscore.
            string buildtime = string.Format("{0}__{1}(x64)", linkTime.ToString("yyyyMMdd"), linkTime.ToString("Hmm"));
            bldDate.Content = buildtime;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void CloseWindow()
        {
            Window parent = Window.GetWindow(this);
            if (parent != null) parent.Close();
        }
    }
}
