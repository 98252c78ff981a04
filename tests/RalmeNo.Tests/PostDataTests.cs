using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MelnoRo.DataAccess;
using MelnoRo.DataAccess.DataTransferObjects;
using Newtonsoft.Json.Linq;
using RalmeNo.Export;
using RalmeNo.Utilities;
using RevitHost;
using Xunit;

namespace RalmeNo.Tests
{
    /// <summary>
    /// J17 to J19: the model's post data sent to the catalog or saved to a file, and the export
    /// rules under them.
    /// </summary>
    public class PostDataTests
    {
        /// <summary>
        /// Finds an item in a posted project by its product name. First throws when no item has
        /// that name, so a missing product fails the test with an exception rather than a null.
        /// </summary>
        private static JObject Item(JObject project, string name)
        {
            return project["Items"].Cast<JObject>().First(i => (string)i["Product"]["Name"] == name);
        }

        /// <summary>
        /// Runs a command and discards the message from the out parameter, so tests see only the
        /// Result.
        /// </summary>
        private static Result Run(Host host, string command)
        {
            string message;
            return host.Run(command, out message);
        }

        [Fact]
        public void SendPostData_SendsTheModelsProductsToTheCatalog()
        {
            string userName = Catalog.SignIn();
            Host host = Revit.Start();
            host.Open(Revit.Model("office.json"));
            int before = Catalog.Server.Projects.Count;

            Assert.Equal(Result.Succeeded, Run(host, "RalmeNo.Commands.SendPostData"));

            Assert.Equal(before + 1, Catalog.Server.Projects.Count);
            JObject project = Catalog.Server.Projects.Last();
            // ReceivedFrom comes from the session the command used, so it must equal the new user
            // name that SignIn returned.
            Assert.Equal(userName, (string)project["ReceivedFrom"]);
            Assert.Equal("Head Office", (string)project["Name"]);
            Assert.Equal("Springfield", (string)project["Location"]["City"]);
            Assert.Equal("Office.rvt", (string)project["Filename"]);
            JObject doors = Item(project, "Doors - 36x84");
            Assert.Equal("Single-Flush", (string)doors["Family"]);
            Assert.Equal(2.0, (double)doors["Quantity"]);
            Assert.Equal("EA", (string)doors["QuantityUnit"]);
            Assert.Equal(250.0, (double)doors["Price"]);
            Assert.Equal("USD", (string)doors["Currency"]);
            Assert.Equal("Acme Doors", (string)doors["Product"]["Manufacturer"]);
            Assert.Equal("http://catalog.example/products/door-100", (string)doors["Product"]["Url"]);
            // The categories are compared in order as "Taxonomy:Title" strings, so both their
            // order and their count matter.
            Assert.Equal(new[] { "UNIFORMAT:C1020", "PROJECT_ITEM:Doors" },
                doors["Categories"].Select(c => (string)c["Taxonomy"] + ":" + (string)c["Title"]));
            JObject walls = Item(project, "Walls - Generic - 8in");
            Assert.Equal(150.0, (double)walls["Quantity"]);
            Assert.Equal("SF", (string)walls["QuantityUnit"]);
            // Material entries use the lowercase key "product", unlike the item's "Product".
            // JObject indexers are case-sensitive, so this spelling has to match exactly.
            Assert.Equal("Stone Co", (string)walls["Materials"][0]["product"]["Manufacturer"]);
        }

        [Fact]
        public void SendPostData_IsRefusedWithoutAValidSession()
        {
            // Reset clears the stored session id and user name without signing in, which leaves
            // the command no session to send with.
            Catalog.Reset();
            Host host = Revit.Start();
            host.Open(Revit.Model("annex.json"));
            int before = Catalog.Server.Projects.Count;

            // The Result is not asserted here; the test checks only that the server recorded
            // nothing new.
            Run(host, "RalmeNo.Commands.SendPostData");

            Assert.Equal(before, Catalog.Server.Projects.Count);
            Assert.False(new ProjectService().SendProjectRequest(new ProjectTO(), "no-such-session"));
        }

        [Fact]
        public void SendMultiPostData_SendsEachChosenModel()
        {
            Catalog.SignIn();
            Host host = Revit.Start();
            int before = Catalog.Server.Projects.Count;
            // Two paths, each in quotes and separated by a space, as a user types several names
            // into an open dialog. Answer polls on a timer, so it must be armed before the command
            // shows the dialog.
            FileDialogs.Answer("\"" + Revit.Model("office.json") + "\" \"" + Revit.Model("annex.json") + "\"");

            Assert.Equal(Result.Succeeded, Run(host, "RalmeNo.Commands.SendMultiPostData"));

            // Skip(before) keeps only this test's projects, and their names must follow the order
            // in which the files were chosen.
            Assert.Equal(new[] { "Head Office", "Annex" }, Catalog.Server.Projects.Skip(before).Select(p => (string)p["Name"]));
            // Neither chosen model may be left among the host's open documents after it is sent.
            Assert.DoesNotContain(host.Application.Documents.Cast<Document>(), d => d.Title == "Office.rvt" || d.Title == "Annex.rvt");
        }

