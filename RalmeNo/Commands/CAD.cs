/*
 * Revit command that passes OpenExternalSite a home URL, a search URL template whose {0}
 * placeholder comes before the CAD content segment, and the name CAD.
 */
using Autodesk.Revit.Attributes;

namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class CAD : OpenExternalSite
    {
        private const string _searchURL = "http://catalog.example/SearchResults/Internal/{0}/Content/CAD";
        private const string _homeURL = "http://catalog.example/";
        private const string _cadName = "CAD";

        public CAD() : base(_homeURL, _searchURL, _cadName)
        {

        }
    }
}
