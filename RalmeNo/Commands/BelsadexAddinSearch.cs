using System.Windows;
using System.Windows.Controls;


using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;
using System.Windows.Interop;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.DB.ExtensibleStorage;

using System.Resources;


namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class BelsadexAddinSearch : OpenExternalSite
    {
        /// <summary>
        /// The keyword search URL passed to the base; {0} becomes the keyword.
        /// </summary>
        private const string _belsadexNewsearchURL = "http://tags.catalog.example/library/results.php?search_type=2&keyword={0}";
        private const string _belsadexOldSearchURL = "http://www.library.example/library/guide/revit/product-categories/{0}";

        private const string _homeURL = "http://library.example/library/";
        /// <summary>
        /// Display name passed to the base class for this site.
        /// </summary>
        private const string _name = "THESource";

        /// <summary>
        /// Search uses the keyword search URL, not the product-categories URL, whose {0} is a
        /// category path segment.
        /// </summary>
        public BelsadexAddinSearch() : base(_homeURL, _belsadexNewsearchURL, _name)
        { }
    }
}