        [Fact]
        public void SavePostData_WritesWhatSendPostDataSends()
        {
            Catalog.SignIn();
            Host host = Revit.Start();
            host.Open(Revit.Model("office.json"));
            // A new GUID in the name keeps this test from reading a file left behind by another
            // run.
            string file = Path.Combine(Path.GetTempPath(), "postdata-" + System.Guid.NewGuid().ToString("N") + ".json");
            FileDialogs.Answer(file);

            Assert.Equal(Result.Succeeded, Run(host, "RalmeNo.Commands.SavePostData"));
            // Sending after saving gives the project that the saved file must equal.
            Run(host, "RalmeNo.Commands.SendPostData");

            JObject sent = Catalog.Server.Projects.Last();
            // The server adds ReceivedFrom from the session, and the saved file has no such key,
            // so it is removed before the deep comparison.
            sent.Remove("ReceivedFrom");
            Assert.True(JToken.DeepEquals(sent, JObject.Parse(File.ReadAllText(file))));
        }

        [Fact]
        public void Export_CountsEachElementOnceWithItsMaterialsAndLinks()
        {
            Host host = Revit.Start();
            Document doc = host.Open(Revit.Model("office.json"));

            List<Element> elements = ExportHelper.GetElementsFromDocument(doc);
            ExportData data = ExportHelper.ConvertElementsToExportData(elements);

            // The key is document title plus id, so the same id in a host and in a linked document
            // counts twice, while an element gathered twice fails the check.
            Assert.Equal(elements.Count, elements.Select(e => e.Document.Title + e.Id).Distinct().Count());
            Assert.Equal(500.0, data.NonSweetProducts.Single(p => p.Name == "Floors - Slab 6in").Specs.Quantity.Value);
            Assert.Equal(2.0, data.NonSweetProducts.Single(p => p.Name == "Furniture - 60x30").Specs.Quantity.Value);
            // Generic Annotations elements must be left out of the export entirely.
            Assert.DoesNotContain(data.NonSweetProducts, p => p.Category == "Generic Annotations");
            SweetsMaterialData paint = data.Products.Single(p => p.Name == "Doors - 36x84").Materials.Single();
            Assert.Equal("Material-As Paint-Paint", paint.MaterialCategory);
            Assert.Equal(42.0, paint.MaterialArea);
            SweetsMaterialData concrete = data.NonSweetProducts.Single(p => p.Name == "Walls - Generic - 8in").Materials.Single();
            Assert.Equal(99.0, concrete.MaterialVolume);
            Assert.Equal("http://catalog.example/stone/c30", concrete.MaterialCustomProps.THESourceProductPage.AbsoluteUri);
            Assert.Equal("Lobby", data.Rooms.Single().Name);

            // A model that two links nest is gathered once.
            List<Document> linked = AlviRo.GetLinkedDocuments(host.Open(Revit.Model("campus.json")));
            Assert.Equal(new[] { "Furniture.rvt", "Wing.rvt" }, linked.Select(d => d.Title).Distinct());
            // Distinct on the titles gives the expected pair, and comparing the list with its own
            // Distinct checks that no Document object appears twice.
            Assert.Equal(linked.Count, linked.Distinct().Count());
        }

        [Fact]
        public void CategoryConfig_GivesEachCategoryItsUnitAndQuantity()
        {
            // The unit depends on the category and, for Walls, on the second argument: walls give
            // SF, but "Curtain" walls give EA. Unknown categories fall back to EA. Doors give an
            // empty quantity parameter.
            Assert.Equal("SF", CategoryConfig.GetUnitOfMeasure("Walls", ""));
            Assert.Equal("LF", CategoryConfig.GetUnitOfMeasure("Railings", ""));
            Assert.Equal("EA", CategoryConfig.GetUnitOfMeasure("Doors", ""));
            Assert.Equal("EA", CategoryConfig.GetUnitOfMeasure("Unknown", ""));
            Assert.Equal("EA", CategoryConfig.GetUnitOfMeasure("Walls", "Curtain"));
            Assert.Equal("SF", CategoryConfig.GetUnitOfMeasure("Property Lines", ""));
            Assert.Equal("Area", CategoryConfig.GetQuantityParam("Property Lines", ""));
            Assert.Equal("Surface Area", CategoryConfig.GetQuantityParam("Topography", ""));
            Assert.Equal("", CategoryConfig.GetQuantityParam("Doors", ""));
        }
    }
}
