using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;

namespace RalmeNo.Commands
{
    /// <summary>
    /// A web site searched from the ribbon: Execute shows the search bar for the site, and a
    /// search opens the site's search page for the keyword in the browser. SweetsApp creates one
    /// of each site when it loads, so no field holds a WPF type.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public abstract class OpenExternalSite : IExternalCommand
    {
        private readonly string _homeURL;
        private readonly string _searchURL;
        /// <summary>
        /// The window of the search bar while it is open, kept as an object (see above).
        /// </summary>
        private object _searchBar;

        protected OpenExternalSite(string homeURL, string searchURL, string name)
        {
            _homeURL = homeURL;
            _searchURL = searchURL;
            ExternalSiteName = name;
        }

        public string ExternalSiteName { get; private set; }

        /// <summary>
        /// The keyword of the last search, offered again when a search bar opens.
        /// </summary>
        public static string SearchKeyword { get; set; }

        public Window SearchBar
        {
            get { return (Window)_searchBar; }
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            SweetsApp.PluginSource = ExternalSiteName;
            try
            {
                Window searchWindow = new Window
                {
                    Title = ExternalSiteName + " Search",
                    Content = new Dialogs.SearchBar(this),
                    ShowInTaskbar = false,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                new WindowInteropHelper(searchWindow).Owner = Process.GetCurrentProcess().MainWindowHandle;
                _searchBar = searchWindow;
                searchWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }
            finally
            {
                _searchBar = null;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Opens the site's search page for the keyword, or its home page for an empty keyword.
        /// </summary>
        public void ExecuteSearch(string keyword)
        {
            SearchKeyword = keyword;
            Uri siteUri = CreateSearchUrl(keyword);
            if (siteUri != null)
            {
                Process.Start(siteUri.AbsoluteUri);
            }
        }

        protected virtual Uri CreateSearchUrl(string keyword)
        {
            return AlviRo.CreateExternalSearchUrl(_searchURL, _homeURL, keyword);
        }
    }
}
