using Autodesk.Revit.Attributes;

namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class CEU : OpenExternalSite
    {
        private const string _searchURL = "http://catalog.example/SearchResults/Internal/{0}/Content/CEU";
        private const string _homeURL = "http://catalog.example/";
        private const string _name = "CEU";

        public CEU() : base(_homeURL, _searchURL, _name)
        {

        }
    }
}
