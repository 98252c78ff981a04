/*
 * Builds Revit schedules for the categories a user ticked, names each one "Reports_<name>
 * Schedule", and links each new schedule back to its list entry. CreateAndAddSchedules asks before
 * replacing an existing schedule of the same name and collects the accepted name-to-category pairs
 * in a sorted dictionary. It then passes them to CreateSchedules, which makes every schedule in
 * one transaction and fills it with instance fields. All of this runs inside one transaction group
 * that is assimilated, so the deletions and creations appear as a single undo step.
 * AddScheduleToNewSheet separately places a schedule on a new sheet with a title block.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using RalmeNo.Utilities;
using Autodesk.Revit.UI;
using RalmeNo.Dialogs;
using RalmeNo.Export;

namespace RalmeNo.Implementation
{
    class CreateScheduleUtil
    {
        /// <summary>
        /// Categories that passed the existing-schedule check; reset at the start of each
        /// CreateAndAddSchedules call and handed to CreateSchedules.
        /// </summary>
        private List<BuiltInCategory> SelectedBuildinCategories;
        private List<BuiltInCategory> SelBuildinCategories;
        private List<string> SelScheduleName;
        /// <summary>
        /// Overwritten for each created schedule, so afterwards it holds the body section of the
        /// last schedule in the list.
        /// </summary>
        TableSectionData bodySection;

        /// <summary>
        /// Runs one transaction per selected entry, which may delete a schedule with the same name.
        /// It then builds all approved schedules and stores each one on its entry's ScheduleList.
        /// Names the user chose to keep are collected and passed, with the dictionary, to
        /// AlviRo.GetExistingViewSchedules.
        /// </summary>
        public void CreateAndAddSchedules(UIDocument uiDocument,
            ObservableCollection<CategoryNameList> CategoryNameList, Document doc)
        {
            // The group wraps every per-entry transaction and the creation transaction; Assimilate
            // at the end merges them into one undo entry.
            var transGroup = new TransactionGroup(uiDocument.Document, "Create schedules and sheets");
            transGroup.Start();
            var existingScheduleViewNameList = new List<string>();
            var builtinCatDict = new SortedDictionary<string, BuiltInCategory>();
            SelectedBuildinCategories = new List<BuiltInCategory>();
            // These two carry the chosen category and name from the checks below to the dictionary
            // insert, and they keep their last values from one entry to the next.
            BuiltInCategory selBuildinCatName = new BuiltInCategory();
            var selBuildinCatVal = string.Empty;
            foreach (CategoryNameList categoryNameListValue in CategoryNameList)
            {
                if (categoryNameListValue.IsSelectedName)
                {
                    // Collected again for each entry, after the previous entry's transaction has
                    // committed, so a schedule deleted for an earlier entry is no longer in the
                    // list.
                    var filteredElementCollector = new FilteredElementCollector(uiDocument.Document).OfClass(typeof(ViewSchedule)).ToList();
                    var addCategory = false;
                    using (Transaction transaction = new Transaction(uiDocument.Document, "View Schedule"))
                    {
                        try
                        {
                            transaction.Start();

                            // There are no placeholders, so the result is the plain concatenation:
                            // an entry named "Doors" gives "Reports_Doors Schedule", the same name
                            // CreateSchedules assigns.
                            string cmbvalue = string.Format("Reports_" + categoryNameListValue.Name + " Schedule");

                            // Every schedule with a different name sets addCategory back to true.
                            // Only the Yes or No on a matching name decides the outcome, and No
                            // breaks out of the loop so it is final.
                            foreach (var existingSchedule in filteredElementCollector)
                            {
                                if (cmbvalue == existingSchedule.Name)
                                {
                                    if (MessageBox.Show("All change will be lost for selected default Schedule " + existingSchedule.Name + "?", "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                    {
                                        uiDocument.Document.Delete(existingSchedule.Id);
                                        selBuildinCatName = categoryNameListValue.BuildingCategories;
                                        selBuildinCatVal = categoryNameListValue.Name;
                                        addCategory = true;
                                    }
                                    else
                                    {
                                        existingScheduleViewNameList.Add(existingSchedule.Name);
                                        addCategory = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    addCategory = true;
                                    selBuildinCatName = categoryNameListValue.BuildingCategories;
                                    selBuildinCatVal = categoryNameListValue.Name;
                                }
                            }

                            // With no schedules in the document the loop above never runs, so the
                            // entry is accepted here.
                            if (filteredElementCollector.Count <= 0)
                            {
                                addCategory = true;
                                selBuildinCatName = categoryNameListValue.BuildingCategories;
                                selBuildinCatVal = categoryNameListValue.Name;
                            }

                            if (addCategory)
                            {
                                // Add throws if the name is already a key, as with two selected
                                // entries sharing a Name; the catch below then rolls back this
                                // entry's transaction, including any deletion made for it.
                                builtinCatDict.Add(selBuildinCatVal, selBuildinCatName);
                                SelectedBuildinCategories.Add(categoryNameListValue.BuildingCategories);
                            }

                            transaction.Commit();

                        }
                        catch (Exception)
                        {
                            // A failure skips only this entry; the loop continues with the next
                            // one.
                            transaction.RollBack();
                        }
                    }
                }

            }

            {
                // Only categories that have elements, and for areas an area scheme, come back as
                // schedules; the list is empty if the creation transaction failed.
                var viewScheduleList = CreateSchedules(uiDocument, SelectedBuildinCategories, builtinCatDict);
                AlviRo.GetExistingViewSchedules(doc, CategoryNameList, existingScheduleViewNameList, builtinCatDict);
                foreach (ViewSchedule v in viewScheduleList)
                {
                    bodySection = v.GetTableData().GetSectionData(SectionType.Body);
                    foreach (CategoryNameList categoryNameListValue in CategoryNameList)
                    {
                        // Matches the whole name CreateSchedules gives, so a category whose name is
                        // contained in another's does not pick up that schedule.
                        if (categoryNameListValue.IsSelectedName && v.Name == string.Format("Reports_" + categoryNameListValue.Name + " Schedule"))
                        {
                            categoryNameListValue.ScheduleList = v;
                            break;
                        }
                    }
                }
                transGroup.Assimilate();
            }
        }

        /// <summary>
        /// Creates a sheet from the first title-block type found and places the schedule near the
        /// title block's top-left corner, all in its own transaction, so it cannot run while
        /// another transaction is open on the document.
        /// </summary>
        private void AddScheduleToNewSheet(Document document, ViewSchedule schedule)
        {
            // Currently it is not possible to compute the width and height of a schedule.  Start at a fixed location and move down and to the right
            // for each new sheet.
            FilteredElementCollector titleBlocks = new FilteredElementCollector(document);
            titleBlocks.OfCategory(BuiltInCategory.OST_TitleBlocks).WhereElementIsElementType();

            // Find a titleblock - just grab the first one if it exists.
            Transaction tx = new Transaction(document, "Create and populate sheet");
            tx.Start();
            // With no title-block type this is InvalidElementId, so the sheet has no title block
            // and the schedule is placed at the origin.
            ElementId sheetTypeId = titleBlocks.FirstElementId();
            ViewSheet sheet = ViewSheet.Create(document, sheetTypeId);
            sheet.Name = "Sheet for " + schedule.Name;
            // Regenerate so that the new title-block instance has a bounding box to read below.
            document.Regenerate();

            XYZ schedLocation = new XYZ();
            if (sheetTypeId != ElementId.InvalidElementId)
            {
                titleBlocks = new FilteredElementCollector(document);
                // Finds the title-block instance placed on this new sheet, not the type collected
                // above.
                titleBlocks.OfCategory(BuiltInCategory.OST_TitleBlocks).OwnedByView(sheet.Id);
                Element titleBlock = titleBlocks.FirstElement();
                BoundingBoxXYZ bb = titleBlock.get_BoundingBox(sheet);
                // Top-left corner of the title block: smallest X, largest Y.
                schedLocation = new XYZ(bb.Min.X, bb.Max.Y, bb.Min.Z);
                // 6/36 of a foot is 2 inches, so the schedule starts 2 inches right of and below
                // that corner; a corner at (0, 2) becomes about (0.167, 1.833).
                schedLocation += new XYZ(6.0 / 36.0, -6.0 / 36.0, 0.0);
            }

            // By passing an UV, we specify the upper left of the schedule
            ScheduleSheetInstance.Create(document, sheet.Id, schedule.Id, schedLocation);

            tx.Commit();
        }


        /// <summary>
        /// Creates all schedules in one transaction. Any failure outside the per-category try rolls
        /// back every schedule, and the returned list is then empty.
        /// </summary>
        private ICollection<ViewSchedule> CreateSchedules(UIDocument uiDocument, IEnumerable<BuiltInCategory> builtInCategories, SortedDictionary<string, BuiltInCategory> dictCatBuiltInCat)
        {
            Document document = uiDocument.Document;

            List<ViewSchedule> result = new List<ViewSchedule>();

            using (Transaction tx = new Transaction(document, "Create Schedule"))
            {
                try
                {
                    tx.Start();

                    // Schedules are made in the sorted key order of the dictionary and named from
                    // each key.
                    foreach (KeyValuePair<string, BuiltInCategory> kvp in dictCatBuiltInCat)
                    {
                        FilteredElementCollector collector = new FilteredElementCollector(document);
                        collector.OfCategory(kvp.Value);
                        // Categories with no elements in the document get no schedule.
                        if (collector.ToElementIds().Count == 0)
                            continue;
                        // InvalidElementId is the area-scheme argument used for every category
                        // other than areas.
                        ElementId areaSchemeId = ElementId.InvalidElementId;
                        if (kvp.Value == BuiltInCategory.OST_Areas)
                        {                            
                            // Area schedules need an area scheme, and the first one found is used;
                            // without one the category is skipped.
                            areaSchemeId = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_AreaSchemes).FirstElementId();
                            if (areaSchemeId == null || areaSchemeId == ElementId.InvalidElementId)
                            {
                                continue;
                            }
                        }

                        try
                        {
                            // An error for one category is shown in a dialog and the loop
                            // continues; the outer catch handles only failures outside this block,
                            // such as Commit.
                            ViewSchedule vs = ViewSchedule.CreateSchedule(document, new ElementId(kvp.Value), areaSchemeId);
                            vs.ViewName = string.Format("Reports_" + kvp.Key + " Schedule");
                            result.Add(vs);

                            // Only instance fields are added, and ShouldSkip filters out the
                            // listed parameters.
                            foreach (SchedulableField sf in vs.Definition.GetSchedulableFields())
                            {
                                if (sf.FieldType == ScheduleFieldType.Instance)
                                {
                                    //Ignore visibility and join parameters
                                    ElementId parameterId = sf.ParameterId;
                                    if (!ShouldSkip(parameterId))
                                    {
                                        ScheduleField sfield = vs.Definition.AddField(sf);
                                        // Only ids that are BuiltInParameter values are formatted;
                                        // any other id keeps Revit's default width and alignment.
                                        if (Enum.IsDefined(typeof(BuiltInParameter), parameterId.IntegerValue))
                                        {
                                            BuiltInParameter bip = (BuiltInParameter)parameterId.IntegerValue;
                                            var storageType = document.get_TypeOfStorage(bip);
                                            if (storageType == StorageType.String || storageType == StorageType.ElementId)
                                            {
                                                // Text and element-id columns get triple width, so
                                                // 0.1 becomes 0.3, and left alignment; other storage
                                                // types are centred.
                                                sfield.GridColumnWidth = 3 * sfield.GridColumnWidth;
                                                sfield.HorizontalAlignment = ScheduleHorizontalAlignment.Left;
                                            }
                                            else
                                            {
                                                sfield.HorizontalAlignment = ScheduleHorizontalAlignment.Center;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            TaskDialog.Show("Create Schedule", e.Message);
                        }
                    }

                    tx.Commit();
                }
                catch (Exception)
                {
                    tx.RollBack();
                    result.Clear();
                }
            }
            return result;
        }

        /// <summary>
        /// Linear scan of s_skipParameters; returns true when the id equals the id of any listed
        /// built-in parameter.
        /// </summary>
        private bool ShouldSkip(ElementId parameterId)
        {
            foreach (BuiltInParameter bip in s_skipParameters)
            {
                if (new ElementId(bip) == parameterId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Built-in parameters that are never added as schedule fields; entries added here keep
        /// more parameters out of new schedules.
        /// </summary>
        private static BuiltInParameter[] s_skipParameters = new[]
        {           
            BuiltInParameter.SCHEDULE_JOIN_COLUMN_PARAM
   
        };
    }
}
