using System;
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
        /// The typed address itself, http:// put in front when it has no scheme; an empty entry
        /// gives the home page.
        /// </summary>
        protected override Uri CreateSearchUrl(string keyword)
        {
            return string.IsNullOrEmpty(keyword) ? base.CreateSearchUrl(keyword) : new UriBuilder(keyword).Uri;
        }
    }
}
