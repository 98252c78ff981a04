using Autodesk.Revit.Attributes;

namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class BIM : OpenExternalSite
    {
        private const string _searchURL = "http://catalog.example/SearchResults/Internal/{0}/Content/BIM";
        private const string _homeURL = "http://catalog.example/";
        private const string _name = "BIM";

        public BIM() : base(_homeURL, _searchURL, _name)
        {

        }
    }
}
