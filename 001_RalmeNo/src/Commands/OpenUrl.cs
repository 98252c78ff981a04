using System;
using System.Diagnostics;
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

        /// <summary>
        /// Opens the typed address itself, http:// put in front when it has no scheme; an empty
        /// entry opens the home page.
        /// </summary>
        public override void ExecuteSearch(string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                base.ExecuteSearch(keyword);
                return;
            }
            SearchKeyword = keyword;
            Process.Start(new UriBuilder(keyword).Uri.AbsoluteUri);
        }
    }
}
