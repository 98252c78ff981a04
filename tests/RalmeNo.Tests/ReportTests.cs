using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;
using RevitHost;
using Xunit;

namespace RalmeNo.Tests
{
    /// <summary>
    /// J4 up to its WPF dialog: the Project Budget parameter that the dialog adds to the project
    /// information and that closing the dialog writes back.
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void ProjectBudget_IsAddedOnceToTheProjectInformationAndTakesTheBudget()
        {
            Host host = Revit.Start();
            Document doc = host.Open(Revit.Model("office.json"));
            Assert.False(AlviRo.HasProjectParameter(doc, AlviRo.ProjectBudget));

            using (var budgetTransaction = new Transaction(doc, "ProjectBudget"))
            {
                budgetTransaction.Start();
                CategorySet categorySet = host.Application.Create.NewCategorySet();
                categorySet.Insert(doc.Settings.Categories[BuiltInCategory.OST_ProjectInformation]);
                AlviRo.CreateProjectParameter(host.Application, AlviRo.ProjectBudget, ParameterType.Currency, true, categorySet, BuiltInParameterGroup.INVALID, true);
                budgetTransaction.Commit();
            }

            Assert.True(AlviRo.HasProjectParameter(doc, AlviRo.ProjectBudget));
            Assert.Equal("", host.Application.SharedParametersFilename);
            Parameter budget = AlviRo.GetParameter(doc.ProjectInformation, AlviRo.ProjectBudget);
            Assert.Equal(ParameterType.Currency, budget.Definition.ParameterType);
            Assert.Null(AlviRo.GetParameter(doc.GetElement(new ElementId(11)), AlviRo.ProjectBudget));
            using (var update = new Transaction(doc, "updating project info"))
            {
                update.Start();
                Assert.True(budget.Set(1250.5));
                update.Commit();
            }
            Assert.Equal(1250.5, AlviRo.GetParameter(doc.ProjectInformation, AlviRo.ProjectBudget).AsDouble());
        }
    }
}
