// Stand-in for RevitAPI (Autodesk.Revit.DB), not Revit's own assembly: schedules in their plainest
// working form (a table of the category's elements, grouped when not itemized) and sheets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum SectionType { None = -1, Header = 0, Body = 1, Summary = 2, Footer = 3 }
    public enum ScheduleFieldType { Instance = 0, ElementType = 1, Count = 2, ViewBased = 3, Formula = 4, Percentage = 5, Room = 6, FromRoom = 7, ToRoom = 8 }
    public enum ScheduleHorizontalAlignment { Left = 0, Center = 1, Right = 2 }
    public enum HorizontalAlignmentStyle { Left = 1, Center = 2, Right = 4 }

    public class ScheduleFieldId
    {
        internal ScheduleFieldId(int value) { IntegerValue = value; }
        public int IntegerValue { get; private set; }
        public override bool Equals(object obj) { var o = obj as ScheduleFieldId; return o != null && o.IntegerValue == IntegerValue; }
        public override int GetHashCode() { return IntegerValue; }
    }

    public class SchedulableField
    {
        internal readonly string _name;

        internal SchedulableField(ScheduleFieldType fieldType, ElementId parameterId, string name)
        {
            FieldType = fieldType;
            ParameterId = parameterId;
            _name = name;
        }

        public ScheduleFieldType FieldType { get; private set; }
        public ElementId ParameterId { get; private set; }
        /// <summary>
        /// The document argument is ignored, and the name stored at construction comes back; Revit
        /// resolves the name through the given document.
        /// </summary>
        public string GetName(Document document) { return _name; }
    }

    public class ScheduleField
    {
        internal ScheduleField(ScheduleFieldId id, SchedulableField source)
        {
            FieldId = id;
            Source = source;
            GridColumnWidth = 1.0 / 12;
        }

        internal SchedulableField Source { get; private set; }
        public ScheduleFieldId FieldId { get; private set; }
        internal ElementId ParameterId { get { return Source.ParameterId; } }
        internal ScheduleFieldType FieldType { get { return Source.FieldType; } }
        public bool HasTotals { get; set; }
        public double GridColumnWidth { get; set; }
        public ScheduleHorizontalAlignment HorizontalAlignment { get; set; }
        public string GetName() { return Source._name; }
    }

    public class ScheduleSortGroupField
    {
        public ScheduleSortGroupField(ScheduleFieldId fieldId) { FieldId = fieldId; }
        public ScheduleFieldId FieldId { get; set; }
    }

    public class ScheduleDefinition
    {
        private readonly ViewSchedule _schedule;
        internal readonly List<ScheduleField> _fields = new List<ScheduleField>();
        internal readonly List<ScheduleSortGroupField> _sortGroup = new List<ScheduleSortGroupField>();
        private int _nextField;

        internal ScheduleDefinition(ViewSchedule schedule)
        {
            _schedule = schedule;
            IsItemized = true;
        }

        public bool IsItemized { get; set; }
        public bool ShowGrandTotal { get; set; }
        public bool ShowGrandTotalCount { get; set; }
        public bool ShowGrandTotalTitle { get; set; }
        public bool IncludeLinkedFiles { get; set; }

        /// <summary>
        /// Family and Type, Mark and Count, then the parameters that the category's instances and
        /// their types carry.
        /// </summary>
        public IList<SchedulableField> GetSchedulableFields()
        {
            var fields = new List<SchedulableField>
            {
                new SchedulableField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM), "Family and Type"),
                new SchedulableField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK), "Mark"),
                new SchedulableField(ScheduleFieldType.Count, new ElementId(-1152353), "Count"),
            };
            foreach (Element e in _schedule.Rows())
            {
                Add(fields, e, ScheduleFieldType.Instance);
                Element type = e.Document.GetElement(e.GetTypeId());
                if (type != null) Add(fields, type, ScheduleFieldType.ElementType);
            }
            return fields;
        }

        private static void Add(List<SchedulableField> fields, Element e, ScheduleFieldType fieldType)
        {
            foreach (Parameter p in e.Parameters)
            {
                ElementId id = p.Definition.Id;
                if (!fields.Any(f => f._name == p.Definition.Name && f.ParameterId.Equals(id)))
                    fields.Add(new SchedulableField(fieldType, id, p.Definition.Name));
            }
        }

        public ScheduleField AddField(SchedulableField schedulableField)
        {
            var field = new ScheduleField(new ScheduleFieldId(_nextField++), schedulableField);
            _fields.Add(field);
            return field;
        }

        public void ClearFields()
        {
            _fields.Clear();
            _sortGroup.Clear();
        }

        public void AddSortGroupField(ScheduleSortGroupField sortGroupField) { _sortGroup.Add(sortGroupField); }
        public IList<ScheduleFieldId> GetFieldOrder() { return _fields.Select(f => f.FieldId).ToList(); }
        public ScheduleField GetField(ScheduleFieldId fieldId) { return _fields.FirstOrDefault(f => f.FieldId.Equals(fieldId)); }
    }

    public class ViewSchedule : TableView
    {
        internal ElementId _categoryId;
        private readonly ScheduleDefinition _definition;

        public ViewSchedule()
        {
            _definition = new ScheduleDefinition(this);
        }

        public ScheduleDefinition Definition { get { return _definition; } }

        public new string ViewName
        {
            get { return Name; }
            set { Name = value; }
        }

        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (Document != null && Document._elements.Values.OfType<View>().Any(v => v != this && v.Name == value))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("Name must be unique: a view named " + value + " already exists.");
                base.Name = value;
            }
        }

        /// <summary>
        /// The areaSchemeId argument is ignored here, while Revit uses it to pick the area scheme
        /// for an Areas schedule. The name gets a number suffix until no view shares it: "Doors
        /// Schedule", then "Doors Schedule 2", then "Doors Schedule 3".
        /// </summary>
        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId, ElementId areaSchemeId)
        {
            Category category = document.Settings.Categories.Cast<Category>().FirstOrDefault(c => c.Id.Equals(categoryId));
            string baseName = (category == null ? "Multi-Category" : category.Name) + " Schedule";
            string name = baseName;
            for (int i = 2; document._elements.Values.OfType<View>().Any(v => v.Name == name); i++)
                name = baseName + " " + i;
            ViewSchedule schedule = document.Create<ViewSchedule>(name, document.Settings.Categories.get_Item(BuiltInCategory.OST_Schedules));
            schedule._categoryId = categoryId;
            return schedule;
        }

        public TableData GetTableData() { return new TableData(this); }

        /// <summary>
        /// Only the body section has text in this stub, and any other section gives an empty
        /// string; in Revit the header section, for example, carries the schedule's title.
        /// </summary>
        public string GetCellText(SectionType sectionType, int row, int column)
        {
            return sectionType == SectionType.Body ? new TableSectionData(this).GetCellText(row, column) : string.Empty;
        }

        /// <summary>The elements the schedule lists: the category's instances, with those of linked models when included.</summary>
        internal IEnumerable<Element> Rows()
        {
            IEnumerable<Document> docs = new[] { Document };
            if (_definition.IncludeLinkedFiles)
                docs = docs.Concat(Document.Application.Documents.Cast<Document>().Where(d => d.IsLinked));
            return docs.SelectMany(d => d._elements.Values)
                .Where(e => !(e is ElementType) && e.Category != null && e.Category.Id.Equals(_categoryId));
        }
    }

    public class TableData
    {
        private readonly ViewSchedule _schedule;
        internal TableData(ViewSchedule schedule) { _schedule = schedule; }
        /// <summary>
        /// The sectionType argument is ignored, so every section gets the body table, whereas Revit
        /// returns the data of the section asked for.
        /// </summary>
        public TableSectionData GetSectionData(SectionType sectionType) { return new TableSectionData(_schedule); }
    }

    /// <summary>
    /// The body: a heading row, a row per element (per group when not itemized, grouped by the
    /// sort and group fields) and the grand total row.
    /// </summary>
    public class TableSectionData
    {
        private readonly List<string[]> _cells = new List<string[]>();

        internal TableSectionData(ViewSchedule schedule)
        {
            ScheduleDefinition d = schedule.Definition;
            List<ScheduleField> fields = d._fields;
            _cells.Add(fields.Select(f => f.GetName()).ToArray());
            List<Element> elements = schedule.Rows().ToList();
            IEnumerable<List<Element>> groups;
            if (d.IsItemized)
            {
                groups = elements.Select(e => new List<Element> { e });
            }
            else
            {
                List<ScheduleField> keys = d._sortGroup.Select(s => d.GetField(s.FieldId)).Where(f => f != null).ToList();
                groups = elements.GroupBy(e => string.Join("\u0001", keys.Select(k => Text(k, e))))
                    .OrderBy(g => g.Key, StringComparer.Ordinal).Select(g => g.ToList());
            }
            foreach (List<Element> group in groups)
                _cells.Add(fields.Select(f => Cell(f, group)).ToArray());
            if (d.ShowGrandTotal)
            {
                string[] total = fields.Select(f => Cell(f, elements, true)).ToArray();
                if (total.Length > 0 && (d.ShowGrandTotalTitle || d.ShowGrandTotalCount))
                    total[0] = (d.ShowGrandTotalTitle ? "Grand total" : string.Empty) + (d.ShowGrandTotalCount ? ": " + elements.Count : string.Empty);
                _cells.Add(total);
            }
        }

        public int NumberOfRows { get { return _cells.Count; } }
        public int NumberOfColumns { get { return _cells.Count == 0 ? 0 : _cells[0].Length; } }
        public int FirstRowNumber { get { return 0; } }
        public int FirstColumnNumber { get { return 0; } }

        public string GetCellText(int row, int column)
        {
            return row >= 0 && row < _cells.Count && column >= 0 && column < _cells[row].Length ? _cells[row][column] : string.Empty;
        }

        private static string Cell(ScheduleField field, List<Element> group, bool total = false)
        {
            if (field.FieldType == ScheduleFieldType.Count)
                return group.Count.ToString(CultureInfo.InvariantCulture);
            if (field.HasTotals || total)
            {
                if (!field.HasTotals) return string.Empty;
                double sum = group.Sum(e => { Parameter p = Find(field, e); return p != null && p.StorageType == StorageType.Double ? p.AsDouble() : 0; });
                // Totals are summed from raw double values and written with two decimals in
                // invariant culture, unlike Revit, which formats them by the project's units.
                return sum.ToString("0.00", CultureInfo.InvariantCulture);
            }
            List<string> texts = group.Select(e => Text(field, e)).Distinct().ToList();
            return texts.Count == 1 ? texts[0] : string.Empty;
        }

        private static Parameter Find(ScheduleField field, Element e)
        {
            Element owner = field.FieldType == ScheduleFieldType.ElementType ? e.Document.GetElement(e.GetTypeId()) : e;
            if (owner == null) return null;
            return owner.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Definition.Name == field.GetName() && p.Definition.Id.Equals(field.ParameterId))
                ?? owner.LookupParameter(field.GetName());
        }

        private static string Text(ScheduleField field, Element e)
        {
            if (field.ParameterId.IntegerValue == (int)BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM)
            {
                var type = e.Document.GetElement(e.GetTypeId()) as ElementType;
                return type == null ? string.Empty : type.FamilyName + ": " + type.Name;
            }
            Parameter p = Find(field, e);
            return p == null ? string.Empty : p.AsValueString() ?? string.Empty;
        }
    }

    public class ViewSheet : View
    {
        public static ViewSheet Create(Document document, ElementId titleBlockTypeId)
        {
            int number = document._elements.Values.OfType<ViewSheet>().Count() + 1;
            ViewSheet sheet = document.Create<ViewSheet>("Sheet " + number, null);
            var titleBlockType = document.GetElement(titleBlockTypeId) as ElementType;
            if (titleBlockType != null)
            {
                FamilyInstance titleBlock = document.Create<FamilyInstance>(titleBlockType.Name, titleBlockType.Category);
                titleBlock._typeId = titleBlockType.Id;
                titleBlock.OwnerViewId = sheet.Id;
            }
            return sheet;
        }
    }

    public class ScheduleSheetInstance : Element
    {
        internal ElementId ScheduleId { get; private set; }
        internal XYZ Point { get; private set; }

        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin)
        {
            ScheduleSheetInstance instance = document.Create<ScheduleSheetInstance>(document.GetElement(scheduleId).Name, null);
            instance.OwnerViewId = viewSheetId;
            instance.ScheduleId = scheduleId;
            instance.Point = origin;
            return instance;
        }
    }
}
