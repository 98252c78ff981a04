// Stand-in for Revit's model files, not Revit's format: a project or family model is a small JSON
// file that this class reads into a Document and writes back (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    internal static class ModelFile
    {
        internal static Document Open(Application application, string fileName)
        {
            if (!File.Exists(fileName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The model file " + fileName + " does not exist.");
            JObject model = JObject.Parse(File.ReadAllText(fileName));
            bool isFamily = (bool?)model["family"] ?? false;
            string title = (string)model["title"] ?? Path.GetFileName(fileName);
            string path = model["path"] != null ? (string)model["path"] : Path.GetFullPath(fileName);
            var doc = new Document(application, title, path, isFamily);

            foreach (JProperty unit in (model["units"] as JObject ?? new JObject()).Properties())
            {
                doc.Units.SetFormatOptions((UnitType)Enum.Parse(typeof(UnitType), unit.Name),
                    new FormatOptions((DisplayUnitType)Enum.Parse(typeof(DisplayUnitType), (string)unit.Value)));
            }

            if (isFamily)
            {
                doc.FamilyCategoryId = new ElementId((int)Enum.Parse(typeof(BuiltInCategory), (string)model["category"]));
                ReadFamilyTypes(doc, model["types"] as JArray ?? new JArray());
            }
            else
            {
                ProjectInfo info = doc.AddElement(new ProjectInfo { Category = Category(doc, "OST_ProjectInformation") });
                info._name = "Project Information";
                doc.ProjectInformation = info;
                ReadParameters(info, model["projectInformation"] as JObject);
            }

            var entries = (model["elements"] as JArray ?? new JArray()).Cast<JObject>().ToList();
            var elements = new List<KeyValuePair<Element, JObject>>();
            foreach (JObject entry in entries)
            {
                string className = (string)entry["class"] ?? "Element";
                Type type = typeof(Element).Assembly.GetTypes().FirstOrDefault(t => t.Name == className && typeof(Element).IsAssignableFrom(t));
                if (type == null)
                    throw new Autodesk.Revit.Exceptions.ArgumentException("Unknown element class " + className + " in " + fileName + ".");
                var e = (Element)Activator.CreateInstance(type, true);
                e._name = (string)entry["name"] ?? string.Empty;
                e.Category = entry["category"] == null ? null : Category(doc, (string)entry["category"]);
                doc.AddElement(e, (int?)entry["id"] ?? 0);
                elements.Add(new KeyValuePair<Element, JObject>(e, entry));
            }
            foreach (KeyValuePair<Element, JObject> pair in elements)
                ReadElement(doc, pair.Key, pair.Value);

            foreach (JToken link in model["links"] as JArray ?? new JArray())
            {
                string linkPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), (string)link);
                Document linked = application.OpenDocumentFile(linkPath);
                linked.IsLinked = true;
                RevitLinkType linkType = doc.AddElement(new RevitLinkType { Category = Category(doc, "OST_RvtLinks") });
                linkType._name = linked.Title;
            }
            return doc;
        }

        private static Category Category(Document doc, string builtInName)
        {
            var id = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), builtInName);
            Category c = doc.Settings.Categories.get_Item(id);
            if (c == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The stand-in has no category " + builtInName + ".");
            return c;
        }

        private static List<ElementId> Ids(JToken token)
        {
            return (token as JArray ?? new JArray()).Select(t => new ElementId((int)t)).ToList();
        }

        private static void ReadElement(Document doc, Element e, JObject entry)
        {
            if (entry["type"] != null) e._typeId = new ElementId((int)entry["type"]);
            if (entry["level"] != null) e.LevelId = new ElementId((int)entry["level"]);
            e._materialIds = Ids(entry["materials"]);
            e._paintIds = Ids(entry["paint"]);
            foreach (JProperty p in (entry["materialAreas"] as JObject ?? new JObject()).Properties())
                e._materialAreas[int.Parse(p.Name)] = (double)p.Value;
            foreach (JProperty p in (entry["materialVolumes"] as JObject ?? new JObject()).Properties())
                e._materialVolumes[int.Parse(p.Name)] = (double)p.Value;
            ReadParameters(e, entry["parameters"] as JObject);

            var type = e as ElementType;
            if (type != null) type._familyName = (string)entry["familyName"] ?? string.Empty;
            var symbol = e as FamilySymbol;
            if (symbol != null && entry["family"] != null) symbol._familyId = new ElementId((int)entry["family"]);
            var family = e as Family;
            if (family != null)
            {
                family._categoryId = e.Category == null ? ElementId.InvalidElementId : e.Category.Id;
                family.Category = null;
                family._path = (string)entry["path"] ?? string.Empty;
            }
            var instance = e as FamilyInstance;
            if (instance != null)
            {
                instance._subComponents = Ids(entry["subcomponents"]);
                if (entry["host"] != null) instance.Host = doc.GetElement(new ElementId((int)entry["host"]));
            }
            var wall = e as Wall;
            if (wall != null)
            {
                wall._stackedMembers = Ids(entry["members"]);
                if (entry["panels"] != null || entry["mullions"] != null)
                    wall._curtainGrid = new CurtainGrid { _panels = Ids(entry["panels"]), _mullions = Ids(entry["mullions"]) };
            }
            var attributes = e as HostObjAttributes;
            if (attributes != null && (entry["layers"] != null || entry["sweeps"] != null))
            {
                attributes._structure = new CompoundStructure();
                foreach (JObject layer in entry["layers"] as JArray ?? new JArray())
                {
                    attributes._structure._layers.Add(new CompoundStructureLayer
                    {
                        MaterialId = new ElementId((int?)layer["material"] ?? -1),
                        Width = (double?)layer["width"] ?? 0,
                        Function = (MaterialFunctionAssignment)Enum.Parse(typeof(MaterialFunctionAssignment), (string)layer["function"] ?? "Structure")
                    });
                }
                foreach (JObject sweep in entry["sweeps"] as JArray ?? new JArray())
                {
                    attributes._structure._sweeps.Add(new WallSweepInfo(
                        (WallSweepType)Enum.Parse(typeof(WallSweepType), (string)sweep["kind"] ?? "Sweep"), false)
                    {
                        MaterialId = new ElementId((int?)sweep["material"] ?? -1)
                    });
                }
            }
            var material = e as Material;
            if (material != null)
            {
                material.MaterialCategory = (string)entry["materialCategory"] ?? string.Empty;
                material.MaterialClass = (string)entry["materialClass"] ?? material.MaterialCategory;
            }
            var spatial = e as SpatialElement;
            if (spatial != null)
            {
                spatial.Area = (double?)entry["area"] ?? 0;
                spatial.Number = (string)entry["number"];
            }
            var image = e as ImageType;
            if (image != null) image.SetPath((string)entry["path"]);
        }

        /// <summary>
        /// A parameter is given as its value (text, a number, true or false, or {"id": n} for an
        /// element id) or as {"value": ..., "type": ParameterType, "group": BuiltInParameterGroup,
        /// "builtIn": BuiltInParameter, "readOnly": bool, "name": the name when the key cannot be
        /// it, as for a second parameter of one name}. A name of a built-in parameter (Cost,
        /// Manufacturer, Model, URL, Mark) stands for that parameter unless "builtIn" says INVALID.
        /// </summary>
        internal static void ReadParameters(Element e, JObject parameters)
        {
            foreach (JProperty p in (parameters ?? new JObject()).Properties())
            {
                JToken value = p.Value;
                JObject spec = value as JObject;
                if (spec != null && spec["id"] == null)
                    value = spec["value"];
                else
                    spec = null;

                string name = spec != null && spec["name"] != null ? (string)spec["name"] : p.Name;
                StorageType storage;
                object raw = Value(value, out storage);
                if (spec != null && spec["storage"] != null)
                    storage = (StorageType)Enum.Parse(typeof(StorageType), (string)spec["storage"]);

                InternalDefinition builtIn = spec != null && spec["builtIn"] != null
                    ? (string)spec["builtIn"] == "INVALID" ? null : BuiltIn.Definition((BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), (string)spec["builtIn"]))
                    : BuiltIn.Named(name);
                Definition definition;
                if (builtIn != null && StorageFor(builtIn.ParameterType) == storage)
                {
                    definition = builtIn;
                }
                else
                {
                    ParameterType type = spec != null && spec["type"] != null ? (ParameterType)Enum.Parse(typeof(ParameterType), (string)spec["type"])
                        : storage == StorageType.ElementId ? (name.Contains("Material") ? ParameterType.Material : name == "Type Image" ? ParameterType.Image : ParameterType.Invalid)
                        : storage == StorageType.Double ? ParameterType.Number
                        : storage == StorageType.Integer ? ParameterType.YesNo : ParameterType.Text;
                    definition = new InternalDefinition(name, type, BuiltInParameter.INVALID);
                }
                if (spec != null && spec["group"] != null)
                {
                    if (definition is InternalDefinition && ((InternalDefinition)definition).BuiltInParameter == BuiltInParameter.INVALID)
                        definition.ParameterGroup = (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), (string)spec["group"]);
                }
                else if (definition.ParameterGroup == BuiltInParameterGroup.INVALID)
                {
                    definition.ParameterGroup = BuiltInParameterGroup.PG_IDENTITY_DATA;
                }
                Parameter parameter = e.AddParameter(definition, storage, raw);
                parameter.IsReadOnly = spec != null && ((bool?)spec["readOnly"] ?? false);
            }
        }

        private static object Value(JToken value, out StorageType storage)
        {
            if (value is JObject && value["id"] != null)
            {
                storage = StorageType.ElementId;
                return new ElementId((int)value["id"]);
            }
            switch (value == null ? JTokenType.Null : value.Type)
            {
                case JTokenType.Integer:
                case JTokenType.Float:
                    storage = StorageType.Double;
                    return (double)value;
                case JTokenType.Boolean:
                    storage = StorageType.Integer;
                    return (bool)value ? 1 : 0;
                case JTokenType.Null:
                    storage = StorageType.String;
                    return null;
                default:
                    storage = StorageType.String;
                    return (string)value;
            }
        }

        internal static StorageType StorageFor(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Material:
                case ParameterType.Image:
                case ParameterType.Invalid:
                    return StorageType.ElementId;
                case ParameterType.Number:
                case ParameterType.Length:
                case ParameterType.Area:
                case ParameterType.Volume:
                case ParameterType.Angle:
                case ParameterType.Currency:
                    return StorageType.Double;
                case ParameterType.Integer:
                case ParameterType.YesNo:
                    return StorageType.Integer;
                default:
                    return StorageType.String;
            }
        }

        internal static void CopyParameters(Element from, Element to)
        {
            to._parameters.Clear();
            foreach (Parameter p in from._parameters)
                to.AddParameter(p.Definition, p.StorageType, p.RawValue).IsReadOnly = p.IsReadOnly;
        }

        private static void ReadFamilyTypes(Document doc, JArray types)
        {
            FamilyManager manager = doc.FamilyManager;
            foreach (JObject entry in types)
            {
                var holder = new ProjectInfo();
                ReadParameters(holder, entry["parameters"] as JObject);
                var type = new FamilyType((string)entry["name"]);
                foreach (Parameter p in holder._parameters)
                {
                    if (manager.get_Parameter(p.Definition.Name) == null)
                        manager._parameters.Add(new FamilyParameter(p.Definition, p.StorageType, false));
                    type._values[p.Definition.Name] = p.RawValue;
                }
                manager._types.Add(type);
            }
            if (manager._types.Count > 0) manager.CurrentType = manager._types[0];
        }

        private static JToken Write(Definition definition, StorageType storage, object value)
        {
            JToken v = value is ElementId ? new JObject { { "id", ((ElementId)value).IntegerValue } } : value == null ? JValue.CreateNull() : JToken.FromObject(value);
            var builtIn = definition as InternalDefinition;
            return new JObject
            {
                { "value", v },
                { "type", definition.ParameterType.ToString() },
                { "storage", storage.ToString() },
                { "group", definition.ParameterGroup.ToString() },
                { "builtIn", builtIn == null ? "INVALID" : builtIn.BuiltInParameter.ToString() }
            };
        }

        internal static void Save(Document doc, string fileName)
        {
            var model = new JObject { { "title", Path.GetFileName(fileName) }, { "family", doc.IsFamilyDocument } };
            if (doc.IsFamilyDocument)
            {
                model["category"] = ((BuiltInCategory)doc.FamilyCategoryId.IntegerValue).ToString();
                var types = new JArray();
                foreach (FamilyType type in doc.FamilyManager._types)
                {
                    var parameters = new JObject();
                    foreach (FamilyParameter fp in doc.FamilyManager._parameters)
                    {
                        object value;
                        type._values.TryGetValue(fp.Definition.Name, out value);
                        parameters[fp.Definition.Name] = Write(fp.Definition, fp.StorageType, value);
                    }
                    types.Add(new JObject { { "name", type.Name }, { "parameters", parameters } });
                }
                model["types"] = types;
            }
            var elements = new JArray();
            foreach (Element e in doc._elements.Values.Where(x => !(x is ProjectInfo)))
            {
                var entry = new JObject { { "id", e.Id.IntegerValue }, { "class", e.GetType().Name }, { "name", e.Name } };
                if (e.Category != null) entry["category"] = ((BuiltInCategory)e.Category.Id.IntegerValue).ToString();
                if (e.GetTypeId().IntegerValue != -1) entry["type"] = e.GetTypeId().IntegerValue;
                var image = e as ImageType;
                if (image != null) entry["path"] = image.Path;
                var parameters = new JObject();
                foreach (Parameter p in e._parameters) parameters[p.Definition.Name] = Write(p.Definition, p.StorageType, p.RawValue);
                entry["parameters"] = parameters;
                elements.Add(entry);
            }
            model["elements"] = elements;
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(folder);
            File.WriteAllText(fileName, model.ToString(Formatting.Indented));
        }
    }
}
