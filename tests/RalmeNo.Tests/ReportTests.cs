/*
 * Checks two things behind the project report dialog without showing it: the budget parameter and
 * the binary round trip of the report file. The first test creates the parameter in one
 * transaction, then sets and reads it back in a second. The second test writes a ProjectReportInfo
 * with BinaryFormatter and reads it through the dialog view model's binder.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Dialogs;
using RalmeNo.Export;
using RalmeNo.Utilities;
using RevitHost;
using Xunit;

namespace RalmeNo.Tests
{
    /// <summary>
    /// J4 up to its WPF dialog: the Project Budget parameter that the dialog adds to the project
    /// information and that closing the dialog writes back, and the report file (.dda).
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void ProjectBudget_IsAddedOnceToTheProjectInformationAndTakesTheBudget()
        {
            Host host = Revit.Start();
            Document doc = host.Open(Revit.Model("office.json"));
            // The fresh model has no budget parameter, so the later check shows that the
            // transaction below created it.
            Assert.False(AlviRo.HasProjectParameter(doc, AlviRo.ProjectBudget));

            using (var budgetTransaction = new Transaction(doc, "ProjectBudget"))
            {
                budgetTransaction.Start();
                CategorySet categorySet = host.Application.Create.NewCategorySet();
                // The set holds only the project information category, so element 11 is later
                // checked to have no budget parameter.
                categorySet.Insert(doc.Settings.Categories[BuiltInCategory.OST_ProjectInformation]);
                AlviRo.CreateProjectParameter(host.Application, AlviRo.ProjectBudget, ParameterType.Currency, true, categorySet, BuiltInParameterGroup.INVALID, true);
                budgetTransaction.Commit();
            }

            Assert.True(AlviRo.HasProjectParameter(doc, AlviRo.ProjectBudget));
            // Creating the parameter leaves the application's shared parameters file name empty.
            Assert.Equal("", host.Application.SharedParametersFilename);
            Parameter budget = AlviRo.GetParameter(doc.ProjectInformation, AlviRo.ProjectBudget);
            Assert.Equal(ParameterType.Currency, budget.Definition.ParameterType);
            Assert.Null(AlviRo.GetParameter(doc.GetElement(new ElementId(11)), AlviRo.ProjectBudget));
            using (var update = new Transaction(doc, "updating project info"))
            {
                update.Start();
                // Set must report success inside the transaction, and the value then reads back as
                // the same double, 1250.5.
                Assert.True(budget.Set(1250.5));
                update.Commit();
            }
            Assert.Equal(1250.5, AlviRo.GetParameter(doc.ProjectInformation, AlviRo.ProjectBudget).AsDouble());
        }

        [Fact]
        public void ReportFile_NamesOnlyTypesItsBinderAcceptsAndOpensAgain()
        {
            var info = new ProjectReportInfo { Title = "Office" };
            info.lProjectInfoCategoryList.Add(new ProjectInfoCategoryList { Name = "Doors", BuiltInCategories = "OST_Doors" });
            // A subscriber is attached, yet the stream must not name PropertyChangedEventHandler,
            // so the handler is not written with the object.
            info.PropertyChanged += (sender, e) => { };
            var file = new MemoryStream();

            // As ProjectReportsDlgVm.Serialize and Deserialize write and read the file.
            new BinaryFormatter().Serialize(file, info);
            Assert.DoesNotContain("PropertyChangedEventHandler", Encoding.UTF8.GetString(file.ToArray()));
            file.Position = 0;
            // Reading goes through the view model's binder, so the types named in the file must be
            // ones that binder accepts.
            var bf = new BinaryFormatter { Binder = new ProjectReportsDlgVm.VersionConfigToNamespaceAssemblyObjectBinder() };
            var opened = (ProjectReportInfo)bf.Deserialize(file);

            Assert.Equal("Office", opened.Title);
            Assert.Equal("OST_Doors", opened.lProjectInfoCategoryList.Single().BuiltInCategories);
        }
    }
}
