/*
 * Backs a WPF report dialog for the active Revit document. The constructor reads project
 * information, the energy building type, model categories, design options, area totals and the
 * currency symbol, makes sure a budget project parameter exists, and binds every button to a
 * RelayCommand. Categories in lCategoryNameList get a ViewSchedule through GenerateScheduleCommand
 * or the schedule picker. ExportToExcelOrPdf writes header rows and each selected schedule's body
 * to an EPPlus sheet, or builds a FlowDocument and converts it through XPS to PDF, in both cases
 * with a budget share taken from each "Cost" column. State round-trips through binary .dda files,
 * and the static command data must be cached before CachedDoc or CachedUiApp is read.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Linq;
using System.Security;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Input;
using System.Drawing.Imaging;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Documents;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Xps.Packaging;
using System.Windows.Forms;
using System.Drawing;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;

using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;

using RalmeNo.Utilities;
using MelnoRo;
using RalmeNo.Implementation;

using RalmeNo.Export;
using RalmeNo.Summary.View;
using System.Windows;
using System.Runtime.Serialization;
using RalmeNo.Summary.ViewModel;
using System.Windows.Data;
using System.Runtime.InteropServices;
using PdfSharp.Xps;
using System.Collections.ObjectModel;


namespace RalmeNo.Dialogs
{
    /// <summary>
    /// These are the attributes Revit reads on external command classes. With Manual transaction
    /// mode, any change to the model must sit inside an explicitly started Transaction, which is
    /// why the constructor and GenerateScheduleCommand open their own.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class ProjectReportsDlgVm : INotifyPropertyChanged
    {
        private const string mHelp = @"http://www.aecdaily.com/p_search_aec.php?q={0}";

        /// <summary>
        /// Static, so every instance shares it and the most recently constructed dialog wins. Only
        /// the two-argument constructor sets it. CachedDoc, CachedUiApp, GenerateFlowDocument and
        /// Deserialize all dereference it, so reading any of them before such a constructor has run
        /// throws a NullReferenceException.
        /// </summary>
        private static ExternalCommandData _cachedCmdData;
        /// <summary>
        /// Holds the names of every gbXMLBuildingType enum member. It is filled only when the
        /// document has ProjectInformation; otherwise FilterList returns null.
        /// </summary>
        public List<string> mFilterList;

        /// <summary>
        /// Public field, but the constructor and Deserialize fill it only through the
        /// lCategoryNameList property. That property is what attaches the CollectionChanged hook,
        /// and the hook in turn subscribes to each added item's PropertyChanged.
        /// </summary>
        public ObservableCollection<CategoryNameList> mlCategoryNameList;
        /// <summary>
        /// Recreated by the lCategoryNameList setter each time a new collection is assigned, so
        /// lCategoryNameListView always views the current collection.
        /// </summary>
        private CollectionViewSource mlCategoryNameListView;

        /// <summary>
        /// Backing fields for the report text. The constructor writes them directly from
        /// ProjectInformation, which bypasses the property setters, so loading these values raises
        /// no PropertyChanged.
        /// </summary>
        private string mTitleName;
        private string mDate;
        private string mAuthor;
        private string mCompany;
        private string mLocation;
        private string mProjectName;

        public bool mIsSelectedCategory;

        /// <summary>
        /// Each command field is assigned once, near the end of the two-argument constructor. The
        /// parameterless constructor leaves all of them null.
        /// </summary>
        private readonly ICommand mCheckAll;
        private readonly ICommand mCheckNone;
        private readonly ICommand mExportedReportsWillbeCommand;
        private readonly ICommand mRefresh;
        private readonly ICommand mCover;
        private readonly ICommand mGenerateReportCommand;
        private readonly ICommand mExportCommand;
        private readonly ICommand mHelpCommand;
        private readonly ICommand mPreviewCommand;
        private readonly ICommand mGenerateScheduleCommand;
        private readonly ICommand mscheduleselbutCommand;
        private readonly ICommand mOpenxmlfordeserialization;
        private readonly ICommand mSavexmlforserialization;
        private readonly ICommand mClosemethod;
        private readonly ICommand mExitMenu;
        private readonly ICommand mSaveasCommand;

        private CategoryNameList callCategoryNameList;
        /// <summary>
        /// The window passed to the constructor. The Close and Exit commands shut this window.
        /// </summary>
        private Window MainWindow;

        /// <summary>
        /// Creates an instance holding only an empty ScheduleList. No document data, commands,
        /// category list or cached command data are set up, so members that read lCategoryNameList
        /// or CachedDoc cannot run on such an instance until another instance has cached the
        /// command data.
        /// </summary>
        public ProjectReportsDlgVm()
        {
            ScheduleList = new List<ViewSchedule>();
        }

        /// <summary>
        /// Loads everything from the active document in a fixed order: building type, active
        /// schedule, project information and categories, design options, area totals, the reports
        /// folder, the currency symbol, the budget parameter and finally the commands.
        /// _cachedCmdData is set early because the category and area steps read CachedDoc.
        /// </summary>
        public ProjectReportsDlgVm(ExternalCommandData commandData, Window win)
        {
            // Created first so that both save commands always have an object to fill, even if a
            // later step throws.
            mProjectReportInfo = new ProjectReportInfo();
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            // This must come before the first CachedDoc use in the category collector below;
            // CachedDoc reads through this static field.
            _cachedCmdData = commandData;
            MainWindow = win;
            // An unsaved model has an empty PathName, so this property then holds an empty name.
            OpenedProjectNameWithoutext = Path.GetFileNameWithoutExtension(doc.PathName);

            // The building type comes from the first EnergyDataSettings element. A transaction is
            // started and committed around the read. If no such element exists, BuildingTypeText
            // stays null and the Building Type row later shows nothing.
            FilteredElementCollector energyCollector = new FilteredElementCollector(doc);
            energyCollector.OfClass(typeof(EnergyDataSettings));
            Transaction buildingTypeTransaction = new Transaction(doc, "BuildingType");
            buildingTypeTransaction.Start();
            Element energySettings = energyCollector.FirstOrDefault();
            if (energySettings != null)
            {
                // The parameter is looked up by its display name, and the first match is used.
                // AsValueString gives the display text of the selected type, not its stored
                // integer.
                Parameter buildingTypeParameter = energySettings.GetParameters("Building Type").FirstOrDefault();
                if (buildingTypeParameter != null)
                {
                    BuildingTypeText = buildingTypeParameter.AsValueString();
                }
                else
                {
                    // The prompt text stands in the field whenever the settings element exists but
                    // has no "Building Type" parameter. The Excel export writes this text as the
                    // value if the user leaves it.
                    BuildingTypeText = "Enter Search Words";
                }
            }
            buildingTypeTransaction.Commit();

            // When the command starts from an open schedule view, that view is stored in
            // theSchedule through ScheduleHTMLExporter.
            Autodesk.Revit.DB.View activeView = commandData.View;
            if (activeView is ViewSchedule)
            {
                ScheduleHTMLExporter(activeView as ViewSchedule);
            }

            // Without ProjectInformation, the category list and FilterList are never created.
            // Members that iterate lCategoryNameList would then throw.
            ProjectInfo projectInfo = doc.ProjectInformation;
            if (projectInfo != null)
            {
                // Any exception while reading leaves the later fields unset. For example, a null
                // Address makes Regex.Replace throw ArgumentNullException before Author, Company,
                // Name and ClientName are read.
                try
                {
                    mTitleName = projectInfo.BuildingName;
                    mDate = projectInfo.IssueDate;
                    // Every CR, CRLF or LF becomes one space, so the location fits a single text
                    // box or cell. For example, "Line one\r\nLine two" becomes "Line one Line
                    // two".
                    string address = Regex.Replace(projectInfo.Address, "\\r\\n?|\\n", " ");
                    mLocation = address;
                    mAuthor = projectInfo.Author;
                    mCompany = projectInfo.OrganizationName;
                    mProjectName = projectInfo.Name;
                    mClientName = projectInfo.ClientName;
                }
                catch (Exception)
                {
                }

                mFilterList = new List<string>();
                foreach (string buildingType in Enum.GetNames(typeof(gbXMLBuildingType)))
                {
                    FilterList.Add(buildingType);
                }

                // The collector starts with FamilyInstance elements. It is then unioned with
                // walls, stair railings, ceilings, roofs, floors and stairs, and finally
                // intersected with non-type elements.
                List<Element> elementList = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(CachedDoc);
                ElementClassFilter familyInstanceFilter = new ElementClassFilter(typeof(FamilyInstance), false);
                collector.WherePasses(familyInstanceFilter);
                ElementClassFilter wallFilter = new ElementClassFilter(typeof(Wall), false);
                collector.UnionWith(new FilteredElementCollector(CachedDoc).WherePasses(wallFilter));
                ElementCategoryFilter railingFilter = new ElementCategoryFilter(BuiltInCategory.OST_StairsRailing, false);
                collector.UnionWith(new FilteredElementCollector(CachedDoc).WherePasses(railingFilter));
                ElementCategoryFilter ceilingFilter = new ElementCategoryFilter(BuiltInCategory.OST_Ceilings, false);
                collector.UnionWith(new FilteredElementCollector(CachedDoc).WherePasses(ceilingFilter));
                ElementCategoryFilter roofFilter = new ElementCategoryFilter(BuiltInCategory.OST_Roofs, false);
                collector.UnionWith(new FilteredElementCollector(CachedDoc).WherePasses(roofFilter));
                ElementCategoryFilter floorFilter = new ElementCategoryFilter(BuiltInCategory.OST_Floors, false);
                collector.UnionWith(new FilteredElementCollector(CachedDoc).WherePasses(floorFilter));
                ElementCategoryFilter stairsFilter = new ElementCategoryFilter(BuiltInCategory.OST_Stairs, false);
                collector.UnionWith(new FilteredElementCollector(CachedDoc).WherePasses(stairsFilter));
                // Passing true inverts the filter, so only instances pass. Intersecting with it
                // drops family and wall types that the category filters would otherwise include.
                ElementIsElementTypeFilter notElementTypeFilter = new ElementIsElementTypeFilter(true);
                collector.IntersectWith(new FilteredElementCollector(CachedDoc).WherePasses(notElementTypeFilter));
                elementList = collector.ToList();

                string categoryName = string.Empty;
                int categoryId = 0;
                // Keyed by category name, so the dialog lists categories alphabetically regardless
                // of element order, and each category appears once.
                SortedDictionary<string, BuiltInCategory> categories = new SortedDictionary<string, BuiltInCategory>();
                foreach (Element element in elementList)
                {
                    FamilySymbol familySymbol = element as FamilySymbol;
                    if (familySymbol != null)
                    {
                        if (familySymbol.Category != null)
                        {
                            categoryName = familySymbol.Category.Name;
                            categoryId = familySymbol.Category.Id.IntegerValue;
                        }
                    }
                    else
                    {
                        if (element.Category == null)
                        {
                            continue;
                        }
                        categoryName = element.Category.Name;
                        categoryId = element.Category.Id.IntegerValue;
                    }

                    // A category is kept only if its name is non-empty and its integer id is a
                    // defined BuiltInCategory value. This guarantees that the cast below yields a
                    // real enum member; categories whose id isn't in the enum are skipped.
                    if (!string.IsNullOrEmpty(categoryName) && Enum.IsDefined(typeof(BuiltInCategory), categoryId))
                    {
                        BuiltInCategory builtInCategory = (BuiltInCategory)categoryId;
                        // The first element seen for a category name decides its BuiltInCategory.
                        // Later elements of the same category add nothing.
                        if (!categories.Keys.Contains(categoryName))
                        {
                            categories.Add(categoryName, builtInCategory);
                            // Appends through the msg property, so each new category raises
                            // PropertyChanged. Each line has the form "Walls - OST_Walls".
                            msg += string.Format("{0} - {1} \n", categoryName, builtInCategory.ToString());
                        }
                    }
                }

                // The empty collection is assigned through the property before any Add. This
                // ordering lets the CollectionChanged hook subscribe to every row added below,
                // including the blank ones.
                lCategoryNameList = new ObservableCollection<CategoryNameList>();
                foreach (KeyValuePair<string, BuiltInCategory> category in categories)
                {
                    CategoryNameList categoryNameList = new CategoryNameList(commandData);
                    categoryNameList.Name = category.Key;
                    categoryNameList.BuildingCategories = category.Value;
                    // Nothing in this constructor sets IsSelectedCatogoriesListvalue beforehand,
                    // so it is still false and every category row starts unticked.
                    categoryNameList.IsSelectedName = IsSelectedCatogoriesListvalue;
                    lCategoryNameList.Add(categoryNameList);
                }

                // Appends three blank, editable rows after the sorted categories (index 0, 1 and
                // 2). They start unticked with an empty Name.
                for (int index = 0; index <= 2; index++)
                {
                    CategoryNameList editableItem = new CategoryNameList(commandData);
                    editableItem.Name = string.Empty;
                    editableItem.IsEditable = true;
                    editableItem.IsSelectedName = false;
                    lCategoryNameList.Add(editableItem);
                }
            }

            // Design options are gathered into an ElementSet. Its Size decides between building
            // the option tree and writing the no-options message.
            FilteredElementIterator optionIterator = new FilteredElementCollector(doc).OfClass(typeof(DesignOption)).GetElementIterator();
            ElementSet designOptions = new ElementSet();
            while (optionIterator.MoveNext())
            {
                Element current = optionIterator.Current;
                if (current is DesignOption)
                {
                    designOptions.Insert(current);
                }
            }

            if (designOptions.Size > 0)
            {
                dict = new Dictionary<string, List<string>>();
                // Groups option names under the name of their option set. For example, options "A"
                // and "B" in set "Entry" give dict["Entry"] = ["A", "B"]. Options whose set name
                // is empty are skipped.
                foreach (DesignOption designOption in designOptions)
                {
                    string optionName = designOption.Name;
                    // OPTION_SET_ID holds the ElementId of the option set element. Its Name
                    // becomes the dictionary key.
                    Parameter optionSetParameter = designOption.get_Parameter(BuiltInParameter.OPTION_SET_ID);
                    if (optionSetParameter != null)
                    {
                        ElementId optionSetId = optionSetParameter.AsElementId();
                        Element optionSet = doc.GetElement(optionSetId);
                        string optionSetName = optionSet.Name;
                        if (!string.IsNullOrEmpty(optionSetName))
                        {
                            if (dict.ContainsKey(optionSetName))
                            {
                                dict[optionSetName].Add(optionName);
                            }
                            else
                            {
                                List<string> optionNames = new List<string>() { optionName };
                                dict[optionSetName] = optionNames;
                            }
                        }
                    }
                }

                // One tree node per option set, with a child per option. Every key and value
                // starts selected.
                lTreeViewKey = new List<TreeViewKey>();
                foreach (KeyValuePair<string, List<string>> pair in dict)
                {
                    TreeViewKey treeViewKey = new TreeViewKey();
                    treeViewKey.Key = pair.Key;
                    treeViewKey.IsSelectedKey = true;
                    foreach (string optionValue in pair.Value)
                    {
                        TreeViewValue treeViewValue = new TreeViewValue();
                        treeViewValue.Value = optionValue;
                        treeViewValue.IsSelectedValue = true;
                        treeViewKey.Values.Add(treeViewValue);
                    }

                    // Writes the msg backing field directly, so no PropertyChanged is raised while
                    // the tree text is built. For set "Entry" with "A" and "B", the text appended
                    // is "Entry", "     A", "     B", each on its own line.
                    mMsg = string.Concat(mMsg, pair.Key, Environment.NewLine);
                    foreach (string optionValue in pair.Value)
                    {
                        mMsg = string.Concat(mMsg, "     ", optionValue, Environment.NewLine);
                    }
                    lTreeViewKey.Add(treeViewKey);
                }
            }
            else
            {
                // This assignment replaces the whole message, including the category lines that
                // msg collected above.
                mMsg = "No Design Options in the model";
            }

            // Area elements feed the gross building area. Each one contributes its name, raw area,
            // unit text and level to areaValues.
            IList<Element> areaElements = new FilteredElementCollector(CachedDoc).OfCategory(BuiltInCategory.OST_Areas).ToElements();
            string areaName = string.Empty;
            double areaAmount = 0;
            string areaUnit = string.Empty;
            string areaLevel = string.Empty;
            List<AreaValue> areaValues = new List<AreaValue>();
            foreach (Element areaElement in areaElements)
            {
                areaName = areaElement.Name;
                Parameter areaParameter = areaElement.get_Parameter(BuiltInParameter.ROOM_AREA);
                if (areaParameter != null)
                {
                    // AsDouble returns the area in Revit internal units (square feet). The value
                    // is converted for display only after the sum below.
                    areaAmount = areaParameter.AsDouble();
                    string areaText = areaParameter.AsValueString();
                    if (!string.IsNullOrEmpty(areaText) && areaText.LastIndexOf(' ') >= 0)
                    {
                        // The unit is the text after the last space of the display string. For
                        // "125.50 m²" the last space is at index 6, Substring(6, 3) gives " m²",
                        // and Trim leaves "m²".
                        areaUnit = areaText.Substring(areaText.LastIndexOf(' '), areaText.Length - areaText.LastIndexOf(' ')).Trim();
                    }
                }

                areaParameter = areaElement.get_Parameter(BuiltInParameter.ROOM_LEVEL_ID);
                if (areaParameter != null)
                {
                    // The level's display name, read from ROOM_LEVEL_ID.
                    areaLevel = areaParameter.AsValueString();
                }

                AreaValue areaValue = new AreaValue() { Name = areaName, Value = areaAmount, Unit = areaUnit, Level = areaLevel };
                areaValues.Add(areaValue);
            }

            // Sums the raw internal areas and appends one "Name: …, Value: …, Unit: …, Level: …"
            // line per area to msg.
            double totalArea = 0;
            foreach (AreaValue areaValue in areaValues)
            {
                msg = string.Concat(msg, string.Format("Name: {0},  Value: {1}, Unit: {2}, Level: {3} \n", areaValue.Name, areaValue.Value, areaValue.Unit, areaValue.Level));
                totalArea += areaValue.Value;
            }

            FormatOptions areaFormatOptions = AlviRo.GetUnitsFormatOptions(CachedDoc, UnitType.UT_Area);
            // Converts the summed square feet into the document's display unit. For example,
            // 1076.39 internal units with square-metre display units gives about 100.
            double displayArea = UnitUtils.ConvertFromInternalUnits(totalArea, areaFormatOptions.DisplayUnits);
            if (displayArea != 0)
            {
                // Rounded to a whole number, so 100.4 shows as "100". A zero total leaves
                // GrossBuildingAreaValue null.
                GrossBuildingAreaValue = Math.Round(displayArea, 0).ToString();
            }
            // A unit label is set only when the format allows a symbol, a symbol is actually
            // chosen and the total is nonzero. Otherwise GrossBuildingAreaUnit stays null.
            if (areaFormatOptions.CanHaveUnitSymbol() && areaFormatOptions.UnitSymbol != UnitSymbolType.UST_NONE && displayArea != 0)
            {
                GrossBuildingAreaUnit = LabelUtils.GetLabelFor(areaFormatOptions.UnitSymbol);
            }

            // For a saved model, reports default to a "Reports" folder beside the model file. For
            // an unsaved model they default to the user's Personal folder, and modelFolderPath
            // stays null.
            if (!string.IsNullOrEmpty(doc.PathName))
            {
                modelFolderPath = Path.GetDirectoryName(doc.PathName);
                ExportedReportsWillbefolderName = Path.Combine(modelFolderPath, "Reports");
            }
            else
            {
                ExportedReportsWillbefolderName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // The currency symbol comes from the document's currency format. "$" is used when no
            // symbol is configured.
            FormatOptions currencyFormatOptions = AlviRo.GetUnitsFormatOptions(CachedDoc, UnitType.UT_Currency);
            if (currencyFormatOptions.CanHaveUnitSymbol() && currencyFormatOptions.UnitSymbol != UnitSymbolType.UST_NONE)
            {
                CurrencySymbol = LabelUtils.GetLabelFor(currencyFormatOptions.UnitSymbol);
            }
            else
            {
                CurrencySymbol = "$";
            }

            // CoverImage is still null here, so this shows the "- Set image -" placeholder.
            ReportImageSelected();

            // Inside its own transaction, the budget project parameter is created as a Currency
            // parameter bound to the Project Information category whenever
            // AlviRo.HasProjectParameter reports it absent.
            Transaction budgetTransaction = new Transaction(doc, "ProjectBudget");
            budgetTransaction.Start();
            bool hasProjectBudget = AlviRo.HasProjectParameter(CachedDoc, AlviRo.ProjectBudget);
            if (!hasProjectBudget)
            {
                Category projectInfoCategory = CachedDoc.Settings.Categories[BuiltInCategory.OST_ProjectInformation];
                CategorySet categorySet = CachedUiApp.Application.Create.NewCategorySet();
                categorySet.Insert(projectInfoCategory);
                AlviRo.CreateProjectParameter(CachedUiApp.Application, AlviRo.ProjectBudget, ParameterType.Currency, true, categorySet, BuiltInParameterGroup.INVALID, true);
            }
            budgetTransaction.Commit();

            // Every command wraps a private method. ExportToExcelOrPdf, GenerateScheduleCommand
            // and scheduleselbutCommand capture the constructor's commandData, so they always work
            // on the application object from construction time.
            mCheckAll = new RelayCommand(p => checkall());
            mCheckNone = new RelayCommand(p => uncheckall());
            mRefresh = new RelayCommand(p => Refreshall());
            mExportedReportsWillbeCommand = new RelayCommand(p => ExportedReportsWillbe());
            mCover = new RelayCommand(p => OpenCoverImage());
            mExportCommand = new RelayCommand(p => ExportToExcelOrPdf(commandData));
            mHelpCommand = new RelayCommand(p => Help());
            mGenerateScheduleCommand = new RelayCommand(p => GenerateScheduleCommand(commandData));
            mscheduleselbutCommand = new RelayCommand(p => scheduleselbutCommand(commandData));
            callCategoryNameList = new CategoryNameList(commandData);
            mOpenxmlfordeserialization = new RelayCommand(p => OpentoDeserialization());
            mSavexmlforserialization = new RelayCommand(p => AddValuetoProjectreportInfo());
            mClosemethod = new RelayCommand(p => Close(MainWindow));
            mExitMenu = new RelayCommand(p => Exit(MainWindow));
            mSaveasCommand = new RelayCommand(p => AddValuetoProjectreportInfotoselectedFile());
        }

        /// <summary>
        /// Reads the active document each time it is called, so it follows the currently active
        /// document rather than the one at construction.
        /// </summary>
        public static Document CachedDoc
        {
            get { return CachedUiApp.ActiveUIDocument.Document; }
        }

        public static UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }

        public List<string> FilterList
        {
            get { return mFilterList; }
        }

        public ICommand CheckAll { get { return mCheckAll; } }

        /// <summary>
        /// Ticks every row, including the three blank editable ones. Each change can trigger
        /// CategoryNamePropertyChanged through the subscription made when the row was added.
        /// </summary>
        private void checkall()
        {
            foreach (CategoryNameList categoyNamelist in lCategoryNameList)
            {
                categoyNamelist.IsSelectedName = true;
            }
        }

        public ICommand CheckNone { get { return mCheckNone; } }

        /// <summary>
        /// Unticks every row. The button flags then follow whatever CategoryNamePropertyChanged
        /// computes for an all-unticked list.
        /// </summary>
        private void uncheckall()
        {
            foreach (CategoryNameList categoyNamelist in lCategoryNameList)
            {
                categoyNamelist.IsSelectedName = false;
            }
        }


        public ICommand ExportedReportsWillbeCommand { get { return mExportedReportsWillbeCommand; } }

        public ICommand Refresh { get { return mRefresh; } }

        /// <summary>
        /// Clears the six text fields, turns both export formats off and unticks all categories.
        /// Turning the formats off goes through their setters, which disable the export button and
        /// re-enable both format checkboxes. ClientName, ProjectBudget and CoverImage keep their
        /// values.
        /// </summary>
        private void Refreshall()
        {

            TitleName = string.Empty;
            Date = string.Empty;
            ProjectName = string.Empty;
            Author = string.Empty;
            Company = string.Empty;

            Location = string.Empty;

            IsExportToExcel = false;
            IsExportToPDF = false;


            foreach (CategoryNameList categoyNamelist in lCategoryNameList)
            {
                categoyNamelist.IsSelectedName = false;
            }
        }

        
        /// <summary>
        /// Lets the user pick the output folder. The browser opens at the model folder, or at the
        /// current reports folder when that exists. The selection replaces
        /// ExportedReportsWillbefolderName only on OK with a non-empty path.
        /// </summary>
        private void ExportedReportsWillbe()
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();

            dlg.SelectedPath = modelFolderPath;

            if (Directory.Exists(ExportedReportsWillbefolderName))
            {
                dlg.SelectedPath = ExportedReportsWillbefolderName;
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(dlg.SelectedPath))
                {
                    ExportedReportsWillbefolderName = dlg.SelectedPath;
                }
            }
        }

        public ICommand GenerateReport { get { return mGenerateReportCommand; } }

        public ICommand Export { get { return mExportCommand; } }

        /// <summary>
        /// Shows a borderless 244×30 progress window centred on screen. ShowDialog blocks the
        /// caller until that window is closed.
        /// </summary>
        public void Prgessmethod()
        {
            ProgressBarDlg = new Window()
            {
                Content = new ProgressbarView(),
                Height = 30,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Width = 244,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                ShowInTaskbar = false,
            };

            ProgressBarDlg.ShowDialog();


        }

        /// <summary>
        /// First marks categories whose schedule shows grand totals. Then, if Excel is chosen, it
        /// writes a sheet of header rows, optional cover picture and one block per selected
        /// schedule, each with a grand total and budget-percentage rows. If PDF is chosen, it
        /// builds CaseFlowDocument and converts it. The Excel part reports errors in a dialog; the
        /// PDF part has no catch.
        /// </summary>
        public void ExportToExcelOrPdf(ExternalCommandData commandData)
        {
            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            List<string> mlatestschedule = new List<string>();
            IList<Element> scheduleElementsList = new FilteredElementCollector(doc)
                                                .OfClass(typeof(Autodesk.Revit.DB.ViewSchedule))
                                                .ToElements();


            
            foreach (Autodesk.Revit.DB.ViewSchedule schedule in scheduleElementsList)
            {

                // A schedule is listed once for every field that has totals, so its name may
                // appear several times. The list is only used for equality tests.
                IList<Autodesk.Revit.DB.ScheduleFieldId> visibleFields = schedule.Definition.GetFieldOrder();
                // we iterate through the visible fields(in table) and check if any has totals
                foreach (Autodesk.Revit.DB.ScheduleFieldId visibleField in visibleFields)
                {
                    //get the particular schedule item by its ID value
                    Autodesk.Revit.DB.ScheduleField field = schedule.Definition.GetField(visibleField);
                    //check the condition if grand total checkbox and total in fields checkbox are checked
                    //then add coresponding schedules to the list
                    if (schedule.Definition.ShowGrandTotal && field.HasTotals)
                    {

                        mlatestschedule.Add(schedule.Name);

                    }
                }

            }

            // A selected category is flagged IsCalculatedcost when its SelscheduleName is one of
            // those grand-total schedules. The flag is only ever set to true here. From then on,
            // the cost code takes the schedule's last Cost value as the total instead of summing
            // the column.
            if (lCategoryNameList != null && lCategoryNameList.Count > 0)
            {
                foreach (var item in lCategoryNameList)
                {
                    if (item.IsSelectedName && item.ScheduleList != null)
                    {
                        foreach (string latestscheduleItems in mlatestschedule)
                        {
                            if (item.SelscheduleName == latestscheduleItems)
                            {

                                item.IsCalculatedcost = true;

                            }
                        }

                    }
                }
            }
            #region save Sheets

            if (IsExportToExcel)
            {
                try
                {

                    var printView = new FlowDocument();
                    var saveFile = new SaveFileDialog();




                    // The folder is created before the dialog opens, so the initial directory
                    // exists. The suggested file name is the report title.
                    if (!String.IsNullOrEmpty(ExportedReportsWillbefolderName))
                    {
                        saveFile.InitialDirectory = ExportedReportsWillbefolderName;
                    }

                    if (!Directory.Exists(ExportedReportsWillbefolderName))
                    {
                        Directory.CreateDirectory(ExportedReportsWillbefolderName);
                    }

                    saveFile.DefaultExt = "*.xlsx";
                    saveFile.Filter = "Excel files (*.xlsx)|*.xlsx";
                    saveFile.FileName = TitleName;

                    string mfullpath = string.Format(ExportedReportsWillbefolderName + @"\" + saveFile.FileName);



                    #region Position of grand total
                    DialogResult result = saveFile.ShowDialog();
                    // rCount is the last worksheet row used so far, starting at 0. Each header
                    // field that is switched on takes the next row. iColumnForDatatable restarts
                    // at 1 because EPPlus columns are 1-based.
                    int mExcelRowCount = 1;
                    int? rCount = 0;
                    int? LastrowCount = 0;
                    iColumnForDatatable = 1;
                    int cost = 0;
                    int header = 0;

                    decimal mCostTotalValue = 0;
                    int? endofrow = 0;
                    int? backgroundrow = 0;

                    #endregion

                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // The package lives only for this export. The using block disposes it
                        // after the bytes are saved to the chosen file.
                        using (var pck = new OfficeOpenXml.ExcelPackage())
                        {
                            var mExcelWorkSheet = pck.Workbook.Worksheets.Add(("1"));

                            Process p1 = Process.GetCurrentProcess();
                            string sDate = DateTime.Now.ToString("dd/MM/yyyy");

                            // The title row uses a 20-point bold font and a YellowGreen fill,
                            // unlike the LightGray fill of the other header rows. For example,
                            // with only IsTitle and IsProjectName on, the title fills A1:B1 and
                            // the project name fills A2:B2.
                            if (IsTitle)
                            {
                                rCount = rCount + 1;


                                string mTitle = 'A' + rCount.ToString();
                                mExcelWorkSheet.Cells[mTitle].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mTitle].Style.Font.Size = 20;
                                mExcelWorkSheet.Cells[mTitle].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mTitle].Value = "Title:";

                                string mTInfoValue = 'B' + rCount.ToString();
                                mExcelWorkSheet.Cells[mTInfoValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                                mExcelWorkSheet.Cells[mTInfoValue].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mTInfoValue].Style.Font.Size = 20;



                                mExcelWorkSheet.Cells[mTInfoValue].Value = TitleName;

                                mExcelWorkSheet.Cells[mTitle].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mTInfoValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                                mExcelWorkSheet.Cells[mTitle].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mTitle].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.YellowGreen);

                                mExcelWorkSheet.Cells[mTInfoValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mTInfoValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.YellowGreen);

                            }

                            // Same label/value pattern as the title row, at normal size. Fields
                            // that are switched off consume no row, so the header has no gaps.
                            if (IsProjectName)
                            {
                                rCount = rCount + 1;


                                string mProjectName = "A" + rCount.ToString();
                                mExcelWorkSheet.Cells[mProjectName].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mProjectName].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mProjectName].Value = "Project Name:";

                                string mProjectInfoValue = "B" + rCount.ToString();
                                mExcelWorkSheet.Cells[mProjectInfoValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                                mExcelWorkSheet.Cells[mProjectInfoValue].Value = ProjectName;

                                mExcelWorkSheet.Cells[mProjectName].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mProjectInfoValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);


                                mExcelWorkSheet.Cells[mProjectName].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mProjectName].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                mExcelWorkSheet.Cells[mProjectInfoValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mProjectInfoValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                            }

                            if (IsIssueDate)
                            {
                                rCount = rCount + 1;


                                string mIsueDate = "A" + rCount.ToString();
                                mExcelWorkSheet.Cells[mIsueDate].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mIsueDate].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mIsueDate].Value = "Issue Date:";

                                string mIssueDateInfoValue = "B" + rCount.ToString();
                                mExcelWorkSheet.Cells[mIssueDateInfoValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                                mExcelWorkSheet.Cells[mIssueDateInfoValue].Value = Date;

                                mExcelWorkSheet.Cells[mIsueDate].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mIssueDateInfoValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);


                                mExcelWorkSheet.Cells[mIsueDate].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mIsueDate].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                mExcelWorkSheet.Cells[mIssueDateInfoValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mIssueDateInfoValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                            }

                            if (IsAuthor)
                            {
                                rCount = rCount + 1;


                                string mAuthor = "A" + rCount.ToString();
                                mExcelWorkSheet.Cells[mAuthor].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mAuthor].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mAuthor].Value = "Author:";

                                string mAuthorInfoValue = "B" + rCount.ToString();
                                mExcelWorkSheet.Cells[mAuthorInfoValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                                mExcelWorkSheet.Cells[mAuthorInfoValue].Value = Author;

                                mExcelWorkSheet.Cells[mAuthor].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mAuthorInfoValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);


                                mExcelWorkSheet.Cells[mAuthor].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mAuthor].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                mExcelWorkSheet.Cells[mAuthorInfoValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mAuthorInfoValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                            }

                            // Client name row. IsCompany has no row in this sheet, so Company
                            // never reaches the worksheet.
                            if (IsClient)
                            {
                                rCount = rCount + 1;


                                string mClient = "A" + rCount.ToString();
                                mExcelWorkSheet.Cells[mClient].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mClient].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mClient].Value = "Client:";

                                string mClientInfoValue = "B" + rCount.ToString();
                                mExcelWorkSheet.Cells[mClientInfoValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                                mExcelWorkSheet.Cells[mClientInfoValue].Value = ClientName;

                                mExcelWorkSheet.Cells[mClient].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mClientInfoValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);


                                mExcelWorkSheet.Cells[mClient].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mClient].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                mExcelWorkSheet.Cells[mClientInfoValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mClientInfoValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                            }

                            if (IsLocation)
                            {
                                rCount = rCount + 1;

                                string mLocation = "A" + rCount.ToString();
                                mExcelWorkSheet.Cells[mLocation].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mLocation].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mLocation].Value = "Location:";

                                string mLocationInfoValue = "B" + rCount.ToString();
                                mExcelWorkSheet.Cells[mLocationInfoValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                                mExcelWorkSheet.Cells[mLocationInfoValue].Value = Location;

                                mExcelWorkSheet.Cells[mLocation].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mLocationInfoValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);


                                mExcelWorkSheet.Cells[mLocation].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mLocation].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                mExcelWorkSheet.Cells[mLocationInfoValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mLocationInfoValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                            }

                            // Number and unit are joined without a separator, so "100" and "m²"
                            // give "100m²". A zero area total gives an empty cell.
                            if (IsGrossBuildingArea)
                            {
                                rCount = rCount + 1;

                                string mGrossBuildingArea = "A" + rCount.ToString();
                                mExcelWorkSheet.Cells[mGrossBuildingArea].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mGrossBuildingArea].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mGrossBuildingArea].Value = "Gross building Area:";

                                string mGrossBuildingAreaInfoValue = "B" + rCount.ToString();
                                mExcelWorkSheet.Cells[mGrossBuildingAreaInfoValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                                mExcelWorkSheet.Cells[mGrossBuildingAreaInfoValue].Value = GrossBuildingAreaValue + GrossBuildingAreaUnit;

                                mExcelWorkSheet.Cells[mGrossBuildingArea].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mGrossBuildingAreaInfoValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);


                                mExcelWorkSheet.Cells[mGrossBuildingArea].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mGrossBuildingArea].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                mExcelWorkSheet.Cells[mGrossBuildingAreaInfoValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mGrossBuildingAreaInfoValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                            }

                            // Writes BuildingTypeText as shown in the dialog, which may still be
                            // the prompt text set by the constructor.
                            if (IsBuildingType)
                            {
                                rCount = rCount + 1;


                                string mBuildingType = "A" + rCount.ToString();
                                mExcelWorkSheet.Cells[mBuildingType].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mBuildingType].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mBuildingType].Value = "Building Type:";

                                string mBuildingTypeInfoValue = "B" + rCount.ToString();
                                mExcelWorkSheet.Cells[mBuildingTypeInfoValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                                mExcelWorkSheet.Cells[mBuildingTypeInfoValue].Value = BuildingTypeText;

                                mExcelWorkSheet.Cells[mBuildingType].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mBuildingTypeInfoValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);


                                mExcelWorkSheet.Cells[mBuildingType].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mBuildingType].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                mExcelWorkSheet.Cells[mBuildingTypeInfoValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mBuildingTypeInfoValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                            }




                            // Writes the budget as typed, then a "Percentage of Budget used" row
                            // directly below it. The percentage adds up every selected schedule's
                            // cost as a share of the budget.
                            if (IsProjectBudget)
                            {
                                rCount = rCount + 1;


                                string mProjectBudget = "A" + rCount.ToString();
                                mExcelWorkSheet.Cells[mProjectBudget].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mProjectBudget].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mProjectBudget].Value = "Project Budget:";

                                string mProjectBudgetInfoValue = "B" + rCount.ToString();
                                mExcelWorkSheet.Cells[mProjectBudgetInfoValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                                mExcelWorkSheet.Cells[mProjectBudgetInfoValue].Value = ProjectBudget;


                                //percentage of Budget used.

                                rCount = rCount + 1;

                                // These locals share names with the bound properties but shadow
                                // them inside this block, so the header percentage leaves those
                                // properties untouched.
                                decimal CostTotalVal = 0;
                                decimal CostofAllCategory = 0;
                                decimal CostinPercentageused = 0;
                                decimal CostinPercen = 0;

                                string mString = string.Empty;
                                if (lCategoryNameList != null && lCategoryNameList.Count > 0)
                                {
                                    foreach (var item in lCategoryNameList)
                                    {
                                        if (item.IsSelectedName && item.ScheduleList != null)
                                        {
                                            // bodySection is overwritten for each selected
                                            // category, so after the loop it holds the body of the
                                            // last selected one.
                                            bodySection = item.ScheduleList.GetTableData().GetSectionData(SectionType.Body);

                                            int rowCount = bodySection.NumberOfRows;
                                            int columnCount = bodySection.NumberOfColumns;
                                            var tv = item.ScheduleList;
                                            SectionType sType = SectionType.Body;

                                            // Row 0 of the body section is treated as the column
                                            // heading row. A column counts as cost data only when
                                            // that heading is exactly "Cost"; the heading cell
                                            // itself is skipped.
                                            for (int j = bodySection.FirstColumnNumber; j < columnCount; j++)
                                            {
                                                var headerName = tv.GetCellText(sType, 0, j);
                                                for (int i = bodySection.FirstRowNumber; i < rowCount; i++)
                                                {
                                                    var value = tv.GetCellText(sType, i, j);

                                                    if (headerName == "Cost")
                                                    {
                                                        if (!String.IsNullOrEmpty(value) && (value != "Cost"))
                                                        {
                                                            // Everything except digits and dots is removed
                                                            // before parsing with the invariant culture.
                                                            // "$1,250.50" becomes 1250.50 and "-200" becomes
                                                            // 200. Text that still fails to parse, such as
                                                            // "1.2.3", yields 0.
                                                            var input = Regex.Replace(value, @"[^0-9\.]+", string.Empty);
                                                            decimal.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal output);
                                                            string filePath = string.Empty;

                                                            // For a grand-total schedule, each Cost value
                                                            // overwrites the previous one. The last, bottom
                                                            // value is therefore kept as the schedule's total.
                                                            if (item.IsCalculatedcost)
                                                            {
                                                                CostTotalVal = output;
                                                            }



                                                            if (!item.IsCalculatedcost)
                                                                CostofAllCategory += output;
                                                        }
                                                    }
                                                }
                                            }

                                            // For other schedules, the total is the running sum of
                                            // the whole Cost column.
                                            if (!item.IsCalculatedcost)
                                            {
                                                CostTotalVal = CostofAllCategory;
                                            }



                                            // Example: a budget of "$1,000,000" parses as 1000000,
                                            // a total of 200000 gives 20, and the percentages of
                                            // all selected schedules are added to CostinPercen.
                                            if (CostTotalVal != 0)
                                            {
                                                string mbudgetString = Regex.Replace(ProjectBudget ?? string.Empty, @"[^0-9\.]+", string.Empty);
                                                decimal mbudgetdecimalvalue;
                                                decimal.TryParse(mbudgetString, NumberStyles.Number, CultureInfo.InvariantCulture, out mbudgetdecimalvalue);

                                                if (mbudgetdecimalvalue != 0)
                                                {
                                                    CostinPercentageused = (CostTotalVal / mbudgetdecimalvalue) * 100;
                                                    CostinPercen += CostinPercentageused;
                                                }

                                            }

                                           

                                            // Reformatted after each category, so the final text
                                            // is the sum over all categories, e.g. 20 and 5 give
                                            // "25.00%". With no selected category it stays empty.
                                            mString = string.Format("{0:0.00}%", CostinPercen);
                                            // The sum is reset per category so that one schedule's
                                            // cost does not carry into the next.
                                            CostofAllCategory = 0;
                                        }
                                    }
                                }

                                string mPercentageBudget = "A" + rCount.ToString();
                                mExcelWorkSheet.Cells[mPercentageBudget].Style.Font.Bold = true;
                                mExcelWorkSheet.Cells[mPercentageBudget].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                mExcelWorkSheet.Cells[mPercentageBudget].Value = "Percentage of Budget used:";

                                string mPercentageBudgetValue = "B" + rCount.ToString();
                                mExcelWorkSheet.Cells[mPercentageBudgetValue].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                                mExcelWorkSheet.Cells[mPercentageBudgetValue].Value = mString;


                                // Border around the Project budget and percentage of budget

                                mExcelWorkSheet.Cells[mProjectBudget].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mProjectBudgetInfoValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);


                                mExcelWorkSheet.Cells[mProjectBudget].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mProjectBudget].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                mExcelWorkSheet.Cells[mProjectBudgetInfoValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mProjectBudgetInfoValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);


                                mExcelWorkSheet.Cells[mPercentageBudget].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                mExcelWorkSheet.Cells[mPercentageBudgetValue].Style.Border.BorderAround(ExcelBorderStyle.Thin);


                                mExcelWorkSheet.Cells[mPercentageBudget].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mPercentageBudget].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                mExcelWorkSheet.Cells[mPercentageBudgetValue].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                mExcelWorkSheet.Cells[mPercentageBudgetValue].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                            }

                            // A cover picture is added only when CoverImage holds a path. rCount
                            // still advances one row for it.
                            if (!String.IsNullOrEmpty(CoverImage))
                            {
                                rCount = rCount + 1;

                                // Image

                                using (System.Drawing.Bitmap myimage = new System.Drawing.Bitmap(CoverImage))
                                {
                                    ExcelPicture pic = null;
                                    if (myimage != null)
                                    {
                                        pic = mExcelWorkSheet.Drawings.AddPicture("pic", myimage);
                                        // EPPlus positions are zero-based. Row 1 and column 3 put
                                        // the picture's corner in cell D2, offset 2 pixels in each
                                        // direction, regardless of rCount. A missing file makes
                                        // the Bitmap constructor throw, which ends in the catch
                                        // below.
                                        pic.SetPosition(1, 2, 3, 2);
                                        // Scales the picture to 100×100 pixels.
                                        pic.SetSize(100, 100);
                                    }
                                }
                            }

                            #region Generate and save the xlsx for the selected categories.

                            // Sums the Cost columns of all selected schedules into the
                            // CostofAllCategory property. Later steps only test whether that
                            // property is nonzero.
                            if (lCategoryNameList != null && lCategoryNameList.Count > 0)
                            {
                                foreach (var item in lCategoryNameList)
                                {
                                    if (item.IsSelectedName && item.ScheduleList != null)
                                    {
                                        bodySection = item.ScheduleList.GetTableData().GetSectionData(SectionType.Body);

                                        int rowCount = bodySection.NumberOfRows;
                                        int columnCount = bodySection.NumberOfColumns;
                                        var tv = item.ScheduleList;
                                        for (int j = bodySection.FirstColumnNumber; j < columnCount; j++)
                                        {
                                            SectionType sType = SectionType.Body;
                                            var headerName = tv.GetCellText(sType, 0, j);
                                            for (int i = bodySection.FirstRowNumber; i < rowCount; i++)
                                            {
                                                var value = tv.GetCellText(sType, i, j);

                                                if (headerName == "Cost")
                                                {
                                                    if (!String.IsNullOrEmpty(value) && (value != "Cost"))
                                                    {
                                                        var input = Regex.Replace(value, @"[^0-9\.]+", string.Empty);
                                                        decimal.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal output);

                                                        // This name resolves to the property here, not to
                                                        // the local in the budget block, so each addition
                                                        // raises PropertyChanged. Nothing in this method
                                                        // resets it.
                                                        CostofAllCategory += output;
                                                    }
                                                }


                                            }

                                        }

                                    }
                                }
                            }

                            // Writes each selected schedule as a block: a blank row, the schedule
                            // name in column A, then the body column by column. Totals and
                            // percentage rows follow, and rCount is moved past the block.
                            if (lCategoryNameList != null && lCategoryNameList.Count > 0)
                            {

                                foreach (var item in lCategoryNameList)
                                {
                                    int? mLastIndex = 0;
                                    if (item.IsSelectedName && item.ScheduleList != null)
                                    {
                                        bodySection = item.ScheduleList.GetTableData().GetSectionData(SectionType.Body);

                                        int rowCount = bodySection.NumberOfRows;
                                        int columnCount_dota = bodySection.NumberOfColumns;
                                        char TableChar = 'A';
                                        // One blank row separates this block from what comes
                                        // before it.
                                        rCount = rCount + 1;

                                        if (!String.IsNullOrEmpty(item.ScheduleList.Name))
                                        {
                                            rCount = rCount + 1;

                                            // The schedule name goes in column A of its own bold
                                            // row. This row is the top of every column written
                                            // below.
                                            string mViewSchedulename = TableChar + rCount.ToString();
                                            mExcelWorkSheet.Cells[mViewSchedulename].Style.Font.Bold = true;
                                            mExcelWorkSheet.Cells[mViewSchedulename].Value = item.ScheduleList.Name;



                                        }

                                        for (int j = bodySection.FirstColumnNumber; j < columnCount_dota; j++)
                                        {
                                            // Each column restarts at the name row, so the body's
                                            // first row (its headings) lands directly under it.
                                            iRowForDatatable1 = rCount;

                                            SectionType sType_data = SectionType.Body;
                                            var headerName_data = item.ScheduleList.GetCellText(sType_data, 0, j);


                                            // This is the CostTotalVal property. It is reset per
                                            // column, so after a column it is nonzero only when
                                            // that column was the Cost column.
                                            CostTotalVal = 0;


                                            mLastIndex = rCount;


                                            for (int i = bodySection.FirstRowNumber; i < rowCount; i++)
                                            {
                                                var bodydata = item.ScheduleList.GetCellText(sType_data, i, j);


                                                // Remembers the worksheet column of the Cost data
                                                // and the column to its left for labels. For
                                                // example, Cost as the third column gives cost = 3
                                                // and header = 2. If Cost is the first column,
                                                // header is 0 and no labels are written.
                                                if (headerName_data == "Cost")
                                                {
                                                    cost = iColumnForDatatable;
                                                    header = iColumnForDatatable;
                                                    header--;

                                                }


                                                iRowForDatatable1++;

                                                mExcelWorkSheet.Cells[Convert.ToInt32(iRowForDatatable1), iColumnForDatatable].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                                                if (headerName_data == "Cost" && !String.IsNullOrEmpty(bodydata) && (bodydata != "Cost"))
                                                {
                                                    var input = Regex.Replace(bodydata, @"[^0-9\.]+", string.Empty);
                                                    decimal.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal output);

                                                    string mFormatteddata = string.Empty;

                                                    if (!String.IsNullOrEmpty(CurrencySymbol))
                                                    {
                                                        mFormatteddata = CurrencySymbol;
                                                    }

                                                    // Writes the currency symbol followed by the value
                                                    // rounded to whole units with thousands separators.
                                                    // For example, 1250.75 with "$" gives "$1,251".
                                                    mExcelWorkSheet.Cells[Convert.ToInt32(iRowForDatatable1), iColumnForDatatable].Value = string.Format("{0}{1:#,###0}", mFormatteddata, output);

                                                    // For a grand-total schedule, the last Cost value
                                                    // wins and is used by the percentage row later.
                                                    if (item.IsCalculatedcost)
                                                    {
                                                        mCostTotalValue = output;
                                                    }

                                                    mExcelWorkSheet.Cells[Convert.ToInt32(iRowForDatatable1), iColumnForDatatable].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                }
                                                else if (headerName_data == "Image" && !String.IsNullOrEmpty(bodydata) && (bodydata != "Image"))
                                                {
                                                    // The cell text is looked up among the keys of
                                                    // AlviRo.GetImageInfo; the last matching entry
                                                    // supplies the file path. If no key matches,
                                                    // filePath stays empty, Image.FromFile throws, and
                                                    // the export ends in the catch with no file written.
                                                    var imageInfo = AlviRo.GetImageInfo(doc);

                                                    string filePath = string.Empty;
                                                    foreach (var itemimage in imageInfo)
                                                    {
                                                        if (itemimage.Key == bodydata)
                                                        {

                                                            filePath = itemimage.Value;
                                                        }
                                                    }

                                                    ExcelRange imageCell = mExcelWorkSheet.Cells[Convert.ToInt32(iRowForDatatable1), iColumnForDatatable];

                                                    using (var image = System.Drawing.Image.FromFile(filePath))
                                                    using (var thm = image.GetThumbnailImage(40, 20, null, new IntPtr()))
                                                    {
                                                        // The thumbnail is placed over its cell as a picture.
                                                        ExcelPicture cellPic = mExcelWorkSheet.Drawings.AddPicture("Image_" + iRowForDatatable1 + "_" + iColumnForDatatable, thm);
                                                        // SetPosition is zero-based, so subtracting 1 from
                                                        // the 1-based row and column puts the thumbnail's
                                                        // corner on this cell.
                                                        cellPic.SetPosition(Convert.ToInt32(iRowForDatatable1) - 1, 0, iColumnForDatatable - 1, 0);
                                                    }



                                                    mExcelWorkSheet.Cells[Convert.ToInt32(iRowForDatatable1), iColumnForDatatable].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                }
                                                else
                                                {
                                                    mExcelWorkSheet.Cells[Convert.ToInt32(iRowForDatatable1), iColumnForDatatable].Value = bodydata;
                                                    mExcelWorkSheet.Cells[Convert.ToInt32(iRowForDatatable1), iColumnForDatatable].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                                                }

                                                // Tracks the last row written in this column. The
                                                // grand total row is then placed one row below it.
                                                getrowvalue = iRowForDatatable1;


                                                // Sums this column's Cost values into CostTotalVal.
                                                // This sum is used only for schedules without a
                                                // grand total.
                                                if (headerName_data == "Cost")
                                                {
                                                    if (!String.IsNullOrEmpty(bodydata) && (bodydata != "Cost"))
                                                    {
                                                        var input = Regex.Replace(bodydata, @"[^0-9\.]+", string.Empty);
                                                        decimal.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal output);
                                                        CostTotalVal = CostTotalVal + output;
                                                    }
                                                }


                                            }

                                            // Fills this column's cell in the schedule-name row
                                            // YellowGreen and the heading row below it LightGray.
                                            // Over all columns this colours both rows across the
                                            // table width.
                                            mExcelWorkSheet.Cells[mLastIndex.Value, iColumnForDatatable].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                            mExcelWorkSheet.Cells[mLastIndex.Value, iColumnForDatatable].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.YellowGreen);

                                            mExcelWorkSheet.Cells[mLastIndex.Value + 1, iColumnForDatatable].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                            mExcelWorkSheet.Cells[mLastIndex.Value + 1, iColumnForDatatable].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

                                            // Moves to the next worksheet column. Loops bounded by
                                            // iColumnForDatatable therefore cover every column
                                            // written so far.
                                            iColumnForDatatable++;


                                            //Fill the cost value with respect to grand total

                                            #region cost value with respect to grand total

                                            if (CostTotalVal != 0)
                                            {
                                                // Runs only for schedules without their own grand
                                                // total, right after the Cost column. Example: data
                                                // ending on row 16 gives "Grand total" in the label
                                                // column and the sum in the Cost column of row 17,
                                                // with borders across the columns written so far.
                                                if (!item.IsCalculatedcost)
                                                {

                                                    getrowvalue = iRowForDatatable1;
                                                    getrowvalue = getrowvalue + 1;

                                                    CultureInfo myCIintl = new CultureInfo("en-US", false);

                                                    string mFormattedGrandTotaldata = string.Empty;

                                                    if (!String.IsNullOrEmpty(CurrencySymbol))
                                                    {
                                                        mFormattedGrandTotaldata = CurrencySymbol;
                                                    }

                                                    // With no column to the left of Cost, the label and
                                                    // its borders are skipped, but the sum is still
                                                    // written.
                                                    if (header != 0)
                                                    {

                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Style.Font.Bold = true;
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Value = string.Format("Grand total");

                                                        endofrow = getrowvalue;

                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                        for (int Iloop3 = 1; Iloop3 < iColumnForDatatable; Iloop3++)
                                                        {
                                                            mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), Iloop3].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                        }

                                                    }

                                                    mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), cost].Value = string.Format("{0}{1:#,###0}", mFormattedGrandTotaldata, CostTotalVal);

                                                    mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), cost].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                                                    for (int Iloop = 1; Iloop < iColumnForDatatable; Iloop++)
                                                    {
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), Iloop].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                    }
                                                }
                                                
                                            }


                                            // The percentage row goes under the grand total row,
                                            // with the category name as its label. Example: a sum
                                            // of 50000 against a budget of "200,000" gives
                                            // "25.00%".
                                            if (CostofAllCategory != 0 && CostTotalVal != 0 && !item.IsCalculatedcost)
                                            {
                                                getrowvalue = getrowvalue + 1;
                                                string mbudgetString = Regex.Replace(ProjectBudget ?? string.Empty, @"[^0-9\.]+", string.Empty);

                                                decimal mbudgetdecimalvalue;
                                                decimal.TryParse(mbudgetString, NumberStyles.Number, CultureInfo.InvariantCulture, out mbudgetdecimalvalue);

                                                if (mbudgetdecimalvalue != 0)
                                                {
                                                    decimal mPercentageUsed = (CostTotalVal / mbudgetdecimalvalue) * 100;

                                                    if (header != 0)
                                                    {
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Style.Font.Bold = true;
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Value = string.Format("{0}", item.Name);
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                                                        backgroundrow = getrowvalue;

                                                        for (int Iloop3 = 1; Iloop3 < iColumnForDatatable; Iloop3++)
                                                        {
                                                            mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), Iloop3].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                        }

                                                    }

                                                    mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), cost].Value = string.Format("{0:0.00}%", mPercentageUsed);
                                                    mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), cost].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                    for (int Iloop1 = 1; Iloop1 < iColumnForDatatable; Iloop1++)
                                                    {
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), Iloop1].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                    }


                                                    // Adds to the CostinPercen property. That property
                                                    // is reset to 0 just before the file is written.
                                                    if (mPercentageUsed != 0)
                                                        CostinPercen += mPercentageUsed;
                                                }




                                            }
                                            else if (CostofAllCategory != 0 && mCostTotalValue != 0 && item.IsCalculatedcost)
                                            {
                                                // For a grand-total schedule, the schedule's own
                                                // last row already holds the total. So "Grand Total"
                                                // is written into that row's label cell (rowhead),
                                                // and the category name and percentage go one row
                                                // below it.
                                                getrowvalue = getrowvalue + 1;
                                                string mbudgetString = Regex.Replace(ProjectBudget ?? string.Empty, @"[^0-9\.]+", string.Empty);

                                                decimal mbudgetdecimalvalue;
                                                decimal.TryParse(mbudgetString, NumberStyles.Number, CultureInfo.InvariantCulture, out mbudgetdecimalvalue);

                                                if (mbudgetdecimalvalue != 0)
                                                {
                                                    decimal mPercentageUsed = (mCostTotalValue / mbudgetdecimalvalue) * 100;

                                                    if (header != 0)
                                                    {
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Style.Font.Bold = true;
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Value = string.Format("{0}", item.Name);
                                                        int? rowhead;
                                                        rowhead = getrowvalue;
                                                        rowhead = rowhead - 1;
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(rowhead), header].Style.Font.Bold = true;
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(rowhead), header].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                                                        mExcelWorkSheet.Cells[Convert.ToInt32(rowhead), header].Value = string.Format("Grand Total");

                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), header].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                                                        for (int Iloop3 = 1; Iloop3 < iColumnForDatatable; Iloop3++)
                                                        {
                                                            mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), Iloop3].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                        }

                                                    }

                                                    mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), cost].Value = string.Format("{0:0.00}%", mPercentageUsed);
                                                    mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), cost].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                    for (int Iloop1 = 1; Iloop1 < iColumnForDatatable; Iloop1++)
                                                    {
                                                        mExcelWorkSheet.Cells[Convert.ToInt32(getrowvalue), Iloop1].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                    }


                                                    if (mPercentageUsed != 0)
                                                        CostinPercen += mPercentageUsed;
                                                }

                                            }


                                            #endregion

                                            // The total and percentage rows were bordered only up
                                            // to the columns that existed at that time.
                                            // Re-bordering them after each later column extends
                                            // the borders across the whole table.
                                            if (endofrow > 0)
                                            {
                                                for (int Iloop2 = 1; Iloop2 < iColumnForDatatable; Iloop2++)
                                                {
                                                    mExcelWorkSheet.Cells[Convert.ToInt32(endofrow), Iloop2].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                                                }
                                            }



                                            if (backgroundrow > 0)
                                            {
                                                for (int Iloop3 = 1; Iloop3 < iColumnForDatatable; Iloop3++)
                                                {
                                                    mExcelWorkSheet.Cells[Convert.ToInt32(backgroundrow), Iloop3].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                                }

                                            }

                                            mExcelRowCount++;

                                            getrowvalue = getrowvalue + 1;
                                        }

                                        // getrowvalue starts null, and nullable arithmetic keeps
                                        // it null until a body row is written. The guard stops
                                        // rCount from becoming null.
                                        if (getrowvalue.HasValue)
                                        {
                                            rCount = getrowvalue;
                                        }

                                        // Resets the column and the per-schedule total so the next
                                        // block starts at column 1. The extra rCount step leaves a
                                        // gap row.
                                        iColumnForDatatable = 1;
                                        rCount++;
                                        mCostTotalValue = 0;
                                    }
                                }



                            }

                            CostinPercen = 0;
                            //Close excel file
                            FileStream objFileStrm;
                            // File.Create overwrites any existing file at the path chosen in the
                            // dialog.
                            objFileStrm = File.Create(saveFile.FileName);

                            // Column widths are fitted after all cells are written, so every value
                            // and label is measured.
                            mExcelWorkSheet.Cells.AutoFitColumns();


                            pck.SaveAs(objFileStrm);
                            objFileStrm.Close();



                            #endregion
                        }






                    }

                }


                catch (Exception exc)
                {
                    // Any failure in the Excel branch, such as a missing image file, ends the
                    // export and shows the exception message in a Revit task dialog.
                    TaskDialog.Show("Sweets Project Reports", "The Excel report could not be saved: " + exc.Message);
                }
            }

            #endregion


            if (IsExportToPDF)
            {

                // The FlowDocument is built before the save dialog, so CaseFlowDocument is
                // refreshed even if the user cancels.
                GenerateFlowDocument(commandData);
                var saveFile = new SaveFileDialog();


                if (!String.IsNullOrEmpty(ExportedReportsWillbefolderName))
                {
                    saveFile.InitialDirectory = ExportedReportsWillbefolderName;
                }

                if (!Directory.Exists(ExportedReportsWillbefolderName))
                {
                    Directory.CreateDirectory(ExportedReportsWillbefolderName);
                }

                saveFile.DefaultExt = "*.pdf";
                saveFile.Filter = "PDF (*.PDF)|*.PDF";
                saveFile.FileName = TitleName;



               
                DialogResult result = saveFile.ShowDialog();

                if (result == DialogResult.OK)
                {
                    System.IO.Packaging.Package package = null;
                    System.Windows.Xps.Packaging.XpsDocument xpsDocument = null;

                    // The XPS package is written to memory only. The stream is then read back by
                    // PdfSharp, and only the PDF reaches disk.
                    using (var mstream = new MemoryStream())
                    {


                        package = System.IO.Packaging.Package.Open(mstream, System.IO.FileMode.Create);
                        xpsDocument = new System.Windows.Xps.Packaging.XpsDocument(package);



                        System.Windows.Xps.XpsDocumentWriter xw = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                        if (xw != null)
                        {
                            DocumentPaginator paginator = ((IDocumentPaginatorSource)CaseFlowDocument).DocumentPaginator;
                            // Change the PageSize and PagePadding for the document to match the CanvasSize for the printer device.
                            paginator.PageSize = new System.Windows.Size(816, 1056);
                            // At 96 units per inch, the 816×1056 page is 8.5×11 inches, and 72
                            // units of padding give a 0.75-inch margin.
                            CaseFlowDocument.PagePadding = new Thickness(72);
                            // An infinite column width keeps the document in one column across the
                            // page instead of splitting it into newspaper-style columns.
                            CaseFlowDocument.ColumnWidth = double.PositiveInfinity;

                            xw.Write(paginator);

                        }
                        // The XPS document and package are closed before reading the stream back,
                        // so all parts are written into it first.
                        xpsDocument.Close();

                        package.Close();

                        PdfSharp.Xps.XpsModel.XpsDocument xpsmodel = PdfSharp.Xps.XpsModel.XpsDocument.Open(mstream);
                        // Converts the first fixed document (index 0) of the in-memory XPS into a
                        // PDF at the chosen path.
                        PdfSharp.Xps.XpsConverter.Convert(xpsmodel, saveFile.FileName, 0);

                        xpsmodel.Close();

                    }
                }
            }



        }

        /// <summary>
        /// Adds one UI block built from ScheduleForPdfVm to the given document. The view model gets
        /// the whole category list and the body section of the last selected category with a
        /// schedule. With none selected, bodySection keeps its previous value.
        /// </summary>
        public void GenerateScheduleTableforPdf(FlowDocument fDoc)
        {
            if (lCategoryNameList != null && lCategoryNameList.Count > 0)
            {
                foreach (var item in lCategoryNameList)
                {

                    if (item.IsSelectedName && item.ScheduleList != null)
                    {
                        bodySection = item.ScheduleList.GetTableData().GetSectionData(SectionType.Body);
                    }
                }
            }


            ScheduleForPdfView view5 = new ScheduleForPdfView();
            view5.DataContext = new ScheduleForPdfVm(bodySection, lCategoryNameList);

            BlockUIContainer container1 = new BlockUIContainer();
            container1.Child = view5;
            fDoc.Blocks.Add(container1);
        }

        /// <summary>
        /// The EPPlus column that the Excel export is currently writing, 1-based. It is reset to 1
        /// at the start of each export and after each schedule block.
        /// </summary>
        private int iColumnForDatatable = 1;
        /// <summary>
        /// The worksheet row of the body cell being written, starting from the schedule-name row.
        /// </summary>
        private int? iRowForDatatable1;
        /// <summary>
        /// The last worksheet row written by the Excel export. It also receives increments in
        /// GenerateFlowDocument, where its value is not written anywhere.
        /// </summary>
        private int? getrowvalue;

        /// <summary>
        /// Builds CaseFlowDocument for the PDF. A project-information view comes first, with the
        /// summed budget percentage. Then comes one table per selected schedule, with a summary row
        /// of the category name and percentage, plus a Grand Total row for schedules without their
        /// own totals.
        /// </summary>
        private void GenerateFlowDocument(ExternalCommandData commandData)
        {
            // This local shadows the CostTotalVal property for the whole method, which is why the
            // property is reset through this. further down.
            decimal CostTotalVal = 0;
            var fd = new FlowDocument();
            decimal mCostofAllCategory = 0;
            decimal mCostinPercentageused = 0;
            decimal CostinPercen = 0;
            string input = string.Empty;
            ProjectInfoView view1 = new ProjectInfoView();

            // The first pass uses the IsCalculatedcost flags already set by the caller.
            // Grand-total schedules contribute their last Cost value and others their summed
            // column, and each contribution is added as a budget percentage.
            if (lCategoryNameList != null && lCategoryNameList.Count > 0)
            {
                foreach (var item in lCategoryNameList)
                {

                    if (item.IsSelectedName && item.ScheduleList != null)
                    {
                        bodySection = item.ScheduleList.GetTableData().GetSectionData(SectionType.Body);
                        int rowCount = bodySection.NumberOfRows;
                        int columnCount = bodySection.NumberOfColumns;
                        var tv = item.ScheduleList;
                        SectionType sType = SectionType.Body;

                        for (int j = bodySection.FirstColumnNumber; j < columnCount; j++)
                        {
                            var headerName = tv.GetCellText(sType, 0, j);
                            for (int i = bodySection.FirstRowNumber; i < rowCount; i++)
                            {
                                var value = tv.GetCellText(sType, i, j);

                                if (headerName == "Cost")
                                {
                                    if (!String.IsNullOrEmpty(value) && (value != "Cost"))
                                    {
                                        input = Regex.Replace(value, @"[^0-9\.]+", string.Empty);
                                        decimal.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal output);
                                        string filePath = string.Empty;




                                        if (item.IsCalculatedcost)
                                        {
                                            CostTotalVal = output;
                                        }




                                        if (!item.IsCalculatedcost)
                                            mCostofAllCategory += output;

                                    }
                                }


                            }

                        }


                        if (!item.IsCalculatedcost)
                        {
                            CostTotalVal = mCostofAllCategory;
                        }




                        if (CostTotalVal != 0)
                        {

                            getrowvalue = getrowvalue + 1;

                            string mbudgetString = Regex.Replace(ProjectBudget ?? string.Empty, @"[^0-9\.]+", string.Empty);
                            decimal mbudgetdecimalvalue;
                            decimal.TryParse(mbudgetString, NumberStyles.Number, CultureInfo.InvariantCulture, out mbudgetdecimalvalue);

                            if (mbudgetdecimalvalue != 0)
                            {
                                mCostinPercentageused = (CostTotalVal / mbudgetdecimalvalue) * 100;
                                CostinPercen += mCostinPercentageused;

                            }

                        }
                        // The per-category sum is reset, so each non-grand-total schedule is
                        // measured on its own.
                        mCostofAllCategory = 0;
                    }
                }
            }
            this.CostTotalVal = 0;

            // The project-information block receives the cached command data, cover path, area,
            // building type, budget, header flags and the summed percentage. Its layout is decided
            // by ProjectInfoView.
            view1.DataContext = new ProjectInfoViewModel(_cachedCmdData, CoverImage, GrossBuildingAreaValue, GrossBuildingAreaUnit, BuildingTypeText, ProjectBudget, IsTitle, IsProjectName, IsIssueDate, IsAuthor, IsLocation, IsGrossBuildingArea, IsBuildingType, IsProjectBudget, CostinPercen);

            



            BlockUIContainer container1 = new BlockUIContainer();
            container1.Child = view1;
            fd.Blocks.Add(container1);



            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            List<string> mlatestschedule = new List<string>();
            IList<Element> scheduleElementsList = new FilteredElementCollector(doc)
                                                .OfClass(typeof(Autodesk.Revit.DB.ViewSchedule))
                                                .ToElements();



            foreach (Autodesk.Revit.DB.ViewSchedule schedule in scheduleElementsList)
            {

                IList<Autodesk.Revit.DB.ScheduleFieldId> visibleFields = schedule.Definition.GetFieldOrder();
                // we iterate through the visible fields(in table) and check if any has totals
                foreach (Autodesk.Revit.DB.ScheduleFieldId visibleField in visibleFields)
                {
                    //get the particular schedule item by its ID value
                    Autodesk.Revit.DB.ScheduleField field = schedule.Definition.GetField(visibleField);
                    //check the condition if grand total checkbox and total in fields checkbox are checked
                    //then add coresponding schedules to the list
                    if (schedule.Definition.ShowGrandTotal && field.HasTotals)
                    {

                        mlatestschedule.Add(schedule.Name);

                    }
                }

            }

            // Repeats the grand-total marking from ExportToExcelOrPdf, so the table pass below
            // sees up-to-date flags even for schedules added since.
            if (lCategoryNameList != null && lCategoryNameList.Count > 0)
            {
                foreach (var item in lCategoryNameList)
                {
                    if (item.IsSelectedName && item.ScheduleList != null)
                    {
                        foreach (string latestscheduleItems in mlatestschedule)
                        {
                            if (item.SelscheduleName == latestscheduleItems)
                            {

                                item.IsCalculatedcost = true;

                            }
                        }

                    }
                }
            }
            if (lCategoryNameList != null && lCategoryNameList.Count > 0)
            {
                foreach (var item in lCategoryNameList)
                {

                    if (item.IsSelectedName && item.ScheduleList != null)
                    {
                        bodySection = item.ScheduleList.GetTableData().GetSectionData(SectionType.Body);



                    }
                }
            }
          
            A = new List<TableValues>();


            // mCountHead is the table column whose cell reads "Cost". mCountRow is the index of
            // the last body row added. mlastCountColumn is the last column index seen.
            int mCountHead = 0;

            int mCountRow = 0;
            int mlastCountrow = 0;
            int mlastCountColumn = 0;

            CostTotalVal = 0;
            decimal percentagecost = 0;
            decimal CostForAllCategories = 0;

            // Tables are built only when some selected category has a schedule. bodySection is
            // then non-null, although it may also still be set from an earlier call.
            if (bodySection != null)
            {

                if (lCategoryNameList != null && lCategoryNameList.Count > 0)
                {
                    foreach (var item in lCategoryNameList)
                    {
                        if (item.IsSelectedName && item.ScheduleList != null)
                        {
                            bodySection = item.ScheduleList.GetTableData().GetSectionData(SectionType.Body);
                            int rowCount = bodySection.NumberOfRows;
                            int columnCount_dota = bodySection.NumberOfColumns;
                            var tv = item.ScheduleList;

                            var rowtable = new TableRow();
                            var tableview = new Table();
                            // One TableColumn per body column. All rows go into the single row
                            // group added next.
                            for (int c = 0; c < columnCount_dota; c++)
                            {
                                tableview.Columns.Add(new TableColumn());

                            }

                            tableview.RowGroups.Add(new TableRowGroup());

                            SectionType sType = SectionType.Body;

                            // The title row holds the schedule name in one bold 8-point cell
                            // spanning six columns.
                            if (!String.IsNullOrEmpty(item.ScheduleList.Name))
                            {
                                tableview.RowGroups[0].Rows.Add(new TableRow());

                                // The field i is read here, and nothing assigns it, so it is 0.
                                // This picks the row just added, the first in the group.
                                rowtable = tableview.RowGroups[0].Rows[i];

                                TableCell cellTitle = new TableCell(new Paragraph(new Run(item.ScheduleList.Name)));

                                rowtable.Cells.Add(cellTitle);

                                rowtable.Cells[i].ColumnSpan = 6;


                                for (int buttons = 0; buttons < rowtable.Cells.Count; buttons++)
                                {
                                    rowtable.Cells[buttons].BorderBrush = System.Windows.Media.Brushes.Black;
                                    rowtable.Cells[buttons].FontSize = 8;
                                    rowtable.Cells[buttons].FontWeight = FontWeights.Bold;
                                }
                            }




                            for (int i = bodySection.FirstRowNumber; i < rowCount; i++)
                            {
                                // The field j becomes i + 1 because table row 0 is the title row.
                                // For example, body row 0 goes to table row 1 and body row 4 to
                                // table row 5.
                                j = i;

                                j++;
                                mCountRow = j;

                                tableview.RowGroups[0].Rows.Add(new TableRow());
                                rowtable = tableview.RowGroups[0].Rows[mCountRow];

                                for (int k = bodySection.FirstColumnNumber; k < columnCount_dota; k++)
                                {
                                    mlastCountColumn = k;
                                    string value = tv.GetCellText(sType, i, k);

                                    // Any cell whose text is exactly "Cost" marks its column as
                                    // the cost column. The heading row is what normally matches.
                                    if (value == "Cost")
                                    {
                                        mCountHead = k;
                                    }

                                    rowtable.Cells.Add(new TableCell(new Paragraph(new Run(value))));

                                    // The loop restyles every cell already in the row each time
                                    // one is added, so all cells end up with a 0.5 black border
                                    // and 8-point text.
                                    for (int m = 0; m < rowtable.Cells.Count; m++)
                                    {
                                        rowtable.Cells[m].BorderThickness = new Thickness(0.5, 0.5, 0.5, 0.5);
                                        rowtable.Cells[m].BorderBrush = System.Windows.Media.Brushes.Black;
                                        rowtable.Cells[m].FontSize = 8;
                                    }

                                }
                            }


                            // For grand-total schedules, keeps the last Cost value as the total,
                            // as the Excel export does.
                            for (int j = bodySection.FirstColumnNumber; j < columnCount_dota; j++)
                            {
                                string headerName = item.ScheduleList.GetCellText(sType, 0, j);
                                for (int i = bodySection.FirstRowNumber; i < rowCount; i++)
                                {
                                    var value = item.ScheduleList.GetCellText(sType, i, j);

                                    if (headerName == "Cost")
                                    {
                                        if (!String.IsNullOrEmpty(value) && (value != "Cost"))
                                        {
                                            input = Regex.Replace(value, @"[^0-9\.]+", string.Empty);
                                            decimal.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal output);
                                            string filePath = string.Empty;



                                            if (item.IsCalculatedcost)
                                            {
                                                CostTotalVal = output;
                                            }



                                        }
                                    }


                                }

                            }


                            // Example: a total of 150000 against a budget of "600,000" gives
                            // percentagecost = 25.
                            if (CostTotalVal != 0)
                            {

                                if (item.IsCalculatedcost)
                                {
                                    getrowvalue = getrowvalue + 1;
                                    string mbudgetString = Regex.Replace(ProjectBudget ?? string.Empty, @"[^0-9\.]+", string.Empty);

                                    decimal mbudgetdecimalvalue;
                                    decimal.TryParse(mbudgetString, NumberStyles.Number, CultureInfo.InvariantCulture, out mbudgetdecimalvalue);

                                    if (mbudgetdecimalvalue != 0)
                                    {
                                        percentagecost = (CostTotalVal / mbudgetdecimalvalue) * 100;
                                    }

                                }
                            }

                            string mvalueheader = string.Empty;
                            // Builds the summary row under the table for a grand-total schedule:
                            // the category name in the column left of Cost, the percentage under
                            // Cost, and empty cells elsewhere.
                            if (item.IsCalculatedcost)
                            {
                                if (mlastCountColumn != 0)
                                {
                                    int headerIndex = mCountHead;
                                    headerIndex--;

                                    for (int index = 0; index <= mlastCountColumn; index++)
                                    {
                                        if (index == headerIndex)
                                        {
                                            mvalueheader = item.Name;

                                        }
                                        else if (index == mCountHead)
                                        {
                                            mvalueheader = string.Format("{0:0.00}%", percentagecost);

                                        }
                                        else
                                        {
                                            mvalueheader = string.Empty;

                                        }

                                        // Each pass appends a row, but the cell always goes into
                                        // row mCountRow + 1. So the cells line up across that one
                                        // row under the table's columns.
                                        mlastCountrow = mCountRow;
                                        mlastCountrow++;
                                        tableview.RowGroups[0].Rows.Add(new TableRow());
                                        tableview.RowGroups[0].Rows[mlastCountrow].Cells.Add(new TableCell(new Paragraph(new Run(mvalueheader))));

                                        tableview.RowGroups[0].FontSize = 8;

                                    }
                                }

                            }

                          

                            // For schedules without their own totals: sum the Cost column, write a
                            // Grand Total row, then a percentage row beneath it when the sum is
                            // nonzero.
                            if (!item.IsCalculatedcost)
                            {
                                if (mlastCountColumn != 0)
                                {

                                    int headerIndex = mCountHead;
                                    headerIndex--;
                                    for (int j = bodySection.FirstColumnNumber; j < columnCount_dota; j++)
                                    {
                                        string headerName = item.ScheduleList.GetCellText(sType, 0, j);
                                        for (int i = bodySection.FirstRowNumber; i < rowCount; i++)
                                        {
                                            var value = item.ScheduleList.GetCellText(sType, i, j);

                                            if (headerName == "Cost")
                                            {
                                                if (!String.IsNullOrEmpty(value) && (value != "Cost"))
                                                {
                                                    input = Regex.Replace(value, @"[^0-9\.]+", string.Empty);
                                                    decimal.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal output);

                                                    CostForAllCategories += output;

                                                }
                                            }


                                        }

                                    }

                                    for (int index = 0; index <= mlastCountColumn; index++)
                                    {
                                        if (index == headerIndex)
                                        {
                                            mvalueheader = "Grand Total";

                                        }
                                        else if (index == mCountHead)
                                        {
                                            // The sum is written unformatted and keeps the decimal
                                            // scale parsed from the cells. For example, "$300.00"
                                            // and "$200.00" give "500.00".
                                            mvalueheader = string.Format("{0}", CostForAllCategories);

                                        }
                                        else
                                        {
                                            mvalueheader = string.Empty;

                                        }

                                        mlastCountrow = mCountRow;
                                        mlastCountrow++;
                                        tableview.RowGroups[0].Rows.Add(new TableRow());
                                        tableview.RowGroups[0].Rows[mlastCountrow].Cells.Add(new TableCell(new Paragraph(new Run(mvalueheader))));

                                        tableview.RowGroups[0].FontSize = 10;

                                        rowtable = tableview.RowGroups[0].Rows[mlastCountrow];

                                        for (int m = 0; m < rowtable.Cells.Count; m++)
                                        {
                                            rowtable.Cells[m].BorderThickness = new Thickness(0.5, 0.5, 0.5, 0.5);
                                            rowtable.Cells[m].BorderBrush = System.Windows.Media.Brushes.Black;
                                            rowtable.Cells[m].FontSize = 8;

                                        }

                                    }
                                }



                                if (CostForAllCategories != 0)
                                {

                                    // Widening by one makes the percentage row's loop run one cell
                                    // further than the Grand Total row's loop.
                                    mlastCountColumn = mlastCountColumn + 1;


                                    if (mlastCountColumn != 0)
                                    {
                                        int headerIndex = mCountHead;
                                        headerIndex--;

                                        getrowvalue = getrowvalue + 1;
                                        string mbudgetString = Regex.Replace(ProjectBudget ?? string.Empty, @"[^0-9\.]+", string.Empty);

                                        decimal mbudgetdecimalvalue;
                                        decimal.TryParse(mbudgetString, NumberStyles.Number, CultureInfo.InvariantCulture, out mbudgetdecimalvalue);

                                        if (mbudgetdecimalvalue != 0)
                                        {
                                            // Example: 500 against a budget of "2,000" gives 25,
                                            // shown as "25.00%" under the Cost column.
                                            percentagecost = (CostForAllCategories / mbudgetdecimalvalue) * 100;
                                        }



                                        for (int index = 0; index <= mlastCountColumn; index++)
                                        {
                                            if (index == headerIndex)
                                            {
                                                mvalueheader = item.Name;

                                            }
                                            else if (index == mCountHead)
                                            {
                                                mvalueheader = string.Format("{0:0.00}%", percentagecost);

                                            }
                                            else
                                            {
                                                mvalueheader = string.Empty;

                                            }

                                            // The percentage cells go into the row directly below
                                            // the Grand Total row.
                                            int mPercentageRow = mlastCountrow;
                                            mPercentageRow++;
                                            tableview.RowGroups[0].Rows.Add(new TableRow());
                                            tableview.RowGroups[0].Rows[mPercentageRow].Cells.Add(new TableCell(new Paragraph(new Run(mvalueheader))));

                                            tableview.RowGroups[0].FontSize = 10;

                                        }


                                    }




                                }
                            }
                            // Both values are reset so the next category's summary does not reuse
                            // this one's numbers.
                            percentagecost = 0;
                            CostForAllCategories = 0;

                            // Zero cell spacing makes adjacent cell borders touch, so the table
                            // reads as a grid.
                            tableview.CellSpacing = 0;

                            fd.Blocks.Add(tableview);




                        }
                    }
                }
            }

            // The setter raises PropertyChanged with a null name, which tells bindings that every
            // property may have changed.
            CaseFlowDocument = fd;

        }
        public List<TableValues> A { get; set; }
        /// <summary>
        /// A row of cell texts. A is recreated as an empty list of these in GenerateFlowDocument.
        /// </summary>
        public class TableValues
        {
            public List<string> Values { get; set; }
        }

        #region Methods

        /// <summary>
        /// Maps a Revit horizontal alignment to the lowercase word "left", "center" or "right". Any
        /// other style maps to an empty string.
        /// </summary>
        private static string GetAlignString(HorizontalAlignmentStyle style)
        {
            switch (style)
            {
                case HorizontalAlignmentStyle.Left:
                    return "left";

                case HorizontalAlignmentStyle.Center:
                    return "center";

                case HorizontalAlignmentStyle.Right:
                    return "right";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Only stores the schedule in theSchedule. The constructor calls it when the command
        /// starts from a schedule view.
        /// </summary>
        public void ScheduleHTMLExporter(ViewSchedule input)
        {
            theSchedule = input;
        }

        /// <summary>
        /// Releases a COM reference through Marshal.ReleaseComObject and shows the exception text
        /// in a message box if that fails. A full garbage collection runs in either case.
        /// </summary>
        private void releaseObject(object obj)
        {
            try
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                System.Windows.MessageBox.Show("Exception Occured while releasing object " + ex.ToString());
            }
            finally
            {
                GC.Collect();
            }
        }

        #endregion

        #region Help Command
        public ICommand HelpCommand { get { return mHelpCommand; } }

        /// <summary>
        /// Passes a fixed web address to Process.Start, which the shell opens with its default
        /// handler.
        /// </summary>
        private void Help()
        {
            System.Diagnostics.Process.Start("http://www.google.com");
        }
        #endregion

        #region PropertyChanged Event Handler

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name of the calling property. The handler is copied to a
        /// local before the null check, so an unsubscribe between the check and the call cannot
        /// leave a null delegate.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Cover Command
        public ICommand Cover { get { return mCover; } }

        /// <summary>
        /// Offers only files ending in .png or .jpeg. CoverImage changes only on OK, but
        /// ReportImageSelected runs either way, so the shown name always matches CoverImage.
        /// </summary>
        private void OpenCoverImage()
        {
            OpenFileDialog theTagAttributes = new OpenFileDialog();
            theTagAttributes.Filter = "Image files (*.png;*.jpeg)|*.png;*.jpeg";
            DialogResult openDlg = theTagAttributes.ShowDialog();

            if (openDlg == System.Windows.Forms.DialogResult.OK)
            {
                CoverImage = theTagAttributes.FileName;
                
            }
            ReportImageSelected();
        }
        #endregion

        private string mCoverImage;
        /// <summary>
        /// The setter raises no PropertyChanged. The dialog's displayed file name comes from
        /// ReportImageName, which ReportImageSelected sets.
        /// </summary>
        public string CoverImage
        {
            get { return mCoverImage; }
            set
            {
                mCoverImage = value;

            }
        }

        public string TitleName
        {
            get { return mTitleName; }
            set
            {

                mTitleName = value;
                OnPropertyChanged();
                new ProjectReportCmd();

            }
        }

       
        public string Author
        {
            get
            {
                return mAuthor;
            }
            set
            {
                mAuthor = value;
                OnPropertyChanged();
            }
        }

        public string Company
        {
            get
            {
                return mCompany;
            }
            set
            {
                mCompany = value;
                OnPropertyChanged();
            }
        }

        //Location textbox Value

        public string Location
        {
            get
            {
                return mLocation;
            }
            set
            {
                mLocation = value;

                OnPropertyChanged();
            }
        }

        public string Date
        {
            get { return mDate; }
            set
            {
                mDate = value;
                OnPropertyChanged();
            }
        }

        public string ProjectName
        {
            get { return mProjectName; }
            set
            {

                mProjectName = value;
                OnPropertyChanged();
            }
        }

        public string ClientName
        {
            get { return mClientName; }
            set
            {

                mClientName = value;
                OnPropertyChanged();
            }
        }

        private string mGrossBuildingAreaValue;
        public string GrossBuildingAreaValue
        {
            get { return mGrossBuildingAreaValue; }
            set
            {
                mGrossBuildingAreaValue = value;
                OnPropertyChanged();
            }
        }

        private string mGrossBuildingAreaUnit;
        public string GrossBuildingAreaUnit
        {
            get { return mGrossBuildingAreaUnit; }
            set
            {
                mGrossBuildingAreaUnit = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning a new collection recreates the view source and subscribes to its
        /// CollectionChanged. Items already in the assigned collection get no PropertyChanged hook;
        /// only items added afterwards do.
        /// </summary>
        public ObservableCollection<CategoryNameList> lCategoryNameList
        {
            get => mlCategoryNameList;
            set
            {
                mlCategoryNameList = value;
                mlCategoryNameListView = new CollectionViewSource();
                mlCategoryNameListView.Source = lCategoryNameList;
                mlCategoryNameList.CollectionChanged += lCategoryNameListCollectionChanged;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null until a collection has been assigned. Otherwise it is the ListCollectionView over
        /// the current list, refreshed whenever a row's property changes.
        /// </summary>
        public ListCollectionView lCategoryNameListView
        {
            get
            {
                if (mlCategoryNameListView != null)
                    return (ListCollectionView)mlCategoryNameListView.View;
                return null;
            }
        }

        private bool mIsExportToExcel;
        /// <summary>
        /// Choosing Excel disables the PDF checkbox. The export button is enabled only while at
        /// least one row is ticked. Clearing it disables the export button and re-enables both
        /// format checkboxes. The setter reads lCategoryNameList, so that list must exist.
        /// </summary>
        public bool IsExportToExcel
        {
            get => mIsExportToExcel;
            set
            {
                mIsExportToExcel = value;

                if (value)
                {
                    IsExporttopdfCheckbox = false;

                    var mselectedlist = lCategoryNameList.Where(p => p.IsSelectedName);

                    if (mselectedlist != null && mselectedlist.Count() > 0)
                    {
                        IsExportButtonEnable = true;
                    }
                    else
                    {
                        IsExportButtonEnable = false;
                    }
                }
                else
                {
                    IsExportButtonEnable = false;
                    IsExporttopdfCheckbox = true;
                    IsExporttoExcelcheckbox = true;
                }
                OnPropertyChanged();
            }
        }

        private bool mIsExportToPDF;
        /// <summary>
        /// Mirror of IsExportToExcel: choosing PDF disables the Excel checkbox, and clearing it
        /// re-enables both checkboxes and disables the export button.
        /// </summary>
        public bool IsExportToPDF
        {
            get => mIsExportToPDF;
            set
            {
                mIsExportToPDF = value;

                if (value)
                {
                    IsExporttoExcelcheckbox = false;

                    var mselectedlist = lCategoryNameList.Where(p => p.IsSelectedName);

                    if (mselectedlist != null && mselectedlist.Count() > 0)
                    {
                        IsExportButtonEnable = true;
                    }
                    else
                    {
                        IsExportButtonEnable = false;
                    }
                }
                else
                {
                    IsExportButtonEnable = false;
                    IsExporttopdfCheckbox = true;
                    IsExporttoExcelcheckbox = true;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// If both formats are on, Excel wins and PDF is switched off through its setter. The
        /// export button is then enabled only when a format is on and at least one row is ticked.
        /// </summary>
        public void IsExporttoExcelorPdf()
        {
            if (IsExportToExcel == true)
            {
                IsExportToPDF = false;
            }
            else if (IsExportToPDF == true)
            {
                IsExportToExcel = false;
            }

            if (IsExportToExcel == true || IsExportToPDF == true)
            {
                var mselectedlist = lCategoryNameList.Where(p => p.IsSelectedName);

                if (mselectedlist != null && mselectedlist.Count() > 0)
                {
                    IsExportButtonEnable = true;
                }
                else
                {
                    IsExportButtonEnable = false;
                }
            }
            else
            {
                IsExportButtonEnable = false;
            }
        }

        private string mMsg;
        /// <summary>
        /// Diagnostic text built by the constructor from categories, design options and areas.
        /// Setting it raises PropertyChanged.
        /// </summary>
        public string msg
        {
            get
            {
                return mMsg;
            }
            set
            {
                mMsg = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Maps each design option set name to the names of its options. Filled only when the model
        /// has design options.
        /// </summary>
        private Dictionary<string, List<string>> dict;
        private List<TreeViewKey> mlTreeViewKey;


        /// <summary>
        /// Public backing field for ExportedReportsWillbefolderName. The save methods read it
        /// directly, so they take its value even when it was written without notification.
        /// </summary>
        public string mExportedReportsWillbefolderName;
        //gets the path of the folder location of the model
        private string modelFolderPath;

        private string mBuildingTypeText;
        private string mClientName;

        /// <summary>
        /// The body section of the last selected schedule processed by whichever export or table
        /// method ran most recently.
        /// </summary>
        public TableSectionData bodySection { get; set; }

        public string BuildingTypeText
        {
            get
            {
                return mBuildingTypeText;
            }
            set
            {
                mBuildingTypeText = value;
                OnPropertyChanged();
            }
        }


        private bool mIsSelectedCatogoriesListvalue;

        /// <summary>
        /// Seeds the IsSelectedName of every category row the constructor creates.
        /// </summary>
        public bool IsSelectedCatogoriesListvalue
        {
            get
            {
                return mIsSelectedCatogoriesListvalue;
            }
            set
            {
                mIsSelectedCatogoriesListvalue = value;
                OnPropertyChanged();
            }
        }

        List<ViewSchedule> mScheduleList;
        /// <summary>
        /// Passing null to OnPropertyChanged refreshes every binding on this object, not only this
        /// property.
        /// </summary>
        public List<ViewSchedule> ScheduleList
        {
            get
            {
                return mScheduleList;
            }
            set
            {
                mScheduleList = value;
                OnPropertyChanged(null);
            }
        }

        FlowDocument mCaseFlowDocument;
        public FlowDocument CaseFlowDocument
        {
            get
            {
                return mCaseFlowDocument;
            }
            set
            {
                mCaseFlowDocument = value;
                OnPropertyChanged(null);
            }
        }

        #region collection

        public List<TreeViewKey> lTreeViewKey
        {
            get { return mlTreeViewKey; }
            set
            {
                mlTreeViewKey = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The folder for exports and for saved .dda files. Dialogs open here, and the exports
        /// create it if it does not exist.
        /// </summary>
        public string ExportedReportsWillbefolderName
        {
            get { return mExportedReportsWillbefolderName; }
            set
            {
                mExportedReportsWillbefolderName = value;
                OnPropertyChanged();
            }
        }

        #endregion

        bool mIsGenerateReportButtonEnable;

        public bool IsGenerateReportButtonEnable
        {
            get
            {
                return mIsGenerateReportButtonEnable;
            }
            set
            {
                mIsGenerateReportButtonEnable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Enables the generate button exactly when at least one row, blank rows included, is
        /// ticked.
        /// </summary>
        public void GenerateScheduleEnable()
        {
            var mselectedlist = lCategoryNameList.Where(p => p.IsSelectedName);

            if (mselectedlist != null && mselectedlist.Count()>0)
            {
                IsGenerateReportButtonEnable = true;
            }
            else
            {
                IsGenerateReportButtonEnable = false;
            }
        }



        bool mIsExportButtonEnable;
        public bool IsExportButtonEnable
        {
            get
            {
                return mIsExportButtonEnable;
            }
            set
            {
                mIsExportButtonEnable = value;
                OnPropertyChanged();
            }
        }

        bool mIsSaveReportEnable;
        public bool IsSaveReportbuttonEnable
        {
            get
            {
                return mIsSaveReportEnable;
            }
            set
            {
                mIsSaveReportEnable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Keeps CategoryNamePropertyChanged attached to each row added to the list and detaches it
        /// from rows that are removed. This is how ticking a row updates the buttons.
        /// </summary>
        void lCategoryNameListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CategoryNameList item in e.NewItems)
                {
                    if (item != null)
                        item.PropertyChanged += CategoryNamePropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (CategoryNameList item in e.OldItems)
                {
                    if (item != null)
                        item.PropertyChanged -= CategoryNamePropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change on a row re-evaluates the buttons. Unticked rows switch them all off
        /// until a ticked row is reached, which switches generate and save on, and export on only
        /// if a format is chosen, then stops. For [unticked, ticked] the result is on; for an
        /// all-unticked list it is off. The view is then refreshed.
        /// </summary>
        void CategoryNamePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (lCategoryNameList != null)
            {
                foreach (CategoryNameList category in lCategoryNameList)
                {
                 
                    if (category.IsSelectedName == true)
                    {
                        if (IsExportToPDF == true || IsExportToExcel == true)
                        {
                            IsExportButtonEnable = true;
                        }
                        else
                        {
                            IsExportButtonEnable = false;
                        }

                        IsSaveReportbuttonEnable = true;
                        IsGenerateReportButtonEnable = true;
                        break;
                    }
                    else
                    {
                        IsGenerateReportButtonEnable = false;
                        IsExportButtonEnable = false;
                        IsSaveReportbuttonEnable = false;


                    }

                }
            }

            if (lCategoryNameListView != null)
            {
                lCategoryNameListView.Refresh();
            }
        }

        private string mProjectBudget;

        /// <summary>
        /// Free text as typed or loaded. The exports keep only its digits and dots before parsing,
        /// so "$1,000,000" is read as 1000000 and an empty budget as 0, which skips the percentage.
        /// </summary>
        public string ProjectBudget
        {
            get
            {
                return mProjectBudget;
            }
            set
            {
                mProjectBudget = value;
                OnPropertyChanged();
            }
        }


        private string mReportImageName;

        public string ReportImageName
        {
            get
            {
                return mReportImageName;
            }
            set
            {
                mReportImageName = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Shows the cover file's name without its folder, or the "- Set image -" placeholder when
        /// no cover is set.
        /// </summary>
        void ReportImageSelected()
        {
            if (!string.IsNullOrEmpty(CoverImage))
            {
                ReportImageName = Path.GetFileName(CoverImage);
            }
            else
            {
                ReportImageName = string.Format(("- Set image -"));
            }
        }


        /// <summary>
        /// The schedule view the command was started from, if any.
        /// </summary>
        private ViewSchedule theSchedule;

        /// <summary>
        /// Each header flag defaults to true, so a new report includes every field until the user
        /// unticks it. The Excel export adds one row per flag that is on.
        /// </summary>
        private bool mIsTitle = true;
        public bool IsTitle
        {
            get
            {
                return mIsTitle;
            }
            set
            {
                mIsTitle = value;
                OnPropertyChanged();
            }
        }

        private bool mIsProjectName = true;
        public bool IsProjectName
        {
            get
            {
                return mIsProjectName;
            }
            set
            {
                mIsProjectName = value;
                OnPropertyChanged();
            }
        }

        private bool mIsIssueDate = true;
        public bool IsIssueDate
        {
            get
            {
                return mIsIssueDate;
            }
            set
            {
                mIsIssueDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Saved and loaded with the report, but neither export adds a row for it.
        /// </summary>
        private bool mIsCompany = true;
        public bool IsCompany
        {
            get
            {
                return mIsCompany;
            }
            set
            {
                mIsCompany = value;
                OnPropertyChanged();
            }
        }

        private bool mIsAuthor = true;
        public bool IsAuthor
        {
            get
            {
                return mIsAuthor;
            }
            set
            {
                mIsAuthor = value;
                OnPropertyChanged();
            }
        }

        private bool mIsClient = true;
        public bool IsClient
        {
            get
            {
                return mIsClient;
            }
            set
            {
                mIsClient = value;
                OnPropertyChanged();
            }
        }

        private bool mIsLocation = true;
        public bool IsLocation
        {
            get
            {
                return mIsLocation;
            }
            set
            {
                mIsLocation = value;
                OnPropertyChanged();
            }
        }

        private bool mIsGrossBuildingArea = true;
        public bool IsGrossBuildingArea
        {
            get
            {
                return mIsGrossBuildingArea;
            }
            set
            {
                mIsGrossBuildingArea = value;
                OnPropertyChanged();
            }
        }

        private bool mIsBuildingType = true;
        public bool IsBuildingType
        {
            get
            {
                return mIsBuildingType;
            }
            set
            {
                mIsBuildingType = value;
                OnPropertyChanged();
            }
        }

        private bool mIsProjectBudget = true;
        public bool IsProjectBudget
        {
            get
            {
                return mIsProjectBudget;
            }
            set
            {
                mIsProjectBudget = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// These two flags enable the format checkboxes. Each format's setter disables the other's
        /// checkbox, which keeps the two formats mutually exclusive in the dialog.
        /// </summary>
        bool mIsExporttoExcelCheckbox = true;
        public bool IsExporttoExcelcheckbox
        {
            get
            {
                return mIsExporttoExcelCheckbox;
            }
            set
            {
                mIsExporttoExcelCheckbox = value;
                OnPropertyChanged();
            }
        }

        bool mIsExporttoPdfCheckbox = true;
        public bool IsExporttopdfCheckbox
        {
            get
            {
                return mIsExporttoPdfCheckbox;
            }
            set
            {
                mIsExporttoPdfCheckbox = value;
                OnPropertyChanged();
            }
        }


        #region Generate Report Command based on the category list

        public ICommand GenerateSchedule { get { return mGenerateScheduleCommand; } }


        /// <summary>
        /// CreateScheduleUtil.CreateAndAddSchedules runs first. Each ticked row then takes its
        /// attached schedule's name. Finally every schedule whose ViewName contains a ticked row's
        /// Name is attached to that row, and the last match in collector order wins. Contains is
        /// true for an empty Name, so a ticked blank row takes the last schedule.
        /// </summary>
        private void GenerateScheduleCommand(ExternalCommandData commandData)
        {

            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;

            CreateScheduleUtil scheduleUtil = new CreateScheduleUtil();
            scheduleUtil.CreateAndAddSchedules(CachedUiApp.ActiveUIDocument, lCategoryNameList, doc);

           
            foreach (var item in lCategoryNameList)
            {
                if (item.IsSelectedName)
                {
                    // Exceptions while reading a row's schedule name are swallowed, and the loop
                    // moves on to the next row.
                    try
                    {
                        if (item.ScheduleList != null)
                        {
                            if (!string.IsNullOrEmpty(item.ScheduleList.Name))
                            {
                                item.SelscheduleName = item.ScheduleList.Name;
                            }
                        }
                    }
                    catch (Exception)
                    {


                    }


                }
            }


            IList<Element> scheduleElementsList = new FilteredElementCollector(doc)
                                                  .OfClass(typeof(Autodesk.Revit.DB.ViewSchedule))
                                                  .ToElements();

            using (Transaction t = new Transaction(doc, "Viewschedule"))
            {
                t.Start();

                foreach (Autodesk.Revit.DB.ViewSchedule schedule in scheduleElementsList)
                {
                    foreach (var item in lCategoryNameList)
                    {
                        if (item.IsSelectedName)
                        {

                            if (!string.IsNullOrEmpty(schedule.ViewName) && schedule.ViewName.Contains(item.Name))
                            {
                                item.SelscheduleName = schedule.ViewName;
                                item.ScheduleList = schedule;
                            }


                        }
                    }


                }
                t.Commit();
            }




        }

        #endregion

        #region View Schedules name handling


        public ICommand scheduleselbut { get { return mscheduleselbutCommand; } }

        /// <summary>
        /// Opens the schedule-name picker as a modal window owned by the Revit main window. The
        /// chosen name is applied to every row whose Name appears in it. Only SelscheduleName
        /// changes, not ScheduleList, so this affects grand-total detection and saved files rather
        /// than which schedule is exported.
        /// </summary>
        private void scheduleselbutCommand(ExternalCommandData commandData)
        {
            {
                Process p1 = Process.GetCurrentProcess();
                ViewscheduleNameBar = new Window()
                {
                    Title = "View Schedule",
                    Content = new ViewscheduleNameview(),
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.SingleBorderWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,

                    Width = 500,
                    Height = 300
                };


                ViewscheduleNamevm viewscheduleNamevm = new ViewscheduleNamevm(commandData);
                ViewscheduleNameBar.DataContext = viewscheduleNamevm;

                // Giving the WPF window the Revit main window handle as its owner keeps it above
                // Revit and centred on it.
                var helper = new System.Windows.Interop.WindowInteropHelper(ViewscheduleNameBar);
                helper.Owner = p1.MainWindowHandle;



                ViewscheduleNameBar.ShowDialog();
                var projData = ViewscheduleNameBar.DataContext as ViewscheduleNamevm;
                // If nothing was picked, SelviewScheduleName keeps the name from the previous pick
                // and is applied again below.
                if (projData != null && projData.SelectedName != null && !string.IsNullOrEmpty(projData.SelectedName.ViewscheduleName))
                {
                    SelviewScheduleName = projData.SelectedName.ViewscheduleName;
                }

                // Every row is matched, ticked or not. A row named "Walls" matches a pick such as
                // "Walls Schedule".
                foreach (var item in lCategoryNameList)
                {
                    if (!string.IsNullOrEmpty(SelviewScheduleName) && SelviewScheduleName.Contains(item.Name))
                    {
                        item.SelscheduleName = SelviewScheduleName;
                    }
                }



            }

        }


        string mSelviewScheduleName;
        /// <summary>
        /// The schedule name last chosen in the picker. It persists between picks.
        /// </summary>
        public string SelviewScheduleName
        {
            get
            {
                return mSelviewScheduleName;
            }
            set
            {
                mSelviewScheduleName = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Calculating Cost


        decimal mCostTotalVal = 0;

        /// <summary>
        /// Bound property written column by column by the Excel export and reset by
        /// GenerateFlowDocument. GenerateFlowDocument's local of the same name does not touch it.
        /// </summary>
        public decimal CostTotalVal
        {
            get { return mCostTotalVal; }
            set
            {

                mCostTotalVal = value;
                OnPropertyChanged();
            }
        }


        decimal mCostofAllCategory = 0;

        /// <summary>
        /// Accumulates Cost values across selected schedules in the Excel export. Only its being
        /// nonzero gates the percentage rows.
        /// </summary>
        public decimal CostofAllCategory
        {
            get
            {
                return mCostofAllCategory;
            }
            set
            {
                mCostofAllCategory = value;
                OnPropertyChanged();
            }
        }

        string mCurrencySymbol;

        /// <summary>
        /// Written before each cost value in the Excel cells, e.g. "$" before "1,251". The
        /// constructor sets it from the document's currency format or to "$".
        /// </summary>
        public string CurrencySymbol
        {
            get
            {
                return mCurrencySymbol;
            }
            set
            {
                mCurrencySymbol = value;
                OnPropertyChanged();
            }
        }

        decimal mCostinPercen = 0;
        /// <summary>
        /// Running sum of budget percentages in the Excel table pass. It is reset to 0 before the
        /// file is written.
        /// </summary>
        public decimal CostinPercen
        {
            get
            {
                return mCostinPercen;
            }
            set
            {
                mCostinPercen = value;
                OnPropertyChanged();
            }
        }

        decimal mCostinPercentageused = 0;

        public decimal CostinPercentageused
        {
            get
            {
                return mCostinPercentageused;
            }
            set
            {
                mCostinPercentageused = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region save Project report info in .dda file format

        /// <summary>
        /// The object that the save methods fill before serializing. OpentoDeserialization and
        /// Deserialize do not touch this field; they use parameters of the same name.
        /// </summary>
        public ProjectReportInfo mProjectReportInfo;
        public ICommand Savexmlforserialization { get { return mSavexmlforserialization; } }

        /// <summary>
        /// Copies dialog state and one entry per category row into mProjectReportInfo. It then
        /// serializes to the report title plus ".dda" inside a "Reports" folder under the chosen
        /// output folder, creating that folder if needed.
        /// </summary>
        public void AddValuetoProjectreportInfo()
        {


            mProjectReportInfo.Title = TitleName;
            mProjectReportInfo.Date = Date;
            mProjectReportInfo.Author = Author;
            mProjectReportInfo.Company = Company;
            mProjectReportInfo.BuildingType = BuildingTypeText;
            mProjectReportInfo.Project = ProjectName;
            mProjectReportInfo.Location = Location;
            mProjectReportInfo.ClientName = ClientName;
            // Stores the displayed file name from ReportImageName, not the CoverImage path, so a
            // loaded report has no image path for export.
            mProjectReportInfo.ReportImage = ReportImageName;
            mProjectReportInfo.GrossBuildingAreaValue = GrossBuildingAreaValue;
            mProjectReportInfo.GrossBuildingAreaUnit = GrossBuildingAreaUnit;
            mProjectReportInfo.ExportedReportsWillbefolderName = mExportedReportsWillbefolderName;
            mProjectReportInfo.ProjectBudget = ProjectBudget;

            mProjectReportInfo.IsExporttoExcel = IsExportToExcel;
            mProjectReportInfo.IsExporttoPdf = IsExportToPDF;
            mProjectReportInfo.IsTitle = IsTitle;
            mProjectReportInfo.IsAuthor = IsAuthor;
            mProjectReportInfo.IsClient = IsClient;
            mProjectReportInfo.IsBuildingType = IsBuildingType;
            mProjectReportInfo.IsCompany = IsCompany;
            mProjectReportInfo.IsDate = IsIssueDate;
            mProjectReportInfo.IsProject = IsProjectName;
            mProjectReportInfo.IsLocation = IsLocation;
            mProjectReportInfo.IsGrossBuildingArea = IsGrossBuildingArea;
            mProjectReportInfo.IsProjectBudget = IsProjectBudget;
            mProjectReportInfo.IsExportButtonEnable = IsExportButtonEnable;
            mProjectReportInfo.IsExporttoExcelcheckbox = IsExporttoExcelcheckbox;
            mProjectReportInfo.IsExporttopdfCheckbox = IsExporttopdfCheckbox;
            mProjectReportInfo.IsSaveReportbuttonEnable = IsSaveReportbuttonEnable;

            mProjectReportInfo.lTreeViewKey = lTreeViewKey;

            // The category entries are rebuilt on every save. Blank rows are saved too, with their
            // empty names.
            mProjectReportInfo.lProjectInfoCategoryList = new List<ProjectInfoCategoryList>();


            if (lCategoryNameList != null)
            {
                foreach (var item in lCategoryNameList)
                {
                    if (item != null)
                    {
                        ProjectInfoCategoryList categoryList = new ProjectInfoCategoryList();

                        categoryList.Name = item.Name;
                        categoryList.IsSelectedName = item.IsSelectedName;
                        // The enum name is stored as text, so loading can restore it with
                        // Enum.TryParse.
                        categoryList.BuiltInCategories = item.BuildingCategories.ToString();

                        if (!string.IsNullOrEmpty(item.SelscheduleName))
                        {
                            categoryList.SelscheduleName = item.SelscheduleName;
                        }

                        mProjectReportInfo.lProjectInfoCategoryList.Add(categoryList);
                    }
                }
            }


            var mFilepath = ExportedReportsWillbefolderName;

            // A "Reports" subfolder is added only when the path doesn't already end with that
            // word. "C:\Proj" becomes "C:\Proj\Reports", while "C:\Proj\Reports" is kept as is.
            if (!ExportedReportsWillbefolderName.EndsWith("Reports"))
            {
                mFilepath = Path.Combine(ExportedReportsWillbefolderName, "Reports");
            }
            if (!Directory.Exists(mFilepath))
            {
                Directory.CreateDirectory(mFilepath);
            }

            string mSelectedprojlocationName = TitleName;

            // Path.Combine with a single element returns it unchanged, so the file name is the
            // title plus ".dda". An empty title gives just ".dda".
            String xmlInfoFileName = Path.Combine(new string[] { mSelectedprojlocationName + ".dda" });
            string FullName = Path.Combine(mFilepath, xmlInfoFileName);
            Serialize(mProjectReportInfo, FullName);

        }
        #endregion

        #region save Project report info in .dda file format to selected file path

        public ICommand SaveasCommand { get { return mSaveasCommand; } }
        /// <summary>
        /// Fills mProjectReportInfo exactly as AddValuetoProjectreportInfo does, then writes it to
        /// a path the user picks. The Reports folder is still created under the output folder even
        /// though the chosen file may lie elsewhere.
        /// </summary>
        public void AddValuetoProjectreportInfotoselectedFile()
        {


            mProjectReportInfo.Title = TitleName;
            mProjectReportInfo.Date = Date;
            mProjectReportInfo.Author = Author;
            mProjectReportInfo.Company = Company;
            mProjectReportInfo.BuildingType = BuildingTypeText;
            mProjectReportInfo.Project = ProjectName;
            mProjectReportInfo.Location = Location;
            mProjectReportInfo.ClientName = ClientName;
            mProjectReportInfo.ReportImage = ReportImageName;
            mProjectReportInfo.GrossBuildingAreaValue = GrossBuildingAreaValue;
            mProjectReportInfo.GrossBuildingAreaUnit = GrossBuildingAreaUnit;
            mProjectReportInfo.ExportedReportsWillbefolderName = mExportedReportsWillbefolderName;
            mProjectReportInfo.ProjectBudget = ProjectBudget;

            mProjectReportInfo.IsExporttoExcel = IsExportToExcel;
            mProjectReportInfo.IsExporttoPdf = IsExportToPDF;
            mProjectReportInfo.IsTitle = IsTitle;
            mProjectReportInfo.IsAuthor = IsAuthor;
            mProjectReportInfo.IsClient = IsClient;
            mProjectReportInfo.IsBuildingType = IsBuildingType;
            mProjectReportInfo.IsCompany = IsCompany;
            mProjectReportInfo.IsDate = IsIssueDate;
            mProjectReportInfo.IsProject = IsProjectName;
            mProjectReportInfo.IsLocation = IsLocation;
            mProjectReportInfo.IsGrossBuildingArea = IsGrossBuildingArea;
            mProjectReportInfo.IsProjectBudget = IsProjectBudget;
            mProjectReportInfo.IsExportButtonEnable = IsExportButtonEnable;
            mProjectReportInfo.IsExporttoExcelcheckbox = IsExporttoExcelcheckbox;
            mProjectReportInfo.IsExporttopdfCheckbox = IsExporttopdfCheckbox;
            mProjectReportInfo.IsSaveReportbuttonEnable = IsSaveReportbuttonEnable;

            mProjectReportInfo.lTreeViewKey = lTreeViewKey;

            mProjectReportInfo.lProjectInfoCategoryList = new List<ProjectInfoCategoryList>();


            if (lCategoryNameList != null)
            {
                foreach (var item in lCategoryNameList)
                {
                    if (item != null)
                    {
                        ProjectInfoCategoryList categoryList = new ProjectInfoCategoryList();

                        categoryList.Name = item.Name;
                        categoryList.IsSelectedName = item.IsSelectedName;
                        categoryList.BuiltInCategories = item.BuildingCategories.ToString();

                        if (!string.IsNullOrEmpty(item.SelscheduleName))
                        {
                            categoryList.SelscheduleName = item.SelscheduleName;
                        }

                        mProjectReportInfo.lProjectInfoCategoryList.Add(categoryList);
                    }
                }
            }


            var mFilepath = ExportedReportsWillbefolderName;

            if (!ExportedReportsWillbefolderName.EndsWith("Reports"))
            {
                mFilepath = Path.Combine(ExportedReportsWillbefolderName, "Reports");
            }
            if (!Directory.Exists(mFilepath))
            {
                Directory.CreateDirectory(mFilepath);
            }




            string mSelectedprojlocationName = TitleName;

            String xmlInfoFileName = Path.Combine(new string[] { mSelectedprojlocationName + ".dda" });
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "(*.dda)|*.dda"; // Filter files by extension

            // Serializes only on OK. Cancelling leaves the refreshed mProjectReportInfo in memory
            // but writes nothing.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && dialog.FileName != null)
            {
                string FullName = dialog.FileName;
                Serialize(mProjectReportInfo, FullName);
            }




        }

        public string mOpenedProjectNameWithoutext;
        /// <summary>
        /// The model file name without extension, taken by the constructor from the document path.
        /// It is empty for an unsaved model.
        /// </summary>
        public string OpenedProjectNameWithoutext
        {
            get
            {
                return mOpenedProjectNameWithoutext;
            }
            set
            {
                mOpenedProjectNameWithoutext = value;
                OnPropertyChanged();
            }
        }





        /// <summary>
        /// Opens the report info from a .dda file.
        /// </summary>

        public ICommand Openxmlfordeserialization { get { return mOpenxmlfordeserialization; } }


        /// <summary>
        /// Lets the user pick a .dda file, starting in the reports folder. The fresh
        /// ProjectReportInfo passed in is not read; Deserialize reassigns its parameter and applies
        /// the loaded values to this view model.
        /// </summary>
        public void OpentoDeserialization()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "(*.dda)|*.dda";
            dialog.InitialDirectory = ExportedReportsWillbefolderName;
            DialogResult result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK) // Test result.
            {
                ProjectReportInfo mProjectReportInfo = new ProjectReportInfo();
                Deserialize(dialog.FileName, mProjectReportInfo);
            }
        }

        /// <summary>
        /// Writes the object with BinaryFormatter, then flushes and closes the stream.
        /// File.OpenWrite opens an existing file without truncating it.
        /// </summary>
        public void Serialize(ProjectReportInfo mProjectReportInfo, String filename)
        {

            Stream stream = File.OpenWrite(filename);
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(stream, mProjectReportInfo);
            stream.Flush();
            stream.Close();
            stream.Dispose();
        }


        /// <summary>
        /// Reads a .dda file, applies every saved value through the property setters and rebuilds
        /// the category list, reattaching schedules by exact name. The cast throws
        /// InvalidCastException when the file's root object is another permitted type.
        /// </summary>
        public void Deserialize(String filename, ProjectReportInfo mProjectReportInfo)
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream fileStream = File.Open(filename, FileMode.Open);
            // Simple assembly format together with the binder below resolves types by name against
            // the running assembly, so files written by another build of it can still be read.
            bf.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
            // The binder maps stored types to the current assembly and rejects any type outside
            // its permitted set with a SerializationException.
            bf.Binder = new VersionConfigToNamespaceAssemblyObjectBinder();
            var Stream = (bf.Deserialize(fileStream));

            ProjectReportInfo deserializedReportInfo = (ProjectReportInfo)Stream;
            mProjectReportInfo = deserializedReportInfo;
            fileStream.Flush();
            fileStream.Close();
            fileStream.Dispose();

            TitleName = mProjectReportInfo.Title;
            Date = mProjectReportInfo.Date;
            Author = mProjectReportInfo.Author;
            Company = mProjectReportInfo.Company;
            BuildingTypeText = mProjectReportInfo.BuildingType;
            ProjectName = mProjectReportInfo.Project;
            Location = mProjectReportInfo.Location;
            ClientName = mProjectReportInfo.ClientName;
            ReportImageName = mProjectReportInfo.ReportImage;
            GrossBuildingAreaValue = mProjectReportInfo.GrossBuildingAreaValue;
            GrossBuildingAreaUnit = mProjectReportInfo.GrossBuildingAreaUnit;
            ExportedReportsWillbefolderName = mProjectReportInfo.ExportedReportsWillbefolderName;
            ProjectBudget = mProjectReportInfo.ProjectBudget;

            // The format setters recompute the button and checkbox states from the old category
            // list, which is still present here. The saved IsExportButtonEnable and checkbox
            // values are assigned after them, so the saved values are the ones that stay.
            IsExportToExcel = mProjectReportInfo.IsExporttoExcel;
            IsExportToPDF = mProjectReportInfo.IsExporttoPdf;
            IsTitle = mProjectReportInfo.IsTitle;
            IsAuthor = mProjectReportInfo.IsAuthor;
            IsClient = mProjectReportInfo.IsClient;
            IsBuildingType = mProjectReportInfo.IsBuildingType;
            IsCompany = mProjectReportInfo.IsCompany;
            IsIssueDate = mProjectReportInfo.IsDate;
            IsProjectName = mProjectReportInfo.IsProject;
            IsLocation = mProjectReportInfo.IsLocation;
            IsGrossBuildingArea = mProjectReportInfo.IsGrossBuildingArea;
            IsProjectBudget = mProjectReportInfo.IsProjectBudget;
            IsExportButtonEnable = mProjectReportInfo.IsExportButtonEnable;
            IsExporttoExcelcheckbox = mProjectReportInfo.IsExporttoExcelcheckbox;
            IsExporttopdfCheckbox = mProjectReportInfo.IsExporttopdfCheckbox;
            IsSaveReportbuttonEnable = mProjectReportInfo.IsSaveReportbuttonEnable;

            lTreeViewKey = mProjectReportInfo.lTreeViewKey;



            // Clearing before rebuilding means the loaded rows, not the model's current
            // categories, define the list from here on.
            lCategoryNameList.Clear();

            if (mProjectReportInfo.lProjectInfoCategoryList != null)
            {
                foreach (var item in mProjectReportInfo.lProjectInfoCategoryList)
                {

                    // Each row is built with the cached command data and added through Add, so the
                    // CollectionChanged hook subscribes to it.
                    CategoryNameList categoryNameList = new CategoryNameList(_cachedCmdData);

                    categoryNameList.Name = item.Name;
                    categoryNameList.IsSelectedName = item.IsSelectedName;
                    categoryNameList.SelscheduleName = item.SelscheduleName;
                    BuiltInCategory builtInCategory;
                    // A category name that no longer parses leaves BuildingCategories at its
                    // default.
                    if (Enum.TryParse(item.BuiltInCategories, out builtInCategory))
                    {
                        categoryNameList.BuildingCategories = builtInCategory;
                    }

                    UIApplication uiApp = _cachedCmdData.Application;
                    Document doc = uiApp.ActiveUIDocument.Document;

                    IList<Element> scheduleElementsList = new FilteredElementCollector(doc)
                                                          .OfClass(typeof(Autodesk.Revit.DB.ViewSchedule))
                                                          .ToElements();
                    foreach (Autodesk.Revit.DB.ViewSchedule schedule in scheduleElementsList)
                    {
                        // Unlike the Contains matching in GenerateScheduleCommand, a loaded row
                        // gets a schedule only when a schedule's name equals the saved
                        // SelscheduleName exactly. Otherwise its ScheduleList stays unset and the
                        // exports skip it.
                        if (schedule.Name == categoryNameList.SelscheduleName)
                        {
                            categoryNameList.ScheduleList = schedule;
                        }
                    }


                    lCategoryNameList.Add(categoryNameList);
                }
            }

        }
        #endregion

        #region Close Command
        public ICommand CloseCommand { get { return mClosemethod; } }
        /// <summary>
        /// Closes the given window. Close requires a non-null window, while Exit skips the call
        /// when it is null.
        /// </summary>
        public void Close(Window window)
        {
            window.Close();

        }
        #endregion

        #region Exit Command
        public ICommand ExitMenu { get { return mExitMenu; } }
        public void Exit(Window window)
        {
            if (window != null)
            {
                window.Close();
            }
        }
        #endregion

        /// <summary>
        /// The schedule picker window created by scheduleselbutCommand and kept after it closes.
        /// </summary>
        internal Window ViewscheduleNameBar;

        /// <summary>
        /// The progress window shown modally by Prgessmethod.
        /// </summary>
        internal Window ProgressBarDlg;

        /// <summary>
        /// Decides which types may be created when a .dda file is read. A stored assembly whose
        /// name begins with the running assembly's simple name is redirected to the running
        /// assembly. Types that don't resolve or aren't permitted raise a SerializationException.
        /// </summary>
        internal sealed class VersionConfigToNamespaceAssemblyObjectBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type typeToDeserialize = null;

                String exeAssembly = Assembly.GetExecutingAssembly().FullName;

                String[] executingAssemblyName = exeAssembly.Split(new String[] { "," }, StringSplitOptions.None);

                if (assemblyName.StartsWith(executingAssemblyName[0]))
                {
                    assemblyName = Assembly.GetExecutingAssembly().FullName;
                }

                // Type.GetType returns null rather than throwing when the name can't be resolved,
                // which the check below turns into a SerializationException.
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}",
                   typeName, assemblyName));

                if (typeToDeserialize == null || !IsPermittedType(typeToDeserialize))
                {
                    throw new SerializationException(String.Format("Type {0} is not expected in a report file.", typeName));
                }

                return typeToDeserialize;
            }

            /// <summary>
            /// Checks a type recursively. Arrays are judged by their element type, and closed
            /// generics need both their definition and every type argument permitted. Plain values,
            /// types from this assembly or any namespace starting with "RalmeNo", and a few
            /// collection definitions are allowed. For example, List&lt;string&gt; passes, while
            /// Dictionary&lt;string, int&gt; fails because Dictionary&lt;,&gt; is not listed.
            /// </summary>
            private static bool IsPermittedType(Type type)
            {
                if (type.IsArray)
                {
                    return IsPermittedType(type.GetElementType());
                }

                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    return IsPermittedType(type.GetGenericTypeDefinition())
                        && type.GetGenericArguments().All(IsPermittedType);
                }

                // Primitives, enums, string, decimal, DateTime, TimeSpan and Guid are accepted as
                // leaf types.
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                {
                    return true;
                }

                if (type.Assembly == Assembly.GetExecutingAssembly()
                    || (type.Namespace != null && type.Namespace.StartsWith("RalmeNo")))
                {
                    return true;
                }

                // Only these open definitions may wrap permitted arguments: List<>, Collection<>,
                // ObservableCollection<> and Nullable<>, plus types nested in
                // ObservableCollection<>.
                return type == typeof(List<>) || type == typeof(Collection<>) || type == typeof(ObservableCollection<>)
                    || type == typeof(Nullable<>)
                    || (type.IsNested && type.DeclaringType == typeof(ObservableCollection<>));
            }
        }

        /// <summary>
        /// Read by GenerateFlowDocument as the title-row and title-cell index. Nothing assigns it,
        /// so it stays 0.
        /// </summary>
        int i;
        /// <summary>
        /// Written by GenerateFlowDocument as the table row index of each body row, which is the
        /// body row number plus one.
        /// </summary>
        int j;
    }
}
