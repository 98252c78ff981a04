using Autodesk.Revit.Attributes;

namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class OpenUrl : OpenExternalSite
    {
        private const string _searchURL = "http://{0}";
        private const string _homeURL = "http://catalog.example/";
        private const string _name = "URL";

        public OpenUrl() : base(_homeURL, _searchURL, _name)
        {

        }
    }
}
