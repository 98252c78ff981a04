using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MelnoRo.DataAccess;
using MelnoRo.DataAccess.DataTransferObjects;
using MelnoRo.Dialogs;
using MelnoRo.SessionManagement;
using RalmeNo.Commands;
using RalmeNo.Utilities;
using Xunit;

namespace RalmeNo.Tests
{
    /// <summary>
    /// J1, J9, J10, J11 and J16: the ribbon's session rule, help, about and the site searches.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Each call wraps a new application chain, so commands run by RunCommand share no UI state
        /// through it.
        /// </summary>
        private static ExternalCommandData CommandData()
        {
            return new ExternalCommandData(new UIApplication(new Application(new ControlledApplication())));
        }

        /// <summary>The items that SweetsApp's two tabs carry, by the names the session rule keys on.</summary>
        private static UIControlledApplication Ribbon()
        {
            var ribbon = new UIControlledApplication(new ControlledApplication());
            // Both tabs get identical items, so the ribbon test loops over both. Only the Dev tab
            // gets the search box added after the loop.
            foreach (string tab in new[] { "Sweets", "Sweets (Dev)" })
            {
                ribbon.CreateRibbonTab(tab);
                RibbonPanel panel = ribbon.CreateRibbonPanel(tab, "Account");
                panel.AddItem(new PushButtonData("LoginCmd", "Sign In", "RalmeNo.dll", "RalmeNo.SweetsLoginCmd"));
                panel.AddItem(new PulldownButtonData("AccountPulldown", "Account"));
                panel.AddItem(new PushButtonData("RegisterCmd", "Register", "RalmeNo.dll", "RalmeNo.SweetsRegisterCmd"));
                panel.AddItem(new PulldownButtonData("HelpPullDown", "HelpPullDown"));
                // This button's ItemText is the text the session rule rewrites between the sign-in
                // prompt and the "TIP: To get started" text.
                panel.AddItem(new PushButtonData("SweetTagitTIP", "ProductTIP", "RalmeNo.dll", "RalmeNo.Commands.DummyCmd"));
                ribbon.CreateRibbonPanel(tab, "Search").AddItem(new PushButtonData("BIMCmd", "BIM", "RalmeNo.dll", "RalmeNo.SweetsBIMCmd"));
            }
            ribbon.CreateRibbonPanel("Sweets (Dev)", "Search Box").AddItem(new TextBoxData("searchTextBox"));
            return ribbon;
        }

        /// <summary>
        /// Flattens every panel of the tab and matches on Name. First throws when nothing matches,
        /// so a missing button fails the test instead of yielding null.
        /// </summary>
        private static RibbonItem Item(UIControlledApplication ribbon, string tab, string name)
        {
            return ribbon.GetRibbonPanels(tab).SelectMany(p => p.GetItems()).First(i => i.Name == name);
        }

        [Fact]
        public void Ribbon_OffersSignInWhenSignedOutAndTheToolsOnceSignedIn()
        {
            Catalog.Reset();
            UIControlledApplication ribbon = Ribbon();
            // SetRibbonButtonsEnabled acts on the ribbon held in this static field, so the test
            // puts its own ribbon there first. The field stays set after the test ends.
            SweetsApp._cachedUiCtrApp = ribbon;

            // The first pass expects the signed-out layout: sign-in and register shown, the
            // account menu hidden, and the tools and search box disabled.
            SweetsApp.SetRibbonButtonsEnabled(SessionProvider.EnsureValidSession());

            foreach (string tab in new[] { "Sweets", "Sweets (Dev)" })
            {
                Assert.True(Item(ribbon, tab, "LoginCmd").Visible);
                Assert.True(Item(ribbon, tab, "RegisterCmd").Visible);
                Assert.False(Item(ribbon, tab, "AccountPulldown").Visible);
                Assert.False(Item(ribbon, tab, "BIMCmd").Enabled);
                Assert.Contains("Sign in or register", Item(ribbon, tab, "SweetTagitTIP").ItemText);
            }
            Assert.False(Item(ribbon, "Sweets (Dev)", "searchTextBox").Enabled);

            // A new user name keeps each run from colliding with an existing account. The same
            // password is used to register and to log in.
            string userName = Catalog.NewUserName();
            new AccountService().SendNewAccountRequest(new AccountTO { UserName = userName, Password = "pw" });
            Assert.True(new SessionManager().Login(userName, "pw"));
            // The order matters: login, then ResetEnvironment, then a second EnsureValidSession
            // call. That call's result must now give the signed-in layout.
            SessionProvider.ResetEnvironment();
            SweetsApp.SetRibbonButtonsEnabled(SessionProvider.EnsureValidSession());

            foreach (string tab in new[] { "Sweets", "Sweets (Dev)" })
            {
                Assert.False(Item(ribbon, tab, "LoginCmd").Visible);
                Assert.False(Item(ribbon, tab, "RegisterCmd").Visible);
                Assert.True(Item(ribbon, tab, "AccountPulldown").Visible);
                Assert.True(Item(ribbon, tab, "HelpPullDown").Visible);
                Assert.True(Item(ribbon, tab, "BIMCmd").Enabled);
                Assert.True(Item(ribbon, tab, "SweetTagitTIP").Enabled);
                Assert.StartsWith("TIP: To get started", Item(ribbon, tab, "SweetTagitTIP").ItemText);
            }
            Assert.True(Item(ribbon, "Sweets (Dev)", "searchTextBox").Enabled);
            // DummyCmd is the command behind the tip button, and it must succeed once signed in.
            Assert.Equal(Result.Succeeded, RunCommand(new DummyCmd()));
        }

