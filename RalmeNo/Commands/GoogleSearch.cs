using Autodesk.Revit.Attributes;

namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class GoogleSearch : OpenExternalSite
    {
        private const string _searchURL = "https://www.google.com/search?q={0}";
        private const string _homeURL = "https://www.google.com/";
        private const string _name = "Google";

        public GoogleSearch() : base(_homeURL, _searchURL, _name)
        {

        }
    }
}
