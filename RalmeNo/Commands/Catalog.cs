using Autodesk.Revit.Attributes;

namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class Catalog : OpenExternalSite
    {
        private const string _searchURL = "http://catalog.example/SearchResults/Internal/{0}/Content/Catalog";
        private const string _homeURL = "http://catalog.example/";
        private const string _name = "Catalog";

        public Catalog() : base(_homeURL, _searchURL, _name)
        {

        }
    }
}