        private static Result RunCommand(IExternalCommand command)
        {
            // Execute may write failure text into message, which the tests ignore. The element set
            // passed is empty.
            string message = string.Empty;
            return command.Execute(CommandData(), ref message, new ElementSet());
        }

        [Fact]
        public void Help_OpensTheHelpPage()
        {
            // The URL is registered before the command runs, and Opened afterwards checks that the
            // command opened it.
            Browser.Expect(AlviRo.SweetsHelpUrl);

            Assert.Equal(Result.Succeeded, RunCommand(new SweetsHelpCmd()));

            Assert.True(Browser.Opened(AlviRo.SweetsHelpUrl));
        }

        [Fact]
        public void About_HasTheBuildDateAndTheLicenceText()
        {
            // The window runs from one day back to one minute ahead, so the test passes only
            // against an assembly built in the last day.
            DateTime built = AlviRo.GetLinkerTime(typeof(SweetsApp).Assembly, TimeZoneInfo.Utc);

            Assert.InRange(built, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddMinutes(1));
            // The licence text must be RTF, which starts with "{\rtf".
            Assert.StartsWith("{\\rtf", Properties.Resources.BELSADEX_Sweets_EULA);
        }

        [Fact]
        public void Search_OpensTheSitesSearchPageForTheKeyword()
        {
            OpenExternalSite cad = SweetsApp.ExternalSites.First(s => s.ExternalSiteName == "CAD");
            OpenExternalSite google = SweetsApp.ExternalSites.First(s => s is GoogleSearch);
            // All four URLs are registered before any search runs. The spaces in each keyword
            // appear as %20.
            Browser.Expect("http://catalog.example/SearchResults/Internal/steel%20doors/Content/CAD");
            Browser.Expect("https://www.google.com/search?q=fire%20door");
            Browser.Expect("http://example.com/page");
            Browser.Expect("http://tags.catalog.example/library/results.php?search_type=2&keyword=steel%20doors");

            cad.ExecuteSearch("steel doors");
            SweetsApp.ExternalSites.First(s => s is BelsadexAddinSearch).ExecuteSearch("steel doors");
            SweetsApp.ExternalSites.First(s => s is OpenUrl).ExecuteSearch("example.com/page");
            google.ExecuteSearch("fire door");

            Assert.True(Browser.Opened("http://catalog.example/SearchResults/Internal/steel%20doors/Content/CAD"));
            Assert.True(Browser.Opened("http://example.com/page"));
            Assert.True(Browser.Opened("http://tags.catalog.example/library/results.php?search_type=2&keyword=steel%20doors"));
            Assert.True(Browser.Opened("https://www.google.com/search?q=fire%20door"));
            // SearchKeyword keeps the last keyword searched. The Google search runs last, so the
            // keyword is "fire door".
            Assert.Equal("fire door", OpenExternalSite.SearchKeyword);
        }

        [Fact]
        public void SearchUrl_FallsBackToTheHomePage()
        {
            // An empty keyword or an empty template falls back to the home page. An empty home
            // page with a null keyword gives null. With a template, "a/b c" becomes "a%2Fb%20c",
            // so the slash is escaped too.
            Assert.Equal("http://home.example/", AlviRo.CreateExternalSearchUrl("http://s.example/{0}", "http://home.example/", "").AbsoluteUri);
            Assert.Equal("http://home.example/", AlviRo.CreateExternalSearchUrl("", "http://home.example/", "doors").AbsoluteUri);
            Assert.Null(AlviRo.CreateExternalSearchUrl("http://s.example/{0}", "", null));
            Assert.Equal("http://s.example/a%2Fb%20c", AlviRo.CreateExternalSearchUrl("http://s.example/{0}", "", "a/b c").AbsoluteUri);
        }
    }
}
