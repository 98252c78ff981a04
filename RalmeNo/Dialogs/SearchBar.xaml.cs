/*
 * A WPF control that lets the user choose one of the sites in SweetsApp.ExternalSites and run a
 * keyword search there. The constructor fills the keyword box from OpenExternalSite.SearchKeyword
 * and selects the passed site. Changing the selection swaps the target site and updates
 * SweetsApp.PluginSource. Search closes the dialog held by the originating site, then searches on
 * whichever site is now selected; Cancel only closes the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using RalmeNo.Commands;

namespace RalmeNo.Dialogs
{
    /// <summary>
    /// Interaction logic for SearchBar.xaml
    /// </summary>
    public partial class SearchBar : UserControl
    {
        private string _searchKeyword;
        private readonly OpenExternalSite _orgSite = null;
        private OpenExternalSite _currentSite;
        /// <summary>
        /// Filled once per process by the static constructor and shared by every SearchBar, so
        /// sites added to SweetsApp.ExternalSites after the first SearchBar is used never appear in
        /// the combo box.
        /// </summary>
        private static List<string> _externalSites = new List<string>();

        //constructor
        static SearchBar()
        {
            CreateLibraryCombo();
        }

        private static void CreateLibraryCombo()
        {
            foreach (var site in SweetsApp.ExternalSites) 
            {
                _externalSites.Add(site.ExternalSiteName);
            }
        }
        public SearchBar(OpenExternalSite siteObj)
        {
            InitializeComponent();
            // With a null site the combo box stays unbound and both buttons do nothing, because
            // each handler first checks _orgSite.
            if (siteObj != null)
            {
                _orgSite = siteObj;
                _currentSite = siteObj;
                _searchKeyword = OpenExternalSite.SearchKeyword;
                if (!string.IsNullOrEmpty(_searchKeyword))
                {
                    txtBoxSearchKeyword.Text = _searchKeyword;
                }
                cbBoxLibrary.ItemsSource = _externalSites;
                cbBoxLibrary.SelectedItem = _currentSite.ExternalSiteName;
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            _searchKeyword = txtBoxSearchKeyword.Text;
            if (_orgSite != null && _currentSite != null)
            {
                _orgSite.SearchBar.Close();
                _currentSite.ExecuteSearch(_searchKeyword);
            }
        }

        private void cbBoxLibrary_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var site = cbBoxLibrary.SelectedItem.ToString();
            if (!string.IsNullOrEmpty(site))
            {
                // Matches the chosen name exactly and takes the first site with it; if none
                // matches, _currentSite becomes null, Search does nothing and PluginSource keeps
                // its previous value.
                _currentSite = SweetsApp.ExternalSites.FirstOrDefault(s => s.ExternalSiteName == site);
                //update app plugin source
                if (_currentSite != null)
                {
                    SweetsApp.PluginSource = _currentSite.ExternalSiteName;
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (_orgSite != null)
                _orgSite.SearchBar.Close();
        }
    }
}
