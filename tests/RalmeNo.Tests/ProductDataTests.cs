/*
 * Drives the tag, search, delete-properties, BIM and material commands on a Revit host up to where
 * they would show a window, and checks the AlviRo element and parameter helpers behind them. Open
 * starts a host, opens a model and preselects the given element ids, so each command sees a fixed
 * selection. Tests queue pick answers in Script.Picks and read Script.Shown for the lines the
 * commands produced, such as PickObject prompts, task dialogs and "-> Escape". The two message
 * constants hold text that refusing commands show.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;
using RevitHost;
using RevitStandIn;
using Xunit;

namespace RalmeNo.Tests
{
    /// <summary>
    /// J2, J3, J12, J13, J14 and J20 up to their WPF windows, and the element rules under them.
    /// </summary>
    public class ProductDataTests
    {
        /// <summary>
        /// Showed matches this as a substring of any shown line, so the message may carry more text
        /// around it.
        /// </summary>
        private const string NotSupported = "This Category is currently not supported";
        private const string NotSaved = "Project file has not been saved";

        /// <summary>
        /// The ids are wrapped as ElementIds; passing no ids leaves the selection empty.
        /// </summary>
        private static Host Open(string model, params int[] selection)
        {
            Host host = Revit.Start();
            host.Open(Revit.Model(model));
            UIDocument(host).Selection.SetElementIds(selection.Select(id => new ElementId(id)).ToList());
            return host;
        }

        /// <summary>
        /// A new UIApplication is wrapped around the host's application on each call, and its
        /// ActiveUIDocument gives the selection on the model Open loaded.
        /// </summary>
        private static UIDocument UIDocument(Host host)
        {
            return new UIApplication(host.Application).ActiveUIDocument;
        }

        private static Result Run(Host host, string command)
        {
            string message;
            return host.Run(command, out message);
        }

        /// <summary>
        /// Matches a substring in any shown line, so "TaskDialog" catches every task dialog
        /// whatever its text.
        /// </summary>
        private static bool Showed(string text)
        {
            return Script.Shown.Any(line => line.Contains(text));
        }

        [Fact]
        public void ProductData_PicksUntilAnElementOfAKnownCategory()
        {
            Host host = Open("office.json");
            // Two pick answers are queued, and the test expects exactly two PickObject prompts
            // with no task dialog. The first pick is therefore not taken, and the command asks
            // again quietly.
            Script.Picks.Enqueue(51);
            Script.Picks.Enqueue(11);

            Run(host, "RalmeNo.SweetsTagitCmd");

            Assert.Equal(2, Script.Shown.Count(line => line.StartsWith("PickObject")));
            Assert.False(Showed("TaskDialog"));
            // The command leaves SweetsApp.PluginSource set; the search tests below build their
            // addresses from that property.
            Assert.Equal("ProductTAG", SweetsApp.PluginSource);

            // After Script.Reset the test expects the pick to end in Escape and the command to
            // return Failed without a task dialog.
            Script.Reset();
            Assert.Equal(Result.Failed, Run(host, "RalmeNo.SweetsTagitCmd"));
            Assert.True(Showed("-> Escape"));
            Assert.False(Showed("TaskDialog"));
        }

        [Fact]
        public void ContentSearches_RefuseUnknownCategoriesAndSearchTheirContent()
        {
            // Each command name maps to the final URL segment its search should end in.
            var searches = new Dictionary<string, string>
            {
                { "RalmeNo.SweetsBIMCmd", "BIM" }, { "RalmeNo.SweetsCADCmd", "CAD" }, { "RalmeNo.SweetsSPECSCmd", "Specs" },
                { "RalmeNo.SweetsGreenCmd", "Green" }, { "RalmeNo.SweetsGalleriesCmd", "Galleries" }, { "RalmeNo.SweetsCEUCmd", "CEU" }
            };
            foreach (KeyValuePair<string, string> search in searches)
            {
                // Each command gets a fresh host with element 51 preselected, and every one of
                // them must refuse it with NotSupported.
                Host host = Open("office.json", 51);

                Run(host, search.Key);

                Assert.True(Showed(NotSupported), search.Key);
                // The template comes from the PluginSource the command just left, and {0} takes
                // the known category string. For SweetsCADCmd, for example, the result ends in
                // "Category-Plumbing-Fixtures/Content/CAD".
                Assert.Equal("http://products.example/SearchResults/Internal/Category-Plumbing-Fixtures/Content/" + search.Value,
                    string.Format(AlviRo.GetSearchUrl(SweetsApp.PluginSource), AlviRo.GetKnownCategory("Plumbing Fixtures")));
            }
        }

        [Fact]
        public void KeywordSearch_TakesThePreselectedElementOfAKnownCategoryAndEndsOnEscape()
        {
            // Both 51 and 12 are preselected; the helper must pass over 51, return 12 and show no
            // dialog.
            Host host = Open("office.json", 51, 12);

            Assert.True(SweetsApp.GetSelecetedElement(UIDocument(host)));

            Assert.Equal(12, SweetsApp.SelectedElement.Id.IntegerValue);
            Assert.False(Showed("TaskDialog"));

            // Nothing preselected and Escape at the pick: no element for the editor.
            UIDocument(host).Selection.SetElementIds(new List<ElementId>());
            // With nothing preselected the helper has to pick, and the test expects that pick to
            // end in Escape and the helper to return false.
            Assert.False(SweetsApp.GetSelecetedElement(UIDocument(host)));
            Assert.True(Showed("-> Escape"));
        }

        [Fact]
        public void DeleteProperties_RefusesUnsavedModelsAndUnknownCategories()
        {
            // The category refusal is checked on a saved model, and the save refusal on
            // unsaved.json with nothing selected; both return Failed.
            Host host = Open("office.json", 51);
            Assert.Equal(Result.Failed, Run(host, "RalmeNo.Commands.DeleteProperties"));
            Assert.True(Showed(NotSupported));

            host = Open("unsaved.json");
            Assert.Equal(Result.Failed, Run(host, "RalmeNo.Commands.DeleteProperties"));
            Assert.True(Showed(NotSaved));
        }

        [Fact]
        public void DevBimBrowser_AsksToSaveANewModelFirst()
        {
            Host host = Open("unsaved.json");

            Assert.Equal(Result.Failed, Run(host, "RalmeNo.Commands.SwtsBIMCmd"));

            Assert.True(Showed(NotSaved));
        }

        [Fact]
        public void MaterialDialog_RefusesAnElementOfAnUnknownCategory()
        {
            Host host = Open("office.json", 51);

            // This command refuses with Cancelled rather than Failed.
            Assert.Equal(Result.Cancelled, Run(host, "RalmeNo.SweetsTagitCmd2"));

            Assert.True(Showed(NotSupported));
        }

        [Fact]
        public void Categories_AreKnownByNameAndSupportedByClass()
        {
            Host host = Open("parameters.json");
            Document doc = host.Application.ActiveDocument;

            Assert.True(AlviRo.IsKnownCategory("Plumbing Fixtures"));
            // Category names match case-sensitively, so the lowercase spelling is not known.
            Assert.False(AlviRo.IsKnownCategory("plumbing fixtures"));
            Assert.False(AlviRo.IsKnownCategory("Generic Annotations"));
            Assert.True(AlviRo.IsSupportedSystemFamily(doc.GetElement(new ElementId(21))));
            Assert.True(AlviRo.IsSupportedSystemFamily(doc.GetElement(new ElementId(20))));
            Assert.False(AlviRo.IsSupportedSystemFamily(doc.GetElement(new ElementId(30))));
        }

        [Fact]
        public void ElementFilter_PassesProductElementsOnly()
        {
            Host host = Open("office.json");
            Document doc = host.Application.ActiveDocument;

            List<int> passed = new FilteredElementCollector(doc).WherePasses(AlviRo.GetSweetLogicalOrFilter()).Select(e => e.Id.IntegerValue).ToList();

            // The collector's order is kept, so the ids must match in this order. Element 51
            // passes the filter, yet it is the only id GetExcludingElements returns.
            Assert.Equal(new[] { 11, 12, 21, 22, 26, 40, 51 }, passed);
            Assert.Equal(new[] { 51 }, AlviRo.GetExcludingElements(doc).Select(id => id.IntegerValue));
        }

        [Fact]
        public void Parameters_AreFoundByNameAndByGroup()
        {
            Host host = Open("parameters.json");
            Element wall = host.Application.ActiveDocument.GetElement(new ElementId(21));

            // Two parameters share the name Manufacturer. Without a group the lookup gives
            // "Built-in Co", with PG_DATA it gives "Shared Co", and only one of the two is in
            // PG_IDENTITY_DATA.
            Assert.Equal("Built-in Co", AlviRo.GetParameter(wall, "Manufacturer").AsString());
            Assert.Equal("Shared Co", AlviRo.GetParameter(wall, BuiltInParameterGroup.PG_DATA, "Manufacturer").AsString());
            Assert.Equal(2, AlviRo.GetParameters(wall, "Manufacturer").Count);
            Assert.Single(AlviRo.GetParameters(wall, BuiltInParameterGroup.PG_IDENTITY_DATA, "Manufacturer"));
            Assert.Equal("B2010", AlviRo.GetElementStrParamValue(wall, "Assembly Code"));
            // GetElementStrParamValue gives "" for Model rather than null.
            Assert.Equal("", AlviRo.GetElementStrParamValue(wall, "Model"));
            Assert.True(AlviRo.HasSweetUrlValue(wall));
            Assert.Equal("http://catalog.example/p/1", AlviRo.GetSweetUrlValue(wall));
            // An empty parameter name finds nothing and gives null.
            Assert.Null(AlviRo.GetParameter(wall, ""));
        }

        [Fact]
        public void MaterialIds_JoinTheElementsMaterialsWithThoseItsParametersName()
        {
            Host host = Open("parameters.json");
            Document doc = host.Application.ActiveDocument;
            Element wall = doc.GetElement(new ElementId(21));

            // Material 32 appears in both lists, while 30 comes only from the element's materials
            // and 31 only from paint. GetMaterialCategory(null) gives "".
            Assert.Equal(new[] { 30, 32 }, AlviRo.GetMaterialIds(wall).Select(id => id.IntegerValue));
            Assert.Equal(new[] { 31, 32 }, AlviRo.GetMaterialsAsPaintIdsFromAllElements(wall).Select(id => id.IntegerValue));
            Assert.Equal("", AlviRo.GetMaterialCategory(null));
        }
    }
}
