/*
 * Revit command set up the same way as the CAD command. It gives OpenExternalSite the same home
 * URL, a search template that ends in the Specs content segment, and the name SPECS.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Windows.Interop;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.DB.ExtensibleStorage;

using System.Resources;

using RalmeNo.Dialogs;

namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class Specs : OpenExternalSite
    {
        /// <summary>
        /// Differs from the CAD template only in its last path segment, and the {0} placeholder is
        /// not filled in this class.
        /// </summary>
        private const string _searchURL = "http://catalog.example/SearchResults/Internal/{0}/Content/Specs";
        private const string _homeURL = "http://catalog.example/";
        private const string _SpecsName = "SPECS";

        public Specs() : base(_homeURL, _searchURL, _SpecsName)
        {

        }
    }
}
