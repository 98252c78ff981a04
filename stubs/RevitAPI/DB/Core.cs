// Stand-in for RevitAPI (Autodesk.Revit.DB), not Revit's own assembly: ids, elements, parameters
// and categories of the plain in-memory model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) : this((int)category) { }
        public ElementId(BuiltInParameter parameter) : this((int)parameter) { }

        public int IntegerValue { get; private set; }
        public static ElementId InvalidElementId { get { return new ElementId(-1); } }

        public bool Equals(ElementId other) { return !ReferenceEquals(other, null) && other.IntegerValue == IntegerValue; }
        public override bool Equals(object obj) { return Equals(obj as ElementId); }
        public override int GetHashCode() { return IntegerValue; }
        public override string ToString() { return IntegerValue.ToString(); }

        public static bool operator ==(ElementId a, ElementId b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }
        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; private set; }
    }

    public abstract class APIObject : IDisposable
    {
        public virtual bool IsReadOnly { get { return false; } }
        /// <summary>
        /// Does nothing here, while Revit's Dispose releases the object's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class Element : IDisposable
    {
        internal readonly List<Parameter> _parameters = new List<Parameter>();
        internal string _name = string.Empty;
        internal ElementId _typeId = ElementId.InvalidElementId;
        internal List<ElementId> _materialIds = new List<ElementId>();
        internal List<ElementId> _paintIds = new List<ElementId>();
        internal Dictionary<int, double> _materialAreas = new Dictionary<int, double>();
        internal Dictionary<int, double> _materialVolumes = new Dictionary<int, double>();

        protected Element() { }

        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }
        public Document Document { get; internal set; }
        public Category Category { get; internal set; }
        /// <summary>
        /// LevelId and OwnerViewId stay null here unless they are set. Revit gives InvalidElementId
        /// for an element without a level or an owner view.
        /// </summary>
        public ElementId LevelId { get; internal set; }
        public ElementId OwnerViewId { get; internal set; }

        /// <summary>
        /// An instance without a name of its own is called by its type's name, as in Revit.
        /// </summary>
        public virtual string Name
        {
            get
            {
                Element type = _name.Length == 0 && Document != null && !(this is ElementType) ? Document.GetElement(_typeId) : null;
                return type != null ? type.Name : _name;
            }
            set { _name = value; }
        }

        public ElementId GetTypeId() { return _typeId; }

        public ElementId ChangeTypeId(ElementId typeId)
        {
            // Unlike Revit, which throws an ArgumentException when typeId is not a type this
            // element can take, the stub takes any id, even one that names no element.
            ElementId old = _typeId;
            Document.Modify(GetType().Name + " " + Id + " \"" + Name + "\": type " + old + " -> " + typeId, () => _typeId = old);
            _typeId = typeId;
            return typeId;
        }

        public ParameterSet Parameters
        {
            get
            {
                var set = new ParameterSet();
                foreach (Parameter p in AllParameters()) set.Insert(p);
                return set;
            }
        }

        public ParameterMap ParametersMap
        {
            get
            {
                var map = new ParameterMap();
                foreach (Parameter p in AllParameters())
                    if (!map.Contains(p.Definition.Name)) map.Insert(p.Definition.Name, p);
                return map;
            }
        }

        public IList<Parameter> GetParameters(string name)
        {
            return AllParameters().Where(p => p.Definition.Name == name).ToList();
        }

        internal Parameter LookupParameter(string name) { return GetParameters(name).FirstOrDefault(); }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return AllParameters().FirstOrDefault(p => p.InternalDefinition != null && p.InternalDefinition.BuiltInParameter == parameterId);
        }

        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials)
        {
            return new List<ElementId>(returnPaintMaterials ? _paintIds : _materialIds);
        }

        public double GetMaterialArea(ElementId materialId, bool usePaintMaterial)
        {
            if (usePaintMaterial && !_paintIds.Contains(materialId)) return 0;
            double area;
            return _materialAreas.TryGetValue(materialId.IntegerValue, out area) ? area : 0;
        }

        public double GetMaterialVolume(ElementId materialId)
        {
            double volume;
            return _materialVolumes.TryGetValue(materialId.IntegerValue, out volume) ? volume : 0;
        }

        /// <summary>
        /// Always a box with both corners at the origin, where Revit gives the element's extents,
        /// or null for an element without geometry.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) { return new BoundingBoxXYZ(); }

        public void Dispose() { }

        /// <summary>
        /// The element's own parameters, then those bound to its category through the project's
        /// parameter bindings, then the computed built-in ones.
        /// </summary>
        internal virtual IEnumerable<Parameter> AllParameters()
        {
            foreach (Parameter p in _parameters) yield return p;
            if (Document != null)
                foreach (Parameter p in Document.ParameterBindings.BoundParameters(this)) yield return p;
        }

        internal Parameter AddParameter(Definition definition, StorageType storage, object value)
        {
            var p = new Parameter(this, definition, storage, value);
            _parameters.Add(p);
            return p;
        }

        public override string ToString() { return GetType().Name + " " + Id + " " + Name; }
    }

    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ() { Min = new XYZ(); Max = new XYZ(); }
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static XYZ operator +(XYZ a, XYZ b) { return new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
    }

    public class Parameter
    {
        private object _value;

        internal Parameter(Element element, Definition definition, StorageType storageType, object value)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            _value = value;
        }

        public Element Element { get; private set; }
        public Definition Definition { get; private set; }
        public StorageType StorageType { get; private set; }
        public bool IsReadOnly { get; internal set; }
        internal InternalDefinition InternalDefinition { get { return Definition as InternalDefinition; } }

        public bool HasValue
        {
            get { return _value != null && !(_value is string && StorageType != StorageType.String); }
        }

        public string AsString() { return StorageType == StorageType.String ? (string)_value : null; }
        public double AsDouble() { return StorageType == StorageType.Double && _value != null ? (double)_value : 0; }

        public ElementId AsElementId()
        {
            return StorageType == StorageType.ElementId && _value != null ? (ElementId)_value : ElementId.InvalidElementId;
        }

        /// <summary>
        /// The value as Revit shows it: text as it is, numbers with two decimals, an element id as the
        /// element's name.
        /// </summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.String: return (string)_value;
                // Revit formats a Double by the document's unit settings, with its unit symbol.
                // This stub gives the raw internal value with two decimals, so 10 feet shows as
                // "10.00".
                case StorageType.Double: return _value == null ? null : ((double)_value).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                case StorageType.Integer: return _value == null ? null : _value.ToString();
                case StorageType.ElementId:
                    Element e = _value == null ? null : Element.Document.GetElement((ElementId)_value);
                    return e == null ? null : e.Name;
            }
            return null;
        }

        public bool Set(string value) { return SetValue(StorageType.String, value); }
        public bool Set(double value) { return SetValue(StorageType.Double, value); }
        public bool Set(ElementId value) { return SetValue(StorageType.ElementId, value); }

        private bool SetValue(StorageType storage, object value)
        {
            // A value of another storage type is not taken.
            if (storage != StorageType)
                return false;
            if (IsReadOnly)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only.");
            object old = _value;
            Element.Document.Modify(Element.GetType().Name + " " + Element.Id + " \"" + Element.Name + "\": " + Definition.Name + " = " + (value ?? "(none)"),
                () => _value = old);
            _value = value;
            return true;
        }

        internal object RawValue { get { return _value; } }

        /// <summary>Sets the value as a family load does, past the read-only flag.</summary>
        internal void SetRaw(object value)
        {
            object old = _value;
            Element.Document.Modify(Element.GetType().Name + " " + Element.Id + " \"" + Element.Name + "\": " + Definition.Name + " = " + (value ?? "(none)"),
                () => _value = old);
            _value = value;
        }
    }

    public abstract class Definition
    {
        protected Definition(string name, ParameterType parameterType)
        {
            Name = name;
            ParameterType = parameterType;
            ParameterGroup = BuiltInParameterGroup.INVALID;
        }

        public string Name { get; private set; }
        public ParameterType ParameterType { get; private set; }
        public BuiltInParameterGroup ParameterGroup { get; internal set; }
        internal ElementId Id { get; set; }
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, ParameterType parameterType, BuiltInParameter builtInParameter)
            : base(name, parameterType)
        {
            BuiltInParameter = builtInParameter;
            Id = new ElementId((int)builtInParameter);
        }

        public BuiltInParameter BuiltInParameter { get; private set; }
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ParameterType parameterType, Guid guid)
            : base(name, parameterType)
        {
            GUID = guid;
        }

        public Guid GUID { get; private set; }
    }

    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> _items = new List<Parameter>();
        public bool Insert(Parameter item) { _items.Add(item); return true; }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class ParameterMap : IEnumerable
    {
        private readonly Dictionary<string, Parameter> _items = new Dictionary<string, Parameter>();
        public void Insert(string key, Parameter item) { _items[key] = item; }
        public bool Contains(string key) { return _items.ContainsKey(key); }
        public Parameter this[string key] { get { return _items[key]; } }
        public IEnumerator GetEnumerator() { return _items.Values.GetEnumerator(); }
    }

    public class Category
    {
        internal Category(BuiltInCategory builtIn, string name, CategoryType type)
        {
            Id = new ElementId((int)builtIn);
            Name = name;
            CategoryType = type;
        }

        public ElementId Id { get; private set; }
        public string Name { get; private set; }
        public CategoryType CategoryType { get; private set; }
    }

    public class Categories : IEnumerable
    {
        private readonly List<Category> _items;

        internal Categories(List<Category> items) { _items = items; }

        // Revit's API offers the item both as an indexer and as get_Item, as the add-in uses both.
        [System.Runtime.CompilerServices.IndexerName("Item_")]
        public Category this[BuiltInCategory categoryId] { get { return get_Item(categoryId); } }
        public Category get_Item(BuiltInCategory categoryId) { return _items.FirstOrDefault(c => c.Id.IntegerValue == (int)categoryId); }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class CategorySet : IEnumerable
    {
        private readonly List<Category> _items = new List<Category>();

        public bool Insert(Category item)
        {
            if (item == null || Contains(item)) return false;
            _items.Add(item);
            return true;
        }
        public bool Contains(Category item) { return _items.Any(c => c.Id.Equals(item.Id)); }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class ElementSet : IEnumerable
    {
        private readonly List<Element> _items = new List<Element>();
        public bool Insert(Element item) { _items.Add(item); return true; }
        public int Size { get { return _items.Count; } }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class Settings
    {
        internal Settings(Categories categories) { Categories = categories; }
        public Categories Categories { get; private set; }
    }
}
