using Autodesk.Revit.Attributes;

namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class Green : OpenExternalSite
    {
        private const string _searchURL = "http://catalog.example/SearchResults/Internal/{0}/Content/Green";
        private const string _homeURL = "http://catalog.example/";
        private const string _name = "Green";

        public Green() : base(_homeURL, _searchURL, _name)
        {

        }
    }
}
