using Autodesk.Revit.Attributes;

namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class Galleries : OpenExternalSite
    {
        private const string _searchURL = "http://catalog.example/SearchResults/Internal/{0}/Content/Galleries";
        private const string _homeURL = "http://catalog.example/";
        private const string _name = "Galleries";

        public Galleries() : base(_homeURL, _searchURL, _name)
        {

        }
    }
}
