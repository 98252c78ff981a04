// Stand-in for RevitAPI (Autodesk.Revit.DB), not Revit's own assembly: documents, transactions,
// collectors, filters and parameter bindings of the plain in-memory model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using RevitStandIn;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        internal readonly SortedDictionary<int, Element> _elements = new SortedDictionary<int, Element>();
        private readonly List<ChangeScope> _scopes = new List<ChangeScope>();
        private int _nextId = 100000;
        private Autodesk.Revit.UI.UIDocument _uiDocument;

        internal Document(Application application, string title, string pathName, bool isFamilyDocument)
        {
            Application = application;
            Title = title;
            PathName = pathName ?? string.Empty;
            IsFamilyDocument = isFamilyDocument;
            Settings = new Settings(new Categories(CategoryTable.All().ToList()));
            ParameterBindings = new BindingMap(this);
            Units = new Units();
            if (isFamilyDocument)
                FamilyManager = new FamilyManager(this);
        }

        public Application Application { get; private set; }
        public string Title { get; internal set; }
        public string PathName { get; internal set; }
        public bool IsFamilyDocument { get; private set; }
        internal bool IsLinked { get; set; }
        internal bool IsModifiable { get { return _scopes.Any(s => s is Transaction); } }
        public Settings Settings { get; private set; }
        public BindingMap ParameterBindings { get; private set; }
        public FamilyManager FamilyManager { get; private set; }
        public ProjectInfo ProjectInformation { get; internal set; }
        public View ActiveView { get; internal set; }
        internal Units Units { get; set; }
        /// <summary>The family a family document was opened from with EditFamily.</summary>
        internal Family SourceFamily { get; set; }
        /// <summary>The category of the family a family document defines.</summary>
        internal ElementId FamilyCategoryId { get; set; }

        internal Autodesk.Revit.UI.UIDocument UIDocument
        {
            get { return _uiDocument ?? (_uiDocument = new Autodesk.Revit.UI.UIDocument(this)); }
        }

        public Element GetElement(ElementId id)
        {
            Element e;
            return id != null && _elements.TryGetValue(id.IntegerValue, out e) ? e : null;
        }

        public Element GetElement(Reference reference) { return reference == null ? null : GetElement(reference.ElementId); }

        /// <summary>
        /// Revit also deletes the elements that depend on the given one and returns all their ids.
        /// This stub removes only that element and returns only its id.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            Element e = GetElement(elementId);
            if (e == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element does not exist in the document.");
            Modify("deleted " + e, () => _elements[elementId.IntegerValue] = e);
            _elements.Remove(elementId.IntegerValue);
            return new List<ElementId> { elementId };
        }

        public Units GetUnits() { return Units; }

        public StorageType get_TypeOfStorage(BuiltInParameter parameterId)
        {
            return ModelFile.StorageFor(BuiltIn.Definition(parameterId).ParameterType);
        }

        /// <summary>
        /// Does nothing here. Revit brings the model's geometry and computed parameter values up to
        /// date.
        /// </summary>
        public void Regenerate() { }

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            // Revit also refuses SaveAs while a transaction or transaction group is open in the
            // document. This stub has no such check.
            if (File.Exists(filepath) && (options == null || !options.OverwriteExistingFile))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The file " + filepath + " already exists.");
            ModelFile.Save(this, filepath);
            PathName = filepath;
            Title = Path.GetFileName(filepath);
            Script.Print("Saved " + Title + " to " + filepath);
        }

        /// <summary>
        /// saveModified is ignored and nothing is written to disk. Revit saves a modified document
        /// first when saveModified is true.
        /// </summary>
        public bool Close(bool saveModified)
        {
            Application.CloseDocument(this);
            return true;
        }

        public bool Close() { return Close(true); }

        public void Dispose() { }

        /// <summary>Loads a family file (a family model file) into this project.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            Document familyDocument = ModelFile.Open(Application, filename);
            string name = Path.GetFileNameWithoutExtension(filename);
            family = _elements.Values.OfType<Family>().FirstOrDefault(f => f.Name == name);
            if (family != null)
            {
                // Revit does not load a family that is already in the project.
                family = null;
                return false;
            }
            familyDocument.Title = name;
            family = FamilyLoader.Load(familyDocument, this, null);
            return true;
        }

        /// <summary>Loads this family document into the target project.</summary>
        public Family LoadFamily(Document targetDocument, IFamilyLoadOptions familyLoadOptions)
        {
            if (!IsFamilyDocument)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not a family document.");
            return FamilyLoader.Load(this, targetDocument, familyLoadOptions);
        }

        public Document EditFamily(Family loadedFamily)
        {
            if (IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("EditFamily is not permitted while a transaction is open.");
            return FamilyLoader.Edit(loadedFamily);
        }

        // ---- the stand-in's own model bookkeeping ----

        internal T AddElement<T>(T element, int id = 0) where T : Element
        {
            if (id == 0) id = _nextId++;
            else _nextId = Math.Max(_nextId, id + 1);
            element.Id = new ElementId(id);
            element.Document = this;
            if (element.UniqueId == null) element.UniqueId = Guid.NewGuid().ToString() + "-" + id.ToString("x8");
            _elements[id] = element;
            if (_scopes.Count > 0)
                Modify("created " + element, () => _elements.Remove(id));
            return element;
        }

        internal T Create<T>(string name, Category category) where T : Element, new()
        {
            var e = new T { Category = category };
            e._name = name;
            return AddElement(e);
        }

        internal void CheckModifiable()
        {
            if (!IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Modification of the document is forbidden: no transaction is open in " + Title + ".");
        }

        /// <summary>
        /// Records one change in the open transaction, with the action that undoes it.
        /// </summary>
        internal void Modify(string description, Action undo)
        {
            CheckModifiable();
            ChangeScope scope = _scopes[_scopes.Count - 1];
            scope.Undo.Add(undo);
            scope.Log.Add(Title + ": " + description);
        }

        internal void Open(ChangeScope scope)
        {
            if (scope is Transaction && IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Starting a new transaction is not permitted: a transaction is already open in " + Title + ".");
            _scopes.Add(scope);
        }

        internal void End(ChangeScope scope, bool commit)
        {
            if (_scopes.Count == 0 || _scopes[_scopes.Count - 1] != scope)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Only the innermost transaction can be ended.");
            _scopes.RemoveAt(_scopes.Count - 1);
            if (!commit)
            {
                for (int i = scope.Undo.Count - 1; i >= 0; i--) scope.Undo[i]();
                return;
            }
            if (_scopes.Count > 0)
            {
                _scopes[_scopes.Count - 1].Undo.AddRange(scope.Undo);
                _scopes[_scopes.Count - 1].Log.AddRange(scope.Log);
            }
            else
            {
                foreach (string line in scope.Log) Script.Changed(line);
            }
        }

        public override string ToString() { return Title; }
    }

    public abstract class ChangeScope : IDisposable
    {
        internal readonly List<Action> Undo = new List<Action>();
        internal readonly List<string> Log = new List<string>();
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        private readonly Document _document;

        internal ChangeScope(Document document, string name)
        {
            _document = document;
            Name = name;
        }

        internal string Name { get; set; }

        public TransactionStatus Start()
        {
            if (_status == TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            _document.Open(this);
            _status = TransactionStatus.Started;
            return _status;
        }

        public TransactionStatus Commit() { return Finish(true); }
        public TransactionStatus RollBack() { return Finish(false); }

        private TransactionStatus Finish(bool commit)
        {
            if (_status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            _document.End(this, commit);
            _status = commit ? TransactionStatus.Committed : TransactionStatus.RolledBack;
            return _status;
        }

        /// <summary>As in Revit, disposing a scope that is still open rolls it back.</summary>
        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }
    }

    public class Transaction : ChangeScope
    {
        public Transaction(Document document, string name) : base(document, name) { }
    }

    public class TransactionGroup : ChangeScope
    {
        public TransactionGroup(Document document, string name) : base(document, name) { }
        public TransactionStatus Assimilate() { return Commit(); }
    }

    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }

    public class OpenOptions
    {
    }

    public class ModelPath
    {
        protected ModelPath(string path) { Path = path; }
        internal string Path { get; private set; }
    }

    public class FilePath : ModelPath
    {
        public FilePath(string path) : base(path) { }
    }

    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> _items;
        internal DocumentSet(List<Document> items) { _items = items; }
        public IEnumerator GetEnumerator() { return _items.ToList().GetEnumerator(); }
    }

    // ---------------------------------------------------------------- collectors and filters

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document _document;
        private List<Element> _elements;

        /// <summary>
        /// Revit throws an InvalidOperationException when a collector is iterated or read without
        /// any filter applied. Here an unfiltered collector gives every element of the document.
        /// </summary>
        public FilteredElementCollector(Document document)
        {
            _document = document;
            _elements = document._elements.Values.ToList();
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            _document = document;
            _elements = elementIds.Select(document.GetElement).Where(e => e != null).OrderBy(e => e.Id.IntegerValue).ToList();
        }

        /// <summary>
        /// viewId is ignored in this stub. The result is every non-type element with a category in
        /// the whole document, while Revit keeps only the elements visible in that view.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            _document = document;
            _elements = document._elements.Values.Where(e => !(e is ElementType) && e.Category != null).ToList();
        }

        public FilteredElementCollector WherePasses(ElementFilter filter) { return Keep(filter.PassesElement); }
        public FilteredElementCollector OfClass(Type type) { return WherePasses(new ElementClassFilter(type)); }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { return WherePasses(new ElementCategoryFilter(category)); }
        public FilteredElementCollector OfCategoryId(ElementId categoryId) { return WherePasses(new ElementCategoryFilter(categoryId)); }
        public FilteredElementCollector OwnedByView(ElementId viewId) { return Keep(e => viewId.Equals(e.OwnerViewId)); }
        public FilteredElementCollector WhereElementIsElementType() { return WherePasses(new ElementIsElementTypeFilter()); }
        public FilteredElementCollector WhereElementIsNotElementType() { return WherePasses(new ElementIsElementTypeFilter(true)); }

        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude)
        {
            return Keep(e => !idsToExclude.Contains(e.Id));
        }

        public FilteredElementCollector UnionWith(FilteredElementCollector other)
        {
            foreach (Element e in other._elements)
                if (!_elements.Contains(e)) _elements.Add(e);
            _elements = _elements.OrderBy(e => e.Id.IntegerValue).ToList();
            return this;
        }

        public FilteredElementCollector IntersectWith(FilteredElementCollector other)
        {
            return Keep(e => other._elements.Contains(e));
        }

        public FilteredElementIterator GetElementIterator() { return new FilteredElementIterator(_elements.ToList()); }
        public IList<Element> ToElements() { return new List<Element>(_elements); }
        public ICollection<ElementId> ToElementIds() { return _elements.Select(e => e.Id).ToList(); }
        public Element FirstElement() { return _elements.FirstOrDefault(); }
        public ElementId FirstElementId() { return _elements.Count == 0 ? ElementId.InvalidElementId : _elements[0].Id; }
        public int GetElementCount() { return _elements.Count; }

        public IEnumerator<Element> GetEnumerator() { return _elements.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private FilteredElementCollector Keep(Func<Element, bool> test)
        {
            _elements = _elements.Where(test).ToList();
            return this;
        }
    }

    public class FilteredElementIterator
    {
        private readonly List<Element> _items;
        private int _index = -1;
        internal FilteredElementIterator(List<Element> items) { _items = items; }
        public bool MoveNext() { return ++_index < _items.Count; }
        public void Reset() { _index = -1; }
        public Element Current { get { return _items[_index]; } }
    }

    public abstract class ElementFilter : IDisposable
    {
        protected ElementFilter(bool inverted) { Inverted = inverted; }
        public bool Inverted { get; private set; }
        public bool PassesFilter(Element element) { return PassesElement(element); }
        internal bool PassesElement(Element element) { return Test(element) != Inverted; }
        internal abstract bool Test(Element element);
        public void Dispose() { }
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) : base(inverted) { _type = type; }
        internal override bool Test(Element element) { return _type.IsInstanceOfType(element); }
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly int _categoryId;
        public ElementCategoryFilter(BuiltInCategory category) : this(category, false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : base(inverted) { _categoryId = (int)category; }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) : base(inverted) { _categoryId = categoryId.IntegerValue; }
        internal override bool Test(Element element) { return element.Category != null && element.Category.Id.IntegerValue == _categoryId; }
    }

    public class ElementIsElementTypeFilter : ElementFilter
    {
        public ElementIsElementTypeFilter() : base(false) { }
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }
        internal override bool Test(Element element) { return element is ElementType; }
    }

    public class FamilyInstanceFilter : ElementFilter
    {
        private readonly ElementId _symbolId;
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) : base(false) { _symbolId = familySymbolId; }
        internal override bool Test(Element element) { return element is FamilyInstance && element.GetTypeId().Equals(_symbolId); }
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;
        public LogicalOrFilter(IList<ElementFilter> filters) : base(false) { _filters = filters.ToList(); }
        internal override bool Test(Element element) { return _filters.Any(f => f.PassesElement(element)); }
    }

    // ---------------------------------------------------------------- parameter bindings

    public abstract class Binding : APIObject
    {
        protected Binding(CategorySet categories) { Categories = categories; }
        public CategorySet Categories { get; set; }
    }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) : base(categories) { }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    /// <summary>
    /// The project parameters. The elements of a bound category (its types for a type binding,
    /// its instances otherwise) carry the parameter, each with its own value.
    /// </summary>
    public class BindingMap
    {
        private readonly Document _document;
        private readonly List<KeyValuePair<Definition, Binding>> _bindings = new List<KeyValuePair<Definition, Binding>>();
        private readonly Dictionary<string, Parameter> _values = new Dictionary<string, Parameter>();

        internal BindingMap(Document document) { _document = document; }

        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            if (key == null || item == null || Contains(key)) return false;
            var entry = new KeyValuePair<Definition, Binding>(key, item);
            _document.Modify("project parameter " + key.Name + " bound to " + string.Join(", ", item.Categories.Cast<Category>().Select(c => c.Name)),
                () => _bindings.Remove(entry));
            key.ParameterGroup = parameterGroup;
            _bindings.Add(entry);
            return true;
        }

        public bool Remove(Definition key)
        {
            int index = _bindings.FindIndex(b => b.Key.Name == key.Name);
            if (index < 0) return false;
            KeyValuePair<Definition, Binding> entry = _bindings[index];
            _document.Modify("project parameter " + key.Name + " removed", () => _bindings.Insert(index, entry));
            _bindings.RemoveAt(index);
            return true;
        }
        internal bool Contains(Definition key) { return _bindings.Any(b => b.Key.Name == key.Name); }
        public DefinitionBindingMapIterator ForwardIterator() { return new DefinitionBindingMapIterator(_bindings.ToList()); }

        internal IEnumerable<Parameter> BoundParameters(Element element)
        {
            if (element.Category == null) yield break;
            foreach (KeyValuePair<Definition, Binding> b in _bindings)
            {
                bool typeBinding = b.Value is TypeBinding;
                if (typeBinding != (element is ElementType) || !b.Value.Categories.Contains(element.Category))
                    continue;
                string key = b.Key.Name + "|" + element.Id.IntegerValue;
                Parameter p;
                if (!_values.TryGetValue(key, out p))
                {
                    StorageType storage = b.Key.ParameterType == ParameterType.Material ? StorageType.ElementId
                        : b.Key.ParameterType == ParameterType.Currency || b.Key.ParameterType == ParameterType.Number ? StorageType.Double
                        : StorageType.String;
                    p = new Parameter(element, b.Key, storage, null);
                    _values[key] = p;
                }
                yield return p;
            }
        }
    }

    public class DefinitionBindingMapIterator
    {
        private readonly List<KeyValuePair<Definition, Binding>> _items;
        private int _index = -1;

        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> items) { _items = items; }

        public void Reset() { _index = -1; }
        public bool MoveNext() { return ++_index < _items.Count; }
        public Definition Key { get { return _items[_index].Key; } }

    }

    // ---------------------------------------------------------------- shared parameter files

    /// <summary>
    /// A shared parameter file, kept in memory under its path while the file exists.
    /// </summary>
    public class DefinitionFile : APIObject
    {
        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
        }
        public string Filename { get; private set; }
        public DefinitionGroups Groups { get; private set; }
    }

    public class DefinitionGroups : IEnumerable
    {
        private readonly DefinitionFile _file;
        private readonly List<DefinitionGroup> _groups = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile file) { _file = file; }

        /// <summary>
        /// Revit writes the new group into the shared parameter file on disk. Here it lives only in
        /// memory, together with the DefinitionFile cached by the application.
        /// </summary>
        public DefinitionGroup Create(string name)
        {
            if (get_Item(name) != null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The group " + name + " already exists.");
            var group = new DefinitionGroup(name);
            _groups.Add(group);
            return group;
        }

        private DefinitionGroup get_Item(string name) { return _groups.FirstOrDefault(g => g.Name == name); }
        public IEnumerator GetEnumerator() { return _groups.GetEnumerator(); }
    }

    public class DefinitionGroup : APIObject
    {
        internal DefinitionGroup(string name)
        {
            Name = name;
            Definitions = new Definitions(this);
        }
        public string Name { get; private set; }
        public Definitions Definitions { get; private set; }
    }

    public class Definitions : IEnumerable
    {
        private readonly DefinitionGroup _group;
        private readonly List<Definition> _items = new List<Definition>();
        internal Definitions(DefinitionGroup group) { _group = group; }

        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (get_Item(options.Name) != null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The definition " + options.Name + " already exists.");
            var definition = new ExternalDefinition(options.Name, options.Type, Guid.NewGuid());
            _items.Add(definition);
            return definition;
        }

        private Definition get_Item(string name) { return _items.FirstOrDefault(d => d.Name == name); }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ParameterType type)
        {
            Name = name;
            Type = type;
        }
        public string Name { get; set; }
        public ParameterType Type { get; set; }
    }

    // ---------------------------------------------------------------- units

    public class Units
    {
        private readonly Dictionary<UnitType, FormatOptions> _options = new Dictionary<UnitType, FormatOptions>
        {
            { UnitType.UT_Length, new FormatOptions(DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES) },
            { UnitType.UT_Area, new FormatOptions(DisplayUnitType.DUT_SQUARE_FEET) },
            { UnitType.UT_Volume, new FormatOptions(DisplayUnitType.DUT_CUBIC_FEET) },
            { UnitType.UT_Currency, new FormatOptions(DisplayUnitType.DUT_CURRENCY) },
            { UnitType.UT_Number, new FormatOptions(DisplayUnitType.DUT_GENERAL) },
        };

        public FormatOptions GetFormatOptions(UnitType unitType)
        {
            FormatOptions o;
            return _options.TryGetValue(unitType, out o) ? o : new FormatOptions(DisplayUnitType.DUT_GENERAL);
        }

        internal void SetFormatOptions(UnitType unitType, FormatOptions options) { _options[unitType] = options; }
    }

    public class FormatOptions
    {
        public FormatOptions(DisplayUnitType displayUnits)
        {
            DisplayUnits = displayUnits;
        }
        public DisplayUnitType DisplayUnits { get; set; }

        /// <summary>
        /// Revit keeps the unit symbol as a setting of its own. Here it is derived from
        /// DisplayUnits alone, so it cannot be turned off for square feet, square metres or
        /// currency.
        /// </summary>
        public UnitSymbolType UnitSymbol
        {
            get
            {
                switch (DisplayUnits)
                {
                    case DisplayUnitType.DUT_SQUARE_FEET: return UnitSymbolType.UST_SQ_FT;
                    case DisplayUnitType.DUT_SQUARE_METERS: return UnitSymbolType.UST_M_SUP_2;
                    case DisplayUnitType.DUT_CURRENCY: return UnitSymbolType.UST_DOLLAR;
                    default: return UnitSymbolType.UST_NONE;
                }
            }
        }

        public bool CanHaveUnitSymbol() { return DisplayUnits != DisplayUnitType.DUT_GENERAL && DisplayUnits != DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES; }
    }

    public enum UnitSymbolType { UST_NONE = 0, UST_SQ_FT = 37, UST_M_SUP_2 = 40, UST_DOLLAR = 105 }

    public static class UnitUtils
    {
        /// <summary>Internal units are feet, square feet and cubic feet.</summary>
        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit)
        {
            // Any display unit that is not listed comes back unchanged. That is right for units
            // already in feet, but Revit converts every display unit by its own factor.
            switch (displayUnit)
            {
                case DisplayUnitType.DUT_METERS: return value * 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return value * 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return value * 304.8;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                case DisplayUnitType.DUT_FRACTIONAL_INCHES: return value * 12;
                case DisplayUnitType.DUT_SQUARE_METERS: return value * 0.09290304;
                case DisplayUnitType.DUT_SQUARE_INCHES: return value * 144;
                case DisplayUnitType.DUT_CUBIC_METERS: return value * 0.028316846592;
                default: return value;
            }
        }

    }

    public static class LabelUtils
    {
        public static string GetLabelFor(UnitSymbolType symbolType)
        {
            switch (symbolType)
            {
                case UnitSymbolType.UST_SQ_FT: return "SF";
                case UnitSymbolType.UST_M_SUP_2: return "m²";
                case UnitSymbolType.UST_DOLLAR: return "$";
                // Revit gives a label for every symbol type, while this stub gives an empty string
                // for any symbol not listed.
                default: return string.Empty;
            }
        }

    }
}
