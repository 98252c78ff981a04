/*
 * Static helpers for a Revit add-in, holding the shared state that its search windows and export
 * steps rely on. On first use, the static constructor reads search URL templates from this
 * assembly's config file. The helpers fall into groups: fixed parameter names, element, material,
 * parameter and family queries, URI building from category names, edits to family documents and
 * schedules, and a WPF window builder. Data export runs through SendPostData or SavePostdata,
 * which gather elements, build export data and then save it or write it to JSON. The window
 * closing handlers call SendPostData. One of them uses the command data stored in _commandData by
 * CreateBrowserWindow, so a window must be created before its handler can run.
 */
#region Namespaces

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RalmeNo.Dialogs;
using RalmeNo.Export;
using MelnoRo.DataAccess;
using MelnoRo.Logging;
using RalmeNo.BrowserHelper;
using Binding = Autodesk.Revit.DB.Binding;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using File = System.IO.File;
using LogicalOrFilter = Autodesk.Revit.DB.LogicalOrFilter;
using Path = System.IO.Path;
using Rectangle = System.Drawing.Rectangle;
using Selection = Autodesk.Revit.UI.Selection;
using Shapes = System.Windows.Shapes;
using MessageBoxResult = System.Windows.MessageBoxResult;
using System.Windows.Controls;
using MelnoRo.DataAccess.DataTransferObjects;
using MessageBox = System.Windows.Forms.MessageBox;
using Point = Autodesk.Revit.DB.Point;
using System.Windows.Media.Converters;
using Autodesk.Revit.DB.Architecture;
using System.Diagnostics.Eventing;


#endregion

namespace RalmeNo.Utilities
{
    internal static class AlviRo
    {
        #region Data member

        /// <summary>
        /// Subfolder name placed between the project folder and the family name by
        /// CreateDefaultFamilyDocFolder; a project folder P and family F give P/Families/F.
        /// </summary>
        private const string FamiliesFolder = "Families";
        /// <summary>
        /// Search URL templates. Where a template has {0}, string.Format fills it: the
        /// category-based callers pass a hyphenated category name from GetKnownCategory, and
        /// CreateExternalSearchUrl passes an escaped search term. The static constructor may
        /// replace every one of these except BimSearchURL_Dev.
        /// </summary>
        internal static string SweetsSearchUrl = "http://products.example/library/guide/revit/product-categories/Category-{0}";
        internal static string SweetsSearchBoxUrl = "http://products.example/library/guide/revit/product-categories/{0}";
        internal static string SweetsPostdataUrl = "http://tagging.products.example/library/guide/revit/product-categories/{0}";
        internal static string SweetsPostdataDefaultUrl = " http://tagging.products.example/library/guide/revit/product-categories/Doors";
        internal static string SweetsCatalogUrl = "http://products.example/SearchResults/Internal/Category-{0}/Content/Catalog";
        internal static string SweetsConstructionUrl = "http://products.example/library/guide/revit/product-categories/Category-{0}";
        internal static string BimSearchURL = "http://products.example/SearchResults/Internal/Category-{0}/Content/BIM";
        internal static string BimSearchURL_Dev = "http://products.example/SearchResults/Internal/Category-{0}/Content/BIM";
        internal static string SweetsHelpUrl = "http://products.example/apps/Revit";
        internal static string CadSearchURL = "http://products.example/SearchResults/Internal/Category-{0}/Content/CAD";
        internal static string SpecsSearchURL = "http://products.example/SearchResults/Internal/Category-{0}/Content/Specs";
        internal static string GalleriesSearchURL = "http://products.example/SearchResults/Internal/Category-{0}/Content/Galleries";
        internal static string GreenSearchURL = "http://products.example/SearchResults/Internal/Category-{0}/Content/Green";
        internal static string CeuSearchURL = "http://products.example/SearchResults/Internal/Category-{0}/Content/CEU";
        /// <summary>
        /// Set by CreateBrowserWindow and read by sweetsBrowser_Closing, which gets only the window
        /// as sender. It holds only the latest command data, so each browser window's closing
        /// handler uses whatever the most recent CreateBrowserWindow call stored.
        /// </summary>
        internal static ExternalCommandData _commandData;

        #endregion

        #region Constructor
        /// <summary>
        /// Runs once, before the class is first used. The configuration it opens belongs to this
        /// assembly's file path, not to the host executable. For each known key, a non-empty value
        /// replaces the compiled default, and a missing or blank key keeps it. Any exception while
        /// opening or reading is swallowed and leaves the remaining fields at their defaults, so a
        /// missing or broken config doesn't stop the class from loading.
        /// </summary>
        static AlviRo()
        {
            //Override the predefined search urls from the assembly configuration
            
            Configuration machineConfig = null;
            string machineConfigLocation = Assembly.GetExecutingAssembly().Location;
            try
            {
                // When given a path, OpenExeConfiguration opens that path with .config appended,
                // so the file read is the add-in DLL's name plus .config, placed beside it.
                machineConfig = ConfigurationManager.OpenExeConfiguration(machineConfigLocation);
                if (machineConfig != null)
                {
                    // GetAppSetting returns string.Empty for both an absent key and a blank value,
                    // so this single IsNullOrEmpty test is what decides whether the default
                    // survives.
                    string sweetUrlStr = GetAppSetting(machineConfig, "SweetsSearchUrl");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        SweetsSearchUrl = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "SweetsSearchBoxUrl");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        SweetsSearchBoxUrl = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "SweetsPostdataUrl");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        SweetsPostdataUrl = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "SweetsPostdataDefaultUrl");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        SweetsPostdataDefaultUrl = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "SweetsCatalogUrl");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        SweetsCatalogUrl = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "SweetsConstructionUrl");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        SweetsConstructionUrl = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "BimSearchURL");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        BimSearchURL = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "SweetsHelpUrl");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        SweetsHelpUrl = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "CadSearchURL");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        CadSearchURL = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "SpecsSearchURL");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        SpecsSearchURL = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "GalleriesSearchURL");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        GalleriesSearchURL = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "GreenSearchURL");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        GreenSearchURL = sweetUrlStr;

                    sweetUrlStr = GetAppSetting(machineConfig, "CeuSearchURL");
                    if (!string.IsNullOrEmpty(sweetUrlStr))
                        CeuSearchURL = sweetUrlStr;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Settings[key] yields null for an absent key. That case and a present key with an empty
        /// value both map to string.Empty, so callers test one condition. config must not be null,
        /// since AppSettings is read without a check.
        /// </summary>
        internal static string GetAppSetting(Configuration config, string key)
        {
            KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            if (element != null)
            {
                string value = element.Value;
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
            return string.Empty;
        }

        #endregion

        #region Properties

        #region Sweet/Revit companion parameters

        /// <summary>
        /// These strings are parameter names, not values; element lookups such as GetParameter
        /// search by them. ProductUrl drives HasSweetUrlParam, HasSweetUrlValue and
        /// GetSweetUrlValue, and ClearProductTagProperties blanks the parameters named by the six
        /// Product* properties.
        /// </summary>
        internal static string ProductUrl
        {
            get { return "Product Page URL"; }
        }

        internal static string ProductImageUrl
        {
            get { return "Product Image URL"; }
        }

        internal static string ProductCost
        {
            get { return "Cost"; }
        }

        internal static string ProductManufacturer
        {
            get { return "Manufacturer"; }
        }

        internal static string ProductAssemblyCode
        {
            get { return "Assembly Code"; }
        }

        internal static string ProductModel
        {
            get { return "Model"; }
        }

        internal static string OmniClassNumber
        {
            get { return "OmniClass Number"; }
        }

        internal static string OmniClassTitle
        {
            get { return "OmniClass Title"; }
        }

        /// <summary>
        /// The image parameter name cleared in two ways: by ClearTypeImagePropertyInFamilyDoc as a
        /// family parameter inside the family document, and by ClearTypeImagePropInSysFamily as an
        /// element parameter.
        /// </summary>
        internal static string TypeImage
        {
            get { return "Type Image"; }
        }

        #endregion
      


        #region Material - Sweet/Revit companion parameters

        /// <summary>
        /// MaterialManufacturer, MaterialModel and MaterialCost return the same text as
        /// ProductManufacturer, ProductModel and ProductCost, so a lookup through either property
        /// finds the same parameter on an element.
        /// </summary>
        internal static string MaterialManufacturer
        {
            get { return "Manufacturer"; }
        }

        internal static string MaterialModel
        {
            get { return "Model"; }
        }

        internal static string MaterialCost
        {
            get { return "Cost"; }
        }

        internal static string MaterialURL
        {
            get { return "URL"; }
        }



        #endregion

        #region Custom Material - Sweet/Revit companion parameters

        /// <summary>
        /// The custom material names repeat the Product* texts; ProjectBudget is the only name in
        /// this group with no counterpart in the groups above.
        /// </summary>
        internal static string CustMaterialSrcProdPageUrl
        {
            get { return "Product Page URL"; }
        }

        internal static string CustMaterialSrcProdImageUrl
        {
            get { return "Product Image URL"; }
        }

        internal static string CustMaterialCost
        {
            get { return "Cost"; }
        }

        internal static string CustMaterialManufacturer
        {
            get { return "Manufacturer"; }
        }

        internal static string CustMaterialAssemblyCode
        {
            get { return "Assembly Code"; }
        }

        internal static string CustMaterialModel
        {
            get { return "Model"; }
        }

        internal static string ProjectBudget
        {
            get { return "Project Budget"; }
        }

        #endregion

        #endregion

        #region Methods - General queries



        /// <summary>
        /// Exact, case-sensitive match against a fixed list of category display names; "walls" or
        /// "Wall" return false. A null string matches no case and reaches default, so it also
        /// returns false. CreateSweetUri uses this as its gate before building a catalog URI.
        /// </summary>
        internal static bool IsKnownCategory(this string catName)
        {
            switch (catName)
            {
                case "Walls":
                case "Stacked Walls":
                case "Curtain Panels":
                case "Curtain Wall Mullions":
                case "Floors":
                case "Ceilings":
                case "Roofs":
                case "Furniture":
                case "Doors":
                case "Windows":
                case "Casework":
                case "Plumbing Fixtures":
                case "Lighting Fixtures":
                case "Electrical Fixtures":
                case "Furniture Systems":
                case "Specialty Equipment":
                case "Generic Models":
                case "Mechanical Equipment":
                case "Electrical Equipment":
                case "Wires":
                case "Telephone Devices":
                case "Ducts":
                case "Duct Accessories":
                case "Duct Fittings":
                case "Air Terminals":
                case "Flex Ducts":
                case "Pipes":
                case "Flex Pipes":
                case "Pipe Fittings":
                case "Pipe Accessories":
                case "Security Devices":
                case "Communication Devices":
                case "Data Devices":
                case "Fire Alarm Devices":
                case "Sprinklers":
                case "Rooms":
                case "Stairs":
                case "Railings":
                case "Lighting Devices":
                case "Cable Trays":
                case "Structural Columns":
                case "Structural Framing":
                case "Columns":
                case "Site":
                case "Parking":
                case "Roof Soffits":
                case "Gutters":
                case "Fascias":
                case "Slab Edges":
                    return true;
                default:
                    return false;

            }
        }

        /// <summary>
        /// Turns a category name into the form put into the URL templates by replacing each space
        /// with a hyphen: "Plumbing Fixtures" becomes "Plumbing-Fixtures". It does not check
        /// IsKnownCategory, and null or empty input gives string.Empty.
        /// </summary>
        internal static string GetKnownCategory(this string catName)
        {
            if (string.IsNullOrEmpty(catName))
                return string.Empty;
            return catName.Replace(' ', '-');
        }

        /// <summary>
        /// Build a filter that passes family instances and the supported system family elements.
        /// </summary>
        internal static LogicalOrFilter GetSweetLogicalOrFilter()
        {
            // The returned filter passes an element that matches any one of these classes. It is
            // narrower than IsSupportedSystemFamily: curtain panels, mullions and most type
            // classes are absent, while StairsType, CableTrayType and HostedSweepType are present.
            // SpatialElement brings in rooms along with areas and spaces.
            IList<ElementFilter> elementFilters = new List<ElementFilter>();

            elementFilters.Add(new ElementClassFilter(typeof(FamilyInstance)));
            elementFilters.Add(new ElementClassFilter(typeof(Wall)));
            elementFilters.Add(new ElementClassFilter(typeof(Floor)));
            elementFilters.Add(new ElementClassFilter(typeof(Ceiling)));
            elementFilters.Add(new ElementClassFilter(typeof(RoofBase)));
            elementFilters.Add(new ElementClassFilter(typeof(Wire)));
            elementFilters.Add(new ElementClassFilter(typeof(Duct)));
            elementFilters.Add(new ElementClassFilter(typeof(FlexDuct)));
            elementFilters.Add(new ElementClassFilter(typeof(Pipe)));
            elementFilters.Add(new ElementClassFilter(typeof(FlexPipe)));
            elementFilters.Add(new ElementClassFilter(typeof(SpatialElement)));
            elementFilters.Add(new ElementClassFilter(typeof(Stairs)));
            elementFilters.Add(new ElementClassFilter(typeof(StairsType)));
            elementFilters.Add(new ElementClassFilter(typeof(Railing)));
            elementFilters.Add(new ElementClassFilter(typeof(CableTray)));
            elementFilters.Add(new ElementClassFilter(typeof(CableTrayType)));
            elementFilters.Add(new ElementClassFilter(typeof(HostedSweep)));
            elementFilters.Add(new ElementClassFilter(typeof(HostedSweepType)));

            return new LogicalOrFilter(elementFilters);
        }

        /// <summary>
        /// Check if the element is one of the supported system families or their types.
        /// </summary>
        /// <param name="element">Revit Element.</param>
        /// <returns></returns>
        internal static bool IsSupportedSystemFamily(this Element element)
        {
            // A chain of type tests in which each instance class is paired with its type class, so
            // a wall and its WallType both pass. A null element matches none of the is tests and
            // yields false.
            return element is Wall ||
                element is WallType ||
                element is Floor ||
                element is FloorType ||
                element is Ceiling ||
                element is CeilingType ||
                element is RoofBase ||
                element is RoofType ||
                element is Wire ||
                element is WireType ||
                element is Duct ||
                element is DuctType ||
                element is FlexDuct ||
                element is FlexDuctType ||
                element is Pipe ||
                element is PipeType ||
                element is FlexPipe ||
                element is FlexPipeType ||
                element is Autodesk.Revit.DB.Panel ||
                element is PanelType ||
                element is Mullion ||
                element is MullionType ||
                element is Stairs ||
                element is StairsType ||
                element is Railing ||
                element is RailingType ||
                element is CableTray ||
                element is CableTrayType ||
                element is HostedSweep ||
                element is HostedSweepType;
        }

        /// <summary>
        /// Get the ids of the family instances whose category type is Annotation.
        /// </summary>
        /// <param name="doc"></param>
        internal static List<ElementId> GetExcludingElements(Document doc)
        {
            List<ElementId> elementIds = new List<ElementId>();

            // Every FamilyInstance in the document is collected first, then filtered by the
            // category type of its Category below. The result is an empty list when the document
            // has no annotation instances.
            List<Element> famInstances = (from Element e in new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                                          select e).ToList();

            foreach (Element element in famInstances)
            {
                if (element.Category.CategoryType == CategoryType.Annotation)
                {
                    elementIds.Add(element.Id);
                }
            }
            return elementIds;
        }

        /// <summary>
        /// Generic utility method to find the element by Name from the given family(Type)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="targetType"></param>
        /// <param name="targetName"></param>
        /// <returns></returns>
        internal static Element FindElementByName(this Document doc, Type targetType,string targetName)
        {
            // Returns the first element of targetType whose Name equals targetName exactly,
            // case-sensitively, or null when none does. targetType must be a class that
            // FilteredElementCollector.OfClass accepts.
            return  new FilteredElementCollector(doc).OfClass(targetType).FirstOrDefault(e => e.Name.Equals(targetName));
        }

        #endregion

        #region Methods - Wall, Floor, etc...

        #region Material

        /// <summary>
        /// Get the Material Id or Paint Id associated with the given element.
        /// </summary>
        /// <param name="element">Revit Element.</param>
        /// <returns>Material Id or Paint Id</returns>
        internal static ElementId GetMaterialId(Element element)
        {
            // A null element gives null rather than an id, the same value returned below when the
            // element has no usable Material parameter.
            if (element == null)
                return null;

            ElementId materialId = null;

            // Material parameter exists for Wall(s), Floor(s), Ceiling(s), Roof(s), and Mechanical flex duct(s).
            string parameterName = "Material";
            // GetParameter returns the first parameter named Material. If that parameter is
            // missing or stores something other than an element id, materialId stays null, so
            // callers can't tell those two cases apart from the result.
            Parameter param = GetParameter(element, parameterName);
            if (param != null && param.StorageType == StorageType.ElementId)
            {
                materialId = param.AsElementId();
            }

            return materialId;
        }
        
        /// <summary>
        /// Merges three sources without duplicates: the element's own non-paint material ids, the
        /// ids held in material-typed parameters on the element, and those on its type. An element
        /// with no type (an invalid type id) contributes only the first two.
        /// </summary>
        internal static ICollection<ElementId> GetMaterialIds(this Element element)
        {
            // A null element gives a new empty list rather than null, so callers can enumerate the
            // result directly.
            if (element == null)
                return new List<ElementId>();

            var doc = element.Document;
            // With a bool argument, this call binds to Revit's own Element.GetMaterialIds instance
            // method rather than back to this extension, because a matching instance method wins
            // over an extension method. false asks for non-paint materials.
            ICollection<ElementId> matIds = element.GetMaterialIds(false);
            ICollection<ElementId> materials = GetMaterialsFromParameters(element);
            // Where is evaluated lazily, so each Contains check also sees ids added earlier in
            // this same loop. For example, parameter ids B, B, A merged into element ids A add B
            // once and give A, B.
            foreach (ElementId id in materials.Where(id => !matIds.Contains(id)))
            {
                matIds.Add(id);
            }
            // Type-level material parameters are merged last, after the element's own ids and its
            // instance parameters, using the same duplicate check. An element with an invalid type
            // id skips this step.
            var typeId = element.GetTypeId();
            if (typeId != null && typeId != ElementId.InvalidElementId)
            {
                var elementType = doc.GetElement(typeId);
                if (elementType != null)
                {
                    ICollection<ElementId> typeMaterials = GetMaterialsFromParameters(elementType);
                    foreach (ElementId id in typeMaterials.Where(id => !matIds.Contains(id)))
                    {
                        matIds.Add(id);
                    }
                }
            }
            return matIds;
        }

        /// <summary>
        /// Paint materials are gathered from every non-type element that shares this element's
        /// category and has an equal Name, not only from this element. The element must have a
        /// category, since its Id is read without a check.
        /// </summary>
        internal static ICollection<ElementId> GetMaterialsAsPaintIdsFromAllElements(this Element element)
        {
            if (element == null)
                return new List<ElementId>();

            var doc = element.Document;
            // Name is compared with Equals, so the match is exact and case-sensitive; the given
            // element itself passes this filter whenever it is not an element type.
            List<Element> elements= new FilteredElementCollector(doc).OfCategoryId(element.Category.Id).WhereElementIsNotElementType().Where(elem=> elem.Name.Equals(element.Name)).ToList();

            List<ElementId> matIds = new List<ElementId>();

            ICollection<ElementId> elemMatIds;
            foreach (Element elem in elements)
            {
                // true asks Revit for paint materials only. The nested loop keeps first-seen order
                // and drops ids already in matIds through List.Contains.
                elemMatIds= elem.GetMaterialIds(true);
                foreach(ElementId tempId in elemMatIds)
                {
                    if(!matIds.Contains(tempId))
                    {
                        matIds.Add(tempId);

                    }



                }
                
            }

            return matIds;
        }
        /// <summary>
        /// The single-element counterpart of the method above: only this element's painted
        /// materials, with no type or parameter sources and no search of other elements.
        /// </summary>
        internal static ICollection<ElementId> GetMaterialsAsPaintIds(Element element)
        {
            if (element == null)
                return new List<ElementId>();

            return element.GetMaterialIds(true);
        }

        /// <summary>
        /// Returns the material from the parameters on the element.
        /// </summary>
        internal static ICollection<ElementId> GetMaterialsFromParameters(Element element)
        {
            // Keeps each parameter whose definition type is Material and that has a value, in the
            // order element.Parameters yields them. Duplicates are kept here, and GetMaterialIds
            // removes them when it merges the results.
            List<ElementId> materials = new List<ElementId>();
            if (element == null)
                return materials;

            foreach (Parameter param in element.Parameters)
            {
                if (param.Definition.ParameterType == ParameterType.Material && param.HasValue)
                {
                    materials.Add(param.AsElementId());
                }
            }

            return materials;
        }

        /// <summary>
        /// Return the Material category.
        /// </summary>
        /// <param name="material">Revit API material object.</param>
        /// <returns>Material category.</returns>
        internal static string GetMaterialCategory(this Material material)
        {
            // A null material gives string.Empty rather than null, so callers can compare the
            // result without a null check.
            string materialCategory = string.Empty;

            if (material == null) return materialCategory;

            // Reading material category.
            materialCategory = material.MaterialCategory;

            return materialCategory;
        }
        #endregion

        #region methods - Parameter
        /// <summary>
        /// Get the string type parameter value.
        /// </summary>
        /// <param name="element">Revit element.</param>
        /// <param name="propName">Property name to read.</param>
        /// <returns>parameter value.</returns>
        internal static string GetElementStrParamValue(this Element element, string propName)
        {
            // The result is string.Empty when element or propName is empty, or when
            // GetParameterStr finds no text parameter with a non-empty value; otherwise it is that
            // parameter's text.
            string propValue = string.Empty;

            if (element == null || string.IsNullOrEmpty(propName))
                return propValue;

            Parameter param = GetParameterStr(element, propName);

            if (param != null && param.HasValue &&
                !string.IsNullOrEmpty(param.AsString()))
                propValue = param.AsString();

            return propValue;
        }
        /// <summary>
        /// Get the string type parameter instance.
        /// </summary>
        /// <param name="element">Revit element.</param>
        /// <param name="paramName">Property name to read.</param>
        /// <returns>parameter value.</returns>
        internal static Parameter GetParameterStr(Element element, string paramName)
        {
            Parameter parameter = null;

            if (element == null || string.IsNullOrEmpty(paramName))
                return parameter;

            // Unlike GetParameter, this skips parameters that hold no value, are not text, or are
            // blank. With two parameters of the same name, the first empty and the second filled,
            // it returns the second, and it returns null when none qualifies.
            IList<Parameter> parameters = element.GetParameters(paramName);

            foreach (Parameter param in parameters)
            {
                if (param.HasValue && param.StorageType == StorageType.String && 
                    !string.IsNullOrEmpty(param.AsString()))
                {
                    parameter = param;
                    break;
                }
            }

            return parameter;
        }

        /// <summary>
        /// Get the first available Parameter that has the parameter name specified from the element.
        /// </summary>
        /// <param name="element">Element to find the parameter.</param>
        /// <param name="paramName">Parameter Name to be passed.</param>
        /// <returns>Parameter that has the given parameter name.</returns>
        internal static Parameter GetParameter(this Element element, string paramName)
        {
            // The name filter in FirstOrDefault repeats what element.GetParameters already
            // matched, so when several parameters share the name, the first in Revit's returned
            // order wins, whatever its storage type or value. A null element or empty name gives
            // null.
            Parameter parameter = null;

            if (element == null || string.IsNullOrEmpty(paramName))
                return parameter;

            // Obtains the first element it comes across with the specified parameter name.
            parameter =
                element.GetParameters(paramName).FirstOrDefault(p => p.Definition.Name == paramName);

            return parameter;
        }

        /// <summary>
        /// Get the list of Parameters that has the parameter name specified from the element.
        /// </summary>
        /// <param name="element">Element to find the parameter.</param>
        /// <param name="paramName">Parameter Name to be passed.</param>
        /// <returns>List of Parameters</returns>
        internal static List<Parameter> GetParameters(this Element element, string paramName)
        {
            // element.GetParameters here binds to Revit's instance method, so this wrapper doesn't
            // recurse. It only adds the null and empty-name guard and copies the result into a
            // List; an element without the name gives an empty list.
            List<Parameter> parameters = new List<Parameter>();

            if (element == null || string.IsNullOrEmpty(paramName))
                return parameters;

            // Obtains the collection of parameter that has the specified name.
            parameters = element.GetParameters(paramName).ToList();

            return parameters;
        }

        /// <summary>
        /// Get the parameter that has the parameter name & Built In ParameterGroup specified from the element.
        /// </summary>
        /// <param name="element">Element to find the parameter.</param>
        /// <param name="bltInParamGroup">Group which the parameter belongs to.</param>
        /// <param name="paramName">Parameter Name to be passed.</param>
        /// <returns>parameter that bleongs to the given parameter group and has the parameter name in the given element.</returns>
        internal static Parameter GetParameter(this Element element, BuiltInParameterGroup bltInParamGroup, string paramName)
        {
            // Chooses by group only when the name is ambiguous. A null element or empty name gives
            // null without any lookup.
            Parameter parameter = null;

            if (element == null || string.IsNullOrEmpty(paramName))
                return parameter;

            // Retrieves all the parameters that has the given name from the given element..
            IList<Parameter> parameters = element.GetParameters(paramName);

            // Retrieve the one and only parameter if it exist for the given name.
            if (parameters.Count == 1)
            {
                // A single match is returned without checking its group, so bltInParamGroup only
                // matters when several parameters share the name.
                parameter = parameters[0];
            }
            else
            {
                // Custom shard parameter definition
                InternalDefinition definition;

                // Check if the given parameter matches with the given parameter group name.
                foreach (Parameter param in parameters)
                {
                    // Only a non-built-in parameter, one whose BuiltInParameter is INVALID, in the
                    // requested group is accepted. For example, a shared parameter named
                    // Manufacturer in the given group wins over the built-in Manufacturer. With no
                    // qualifying match, or no parameter of that name at all, parameter stays null.
                    definition = param.Definition as InternalDefinition;

                    if (definition != null && definition.BuiltInParameter == BuiltInParameter.INVALID &&
                        definition.ParameterGroup == bltInParamGroup)
                    {
                        parameter = param;
                        break;
                    }
                }
            }
            return parameter;
        }

        /// <summary>
        /// Get the list of parameters that has the parameter name & Built In ParameterGroup specified from the element.
        /// </summary>
        /// <param name="element">Element to find the parameter.</param>
        /// <param name="bltInParamGroup">Group which the parameter belongs to.</param>
        /// <param name="paramName">Parameter Name to be passed.</param>
        /// <returns>parameter list that bleongs to the given parameter group and has the parameter name in the given element.</returns>
        internal static List<Parameter> GetParameters(this Element element, BuiltInParameterGroup bltInParamGroup, string paramName)
        {
            // Unlike the single-result overload, built-in parameters are not excluded here, and
            // even a lone match is checked against the group, so a lone parameter in another group
            // gives an empty list.
            List<Parameter> parameters = new List<Parameter>();

            if (element == null || string.IsNullOrEmpty(paramName))
                return parameters;

            // Retrieve all the parameters from the element that has the given Parameter Name.
            List<Parameter> allEleParams = element.GetParameters(paramName).ToList();

            // Custom shared parameter definition.
            InternalDefinition definition;

            // Check if the given parameter matches with the given Parameter Group Name
            foreach (Parameter param in allEleParams)
            {
                definition = param.Definition as InternalDefinition;

                if (definition != null && definition.ParameterGroup == bltInParamGroup)
                {
                    parameters.Add(param);
                }
            }

            return parameters;
        }
        #endregion
        #region methods - Post data
        /// <summary>
        /// Convert revit model items into export data and send to Sweets server.
        /// </summary>
        /// <param name="doc">current document</param>
        internal static void SendPostData(UIDocument doc)
        {
            // The steps run in order: elements are gathered and converted, project data and meta
            // are attached, and only then does SaveProject receive the complete object. Failures
            // in these steps are logged and shown in a dialog, not rethrown, so the closing
            // handlers that call this do not receive them.
            if (doc == null)
                return;

            // The wait cursor is set before the try and restored in finally, on success and on
            // failure alike.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                List<Element> elements = ExportHelper.GetElementsFromDocument(doc.Document);
                ExportData exportData = ExportHelper.ConvertElementsToExportData(elements);

                exportData.ProjectData = ExportHelper.GetProjectDataFromDocument(doc.Document);
                exportData.Meta = ExportHelper.GetMetaDataFromDocument(doc.Document);
                ExportHelper.SaveProject(exportData);
            }
            catch (Exception ex)
            {
                MelnoRo.Logging.Logger.LogException("Exception in AlviRo.SendPostData", ex);
                TaskDialog.Show("Error in Updating project data", ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Save the project items in revit file to a JSON file. 
        /// </summary>
        /// <param name="doc">current document</param>
        internal static void SavePostdata(UIDocument doc)
        {
            if (doc == null)
                return;

            try
            {
                // The data gathering matches SendPostData, but here the built project is
                // serialized to JSON and written to a file the user picks, instead of being passed
                // to SaveProject.
                Cursor.Current = Cursors.WaitCursor;
                List<Element> elements = ExportHelper.GetElementsFromDocument(doc.Document);
                ExportData exportData = ExportHelper.ConvertElementsToExportData(elements);

                exportData.ProjectData = ExportHelper.GetProjectDataFromDocument(doc.Document);
                exportData.Meta = ExportHelper.GetMetaDataFromDocument(doc.Document);
                ProjectBuilder projectBuilder = new ProjectBuilder(exportData);
                var project = projectBuilder.BuildProject();
                var json = new RESTClient().SerializeToJSON(project);
                // An empty serialization result ends the method with a message before any dialog
                // opens; the finally block still resets the cursor.
                if (string.IsNullOrEmpty(json))
                {
                    string msgText = "There is no content to be saved into json file.";
                    TaskDialog.Show("No Element to be processed", msgText);
                    return;
                }

                // The save dialog proposes Postdata.json in the user's Documents folder and asks
                // before overwriting. Nothing is written if the user cancels or the chosen name is
                // empty.
                System.Windows.Forms.SaveFileDialog saveFileDlg = new SaveFileDialog();

                saveFileDlg.FileName = "Postdata";
                saveFileDlg.DefaultExt = ".json";
                saveFileDlg.Filter = "(*.json)|*.json|All Files (*.*)|*.*";
                saveFileDlg.Title = "Select JSON Output File";
                saveFileDlg.InitialDirectory =
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDlg.OverwritePrompt = true;
                saveFileDlg.RestoreDirectory = true;
                if (saveFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string filepath = saveFileDlg.FileName;
                    if (!string.IsNullOrEmpty(filepath))
                        File.WriteAllText(filepath, json);
                }
            }
            catch (Exception ex)
            {
                MelnoRo.Logging.Logger.LogException("Exception in AlviRo.SavePostdata", ex);
                TaskDialog.Show("Error in saving project data", ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        #endregion

        #region Creating Sweet url
        /// <summary>
        /// Returns null unless categoryName is one of the names IsKnownCategory lists. For example,
        /// "Duct Fittings" becomes "Duct-Fittings" and fills the {0} of SweetsCatalogUrl. A
        /// configured template that is not a valid absolute URI makes the Uri constructor throw.
        /// </summary>
        internal static Uri CreateSweetUri(string categoryName)
        {
            Uri siteUri = null;

            if ((!string.IsNullOrEmpty(categoryName)) && (IsKnownCategory(categoryName)))
            {
                string katName = GetKnownCategory(categoryName);
                siteUri = new Uri(string.Format(SweetsCatalogUrl, katName));
            }
            return siteUri;
        }

        /// <summary>
        /// string.Empty comes back both for a null element and for an element with no category, so
        /// callers can pass the result straight to IsKnownCategory or GetKnownCategory.
        /// </summary>
        internal static string GetCategoryName(this Element selElement)
        {
            string name = string.Empty;

            if (selElement != null && selElement.Category != null)
                name = selElement.Category.Name;

            return name;
        }
        #endregion

        /// <summary>
        /// There are three outcomes. With no search term, the result is the home URL, or null if
        /// that is empty too. With a term and a base template, the result is the escaped term
        /// formatted into the template. With a term but no template, the result falls back to the
        /// home URL.
        /// </summary>
        internal static Uri CreateExternalSearchUrl(string searchBaseUrl, string homeUrl, string searchParam)
        {
            Uri siteUri = null;

            //If there is null search parameter, just open the home Url page.
            if (string.IsNullOrEmpty(searchParam))
            {
                if (!string.IsNullOrEmpty(homeUrl))
                    siteUri = new Uri(homeUrl);
            }
            else
            {
                // The term is percent-escaped before formatting, so "oak door" becomes
                // "oak%20door" in the template's {0}.
                if (!string.IsNullOrEmpty(searchBaseUrl))
                {
                    //if search param includes non-UTF8 character, then escapine is required.
                    string escapedParam = Uri.EscapeDataString(searchParam);

                    if (!string.IsNullOrEmpty(escapedParam))
                        siteUri = new Uri(string.Format(searchBaseUrl, escapedParam));
                }
                else
                {
                    if (!string.IsNullOrEmpty(homeUrl))
                        siteUri = new Uri(homeUrl);
                }

            }
            return siteUri;
        }
        #region methods - Product TAG
        /// <summary>
        /// Check if a Sweet URL property is included in the input element.
        /// </summary>
        /// <param name="element">Revit element.</param>
        /// <returns>if Product URL property is included in the element.</returns>
        internal static bool HasSweetUrlParam(this Element element)
        {
            // Returns true as soon as a parameter with the ProductUrl name exists, even when it is
            // empty or not text; HasSweetUrlValue is the stricter test.
            if (element == null)
                return false;

            Parameter param = GetParameter(element, ProductUrl);

            if (param != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Check if the Sweet URL property has a non null value or not.
        /// </summary>
        /// <param name="element">revit element.</param>
        /// <returns>true if the Product URL property has non null value.</returns>
        internal static bool HasSweetUrlValue(this Element element)
        {
            // Only the first parameter with that name is examined. AsString gives null for a
            // non-text parameter, which fails the test the same way an empty value does.
            if (element == null)
                return false;

            //Get the first available Product Page URL Parameter from the given element.
            Parameter param = GetParameter(element, ProductUrl);

            //Case #1 - Parameter exist
            if (param != null && param.HasValue && !string.IsNullOrEmpty(param.AsString()))
                return true;
            //Case #2 - Parameter is null
            else
                return false;
        }

        /// <summary>
        /// Get the Sweet URL property value.
        /// </summary>
        /// <param name="element">Revit element.</param>
        /// <returns>Sweet URL value.</returns>
        internal static string GetSweetUrlValue(this Element element)
        {
            // This goes through GetParameterStr, which scans every same-named parameter for
            // non-empty text. It can therefore return a value in a case where HasSweetUrlValue,
            // checking only the first parameter, returns false.
            return GetElementStrParamValue(element, ProductUrl);
        }
        #endregion

        /// <summary>
        /// Create a WPF ImageSource from a given embedded PNG file
        /// </summary>
        /// <param name="embeddedPath"></param>
        /// <returns></returns>
        internal static ImageSource PngImageSource(string embeddedPath)
        {
            // embeddedPath is a manifest resource name in this assembly, not a file path. An
            // unknown name gives a null stream and the method returns null; otherwise only the
            // first decoded frame is returned.
            Assembly imageAssembly = Assembly.GetExecutingAssembly();

            Stream imageResource = imageAssembly.GetManifestResourceStream(
                embeddedPath);

            if (imageResource != null)
            {
                PngBitmapDecoder decoder =
                    new PngBitmapDecoder(
                        imageResource,
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.Default);

                return decoder.Frames[0];
            }
            return null;
        }

        /// <summary>
        /// This method returns BMP image based on embedded resource path.
        /// </summary>
        /// <param name="embeddedPath">Embedded resources path</param>
        /// <returns>Bitmap Image</returns>
        internal static ImageSource BmpImageSource(string embeddedPath)
        {
            // Same steps as PngImageSource but with the BMP decoder. The decoder is chosen by the
            // method, not by the content, so the resource must hold BMP data.
            Assembly imageAssembly = Assembly.GetExecutingAssembly();

            Stream imageResource = imageAssembly.GetManifestResourceStream(
                embeddedPath);

            if (imageResource != null)
            {
                BmpBitmapDecoder decoder =
                    new BmpBitmapDecoder(
                        imageResource,
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.Default);

                return decoder.Frames[0];
            }
            return null;
        }

        /// <summary>
        /// This method returns JPG image based on embedded resource path.
        /// </summary>
        /// <param name="embeddedPath">Embedded resources path</param>
        /// <returns>JPEG Image</returns>
        internal static ImageSource JpgImageSource(string embeddedPath)
        {
            // Same steps again with the JPEG decoder; a missing resource gives null, and only the
            // first frame is used.
            Assembly imageAssembly = Assembly.GetExecutingAssembly();

            Stream imageResource = imageAssembly.GetManifestResourceStream(
                embeddedPath);

            if (imageResource != null)
            {
                JpegBitmapDecoder decoder =
                    new JpegBitmapDecoder(
                        imageResource,
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.Default);

                return decoder.Frames[0];
            }

            return null;
        }

        /// <summary>
        /// Get the FormatOptions value for a specific unit type.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="unitType">unit type</param>
        /// <returns>format option</returns>
        internal static FormatOptions GetUnitsFormatOptions(this Document doc, UnitType unitType)
        {
            // A null document, or a document whose GetUnits returns null, gives null instead of
            // format options; callers must check for that.
            if (doc == null)
                return null;

            FormatOptions formatOption = null;

            Units docUnits = doc.GetUnits();
            if (docUnits != null)
                formatOption = docUnits.GetFormatOptions(unitType);

            return formatOption;
        }
        /// <summary>
        /// Check if a project parameter is already added to the file.
        /// </summary>
        internal static bool HasProjectParameter(Document doc, string name)
        {
            // Walks every definition bound in the document and stops at the first exact,
            // case-sensitive name match. Instance and type bindings count alike, and only the name
            // is compared, so a different parameter with the same name also returns true.
            bool exist = false;

            BindingMap map = doc.ParameterBindings;
            DefinitionBindingMapIterator it = map.ForwardIterator();
            // Reset puts the iterator before the first entry, so the first MoveNext lands on it.
            it.Reset();
            while (it.MoveNext())
            {
                Definition definition = it.Key;
                if (definition != null && definition.Name == name)
                {
                    exist = true;
                    break;
                }
            }
            return exist;
        }
        /// <summary>
        /// Add a new shared parameter
        /// </summary>
        /// <param name="app">Autodesk.Revit.ApplicationServices.Application</param>
        /// <param name="name">The name for the parameter</param>
        /// <param name="type">The parameter type</param>
        /// <param name="visible">Parameter visibility property</param>
        /// <param name="cats">List containing applicable categories</param>
        /// <param name="group">The parameter group for the parameter</param>
        /// <param name="inst">true/false to show the parameter as an instance parameter</param>
        internal static void CreateProjectParameter(Autodesk.Revit.ApplicationServices.Application app,
            string name, ParameterType type, bool visible, CategorySet cats,
            BuiltInParameterGroup group, bool inst)
        {
            //Get existing shared parameter name from the app
            string strOriginalSharedParamFile = app.SharedParametersFilename;
            //Create a temporary shared parameter file
            string strTempSharedParamFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            // The file must exist before it is assigned as the shared parameter file, so it is
            // created and closed at once.
            using (File.Create(strTempSharedParamFile))
            {

            }

            //Set the temporary shared parameter file as the top prior to create the temporary definition.
            app.SharedParametersFilename = strTempSharedParamFile;
            //Create a sharedParameter option
            ExternalDefinitionCreationOptions defOption
                = new ExternalDefinitionCreationOptions(name, type);

            //use the shared parameter file 
            //Create a definition and insert into the temporary shared parameter file.
            Definition def = app.OpenSharedParameterFile().Groups.Create(name).Definitions.Create(defOption) as ExternalDefinition;

            //Restore the original shared parameter to the top.
            app.SharedParametersFilename = strOriginalSharedParamFile;
            //Delete the temporary Shared parameter file. 
            File.Delete(strTempSharedParamFile);

            // At this point the definition has been created in a temporary shared parameter file,
            // in a group with the same name as the parameter. The application's shared parameter
            // file name has been set back to the original and the temporary file deleted. A type
            // binding is built first and replaced below by an instance binding when inst is true.
            Binding binding = app.Create.NewTypeBinding(cats);

            if (inst)
            {
                binding = app.Create.NewInstanceBinding(cats);
            }

            //bind definition with categories
            BindingMap map = new UIApplication(app).ActiveUIDocument.Document.ParameterBindings;
            // The binding goes into the active UI document of the application, not a document
            // passed in. Insert changes that document, so the caller must have a transaction open
            // on it. cats lists the categories that receive the parameter, and group places it
            // among the parameter groups.
            map.Insert(def, binding, group);

        }
        /// <summary>
        /// Update the fields of the existing view schedules that match the given categories.
        /// </summary>
        /// <param name="doc"></param>
         internal static List<ViewSchedule> GetExistingViewSchedules(Document doc, ObservableCollection<CategoryNameList> lCategoryNameList, List<string> GetSchNameofNotupdated, SortedDictionary<string, BuiltInCategory> dictCatBuiltInCat)
        {
            // All the work below happens inside one transaction named Viewschedule, which is
            // committed at the end. The caller must not have another transaction open on doc when
            // calling this.
            Transaction trans = new Transaction(doc, "Viewschedule");
            trans.Start();

            if (doc == null)
                return null;

                      
            IList<SchedulableField> allSch = null;

            // Every schedule in the document is examined; which ones are changed depends on the
            // name tests below.
            IList<Element> ViewScheduleElements =
               new FilteredElementCollector(doc)
               .OfClass(typeof(ViewSchedule))
               .ToElements();

                    List<ViewSchedule> viewSchedules= new List<ViewSchedule>();
            foreach (ViewSchedule vs in ViewScheduleElements)
            {
                    // key is the schedule's own name when it appears in GetSchNameofNotupdated,
                    // otherwise null. Only schedules with a null key get their fields rebuilt.
                    string key = GetSchNameofNotupdated.Where(p => p == vs.Name).FirstOrDefault();
                    // A schedule is touched only when some key of dictCatBuiltInCat occurs inside
                    // its name, which is a substring test: a key Doors matches a schedule named
                    // Doors Schedule.
                    IEnumerable<KeyValuePair<string, BuiltInCategory>> dictSelCat2 = dictCatBuiltInCat.Where(p => vs.Name.Contains(p.Key));
                if (dictSelCat2 != null && dictSelCat2.Count() > 0)
                {
                    if (key == null)
                    {
                        // The schedulable fields are read before ClearFields and reused by every
                        // pass below. The passes then append fields in a fixed order: Mark, Family
                        // and Type, Manufacturer, Model, Cost, Count.
                        allSch = vs.Definition.GetSchedulableFields();

                        string viewschName = vs.ViewName;
                        vs.Definition.ClearFields();

                        foreach (SchedulableField sf in allSch)
                        {
                            // In each pass the inner loop only acts on selected categories. A
                            // matching field is added once, and break leaves the category loop. A
                            // non-matching field adds the schedule to viewSchedules again. With no
                            // category selected, nothing is added and the schedule is left with
                            // its fields cleared.
                            foreach (CategoryNameList setClass in lCategoryNameList)
                            {
                                if (setClass.IsSelectedName == true)
                                {
                                    string param_name = sf.GetName(doc);
                                    string str_param_id = sf.ParameterId.ToString();
                                    // Documentfamilyname,Documentname and count from the default fields
                                    if (param_name == "Mark")
                                    {
                                        // Every field named Mark clears the definition before its
                                        // id is tested. After this pass the definition holds at
                                        // most the built-in Mark field, and only if no other field
                                        // named Mark follows it in the schedulable list.
                                        vs.Definition.ClearFields();
                                        // Ids are compared as text: ElementId.ToString gives the
                                        // integer value, which is matched against the
                                        // BuiltInParameter value cast to int and turned into a
                                        // string.
                                        if (str_param_id == ((int)BuiltInParameter.ALL_MODEL_MARK).ToString())
                                        {
                                            vs.Definition.AddField(sf);
                                            break;
                                        }


                                    }
                                    viewSchedules.Add(vs);
                                }
                            }
                        }
                        //Revit Type
                        foreach (SchedulableField sf in allSch)
                        {
                            foreach (CategoryNameList setClass in lCategoryNameList)
                            {
                                if (setClass.IsSelectedName == true)
                                {
                                    string param_name = sf.GetName(doc);
                                    string str_param_id = sf.ParameterId.ToString();
                                    // Documentfamilyname,Documentname and count from the default fields
                                    if (param_name == "Family and Type" && str_param_id == ((int)BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM).ToString())
                                    {
                                        // Family and Type is also made the first sort/group field,
                                        // so the schedule's rows group by family and type.
                                        ScheduleField sfield = vs.Definition.AddField(sf);
                                        ScheduleSortGroupField sortGroupField = new ScheduleSortGroupField(sfield.FieldId);
                                        vs.Definition.AddSortGroupField(sortGroupField);
                                        break;

                                    }
                                    viewSchedules.Add(vs);
                                }
                            }
                        }


                        //Manufacturer
                        foreach (SchedulableField sf in allSch)
                        {
                            foreach (CategoryNameList setClass in lCategoryNameList)
                            {
                                if (setClass.IsSelectedName == true)
                                {
                                    string param_name = sf.GetName(doc);
                                    string str_param_id = sf.ParameterId.ToString();
                                    // Documentfamilyname,Documentname and count from the default fields
                                    if (param_name == "Manufacturer" && str_param_id == ((int)BuiltInParameter.ALL_MODEL_MANUFACTURER).ToString())
                                    {
                                        // Manufacturer becomes a second sort/group level, after
                                        // Family and Type.
                                        ScheduleField sfield = vs.Definition.AddField(sf);
                                        ScheduleSortGroupField sortGroupField = new ScheduleSortGroupField(sfield.FieldId);
                                        vs.Definition.AddSortGroupField(sortGroupField);
                                        break;

                                    }
                                    viewSchedules.Add(vs);
                                }
                            }
                        }

                        //Model
                        foreach (SchedulableField sf in allSch)
                        {
                            foreach (CategoryNameList setClass in lCategoryNameList)
                            {
                                if (setClass.IsSelectedName == true)
                                {
                                    string param_name = sf.GetName(doc);
                                    string str_param_id = sf.ParameterId.ToString();
                                    // Documentfamilyname,Documentname and count from the default fields
                                    if (param_name == "Model" && str_param_id == ((int)BuiltInParameter.ALL_MODEL_MODEL).ToString())
                                    {
                                        // Model is added as a plain column, with no sorting and no
                                        // totals.
                                        vs.Definition.AddField(sf);
                                        break;

                                    }
                                    viewSchedules.Add(vs);
                                }
                            }
                        }


                        //Cost
                        foreach (SchedulableField sf in allSch)
                        {
                            foreach (CategoryNameList setClass in lCategoryNameList)
                            {
                                if (setClass.IsSelectedName == true)
                                {
                                    string param_name = sf.GetName(doc);
                                    string str_param_id = sf.ParameterId.ToString();
                                    // Documentfamilyname,Documentname and count from the default fields
                                    if (param_name == "Cost" && str_param_id == ((int)BuiltInParameter.ALL_MODEL_COST).ToString())
                                    {
                                        // HasTotals makes the Cost column show sums in the total
                                        // rows.
                                        ScheduleField sfield = vs.Definition.AddField(sf);
                                        sfield.HasTotals = true;
                                        break;

                                    }
                                    viewSchedules.Add(vs);
                                }
                            }
                        }

                        //Count
                        foreach (SchedulableField sf in allSch)
                        {
                            foreach (CategoryNameList setClass in lCategoryNameList)
                            {
                                if (setClass.IsSelectedName == true)
                                {
                                    string param_name = sf.GetName(doc);
                                    string str_param_id = sf.ParameterId.ToString();
                                    // Documentfamilyname,Documentname and count from the default fields
                                    if (param_name == "Count" && str_param_id == "-1152353")
                                    {
                                        // Count is picked by its name plus a fixed id text, and
                                        // gets totals the same way Cost does.
                                        ScheduleField sfdCount = vs.Definition.AddField(sf);
                                        sfdCount.HasTotals = true;
                                        break;

                                    }
                                    viewSchedules.Add(vs);
                                }
                            }
                        }
                    }


                    // These settings apply to every schedule whose name matched a key, including
                    // those listed in GetSchNameofNotupdated whose fields were left alone. They
                    // give grouped rows rather than one row per element, a grand total row with
                    // count and title, and elements from linked files.
                    vs.Definition.IsItemized = false;
                    vs.Definition.ShowGrandTotal = true;
                    vs.Definition.ShowGrandTotalCount = true;
                    vs.Definition.ShowGrandTotalTitle = true;
                    vs.Definition.IncludeLinkedFiles = true;
                }
            }

            trans.Commit();

            // The loops above add a schedule once per field and category; each is returned once.
            return viewSchedules.Distinct().ToList();
            
        }
            
        /// <summary>
        /// Get a Dictionary of all existing images and the path to the image file in the Revit document
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetImageInfo(Document doc)
        {
            // Keys are image element names. When several images share a name, the first one met
            // keeps its path and the later ones are ignored. The value is the text of the Loaded
            // from file parameter, or empty when the element has no such parameter.
            Dictionary<string, string> images = new Dictionary<string, string>();

            List<Element> imageElements = (from Element element in new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_RasterImages) select element).ToList();

            foreach (Element e in imageElements)
            {
                string imageName = e.Name;
                string path = String.Empty;

                Parameter param = GetParameter(e, "Loaded from file");
                if (param != null)
                    path = param.AsString();

                if (!images.Keys.Contains(imageName))
                    images[imageName] = path;
            }
            return images;
        }

        /// <summary>
        /// Create the modeless browser view window.
        /// </summary>
        /// <param name="commandData">External command data</param>
        /// <param name="famInst">Element whose category is searched</param>
        /// <param name="Url">Search url format with the category placeholder</param>
        /// <returns></returns>
        internal static Window CreateBrowserWindow(ExternalCommandData commandData, Element famInst,string Url)
        {
            // famInst must have a category. Its name is hyphenated by GetKnownCategory and put
            // into Url's {0}. The result is empty only for an empty category name, and then no
            // window is made. Unlike CreateSweetUri, the name is not checked against
            // IsKnownCategory.
            string knownCatName = GetKnownCategory(famInst.Category.Name);
           
            if (string.IsNullOrEmpty(knownCatName))
                return null;
            // The command data is stored here because sweetsBrowser_Closing receives only the
            // window and needs it to reach the active document.
            _commandData = commandData;
            Process curProcess = Process.GetCurrentProcess();

            //Construct the sweet search Url for the current family.
            Uri siteUri = new Uri(string.Format(Url, knownCatName));

            // The height starts from the virtual screen height. For example, a virtual screen 1440
            // high gives 1000, and one 900 high gives 750.
            double maxHeight = SystemParameters.VirtualScreenHeight;
            //Revit allows maximum of 1000 for dialog height
            if (maxHeight > 1000)
                maxHeight = 1000;
            else
                maxHeight = maxHeight - 150;

            // The window is returned without being shown, so the caller decides whether to show it
            // modelessly. MinHeight takes the computed value, while SizeToContent stays Manual.
            Window browserWindow = new Window
            {
                Name = "SweetsBrowser",
                Content = new BrowserView(commandData.Application.ActiveUIDocument, famInst, siteUri,string.Empty),
                Title = "Sweets App ",
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                WindowStyle = WindowStyle.SingleBorderWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                MinHeight = maxHeight,
                SizeToContent = SizeToContent.Manual
            };

            WindowInteropHelper browserInteropHelper = new WindowInteropHelper(browserWindow);

            // The owner is Revit's main window handle, so the WPF window is tied to Revit's window
            // rather than standing alone in the taskbar.
            browserInteropHelper.Owner = curProcess.MainWindowHandle;

            // The Closing hook may export post data when the user closes the browser window.
            browserWindow.Closing += new System.ComponentModel.CancelEventHandler(sweetsBrowser_Closing);
            return browserWindow;
        }
      
        #region Event Handlers

        /// <summary>
        /// Post data is sent unless DialogResult was set to true; an unset DialogResult counts the
        /// same as false. The document used is whatever is active in Revit through the stored
        /// _commandData when the window closes.
        /// </summary>
        private static void sweetsBrowser_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Window sweetWindow = sender as Window;

            if (sweetWindow != null)
            {
                // If the url is not saved, send the postdata.
                if (!sweetWindow.DialogResult.HasValue || !(bool)sweetWindow.DialogResult)
                    SendPostData(_commandData.Application.ActiveUIDocument);
            }
        }

        #endregion

     
        /// <summary>
        /// Link types are matched to open documents by comparing Document.Title with the link
        /// type's Name, so a link whose document is not open in the session adds nothing. The
        /// top-level call returns linked documents only. Nested calls return the shared list with
        /// the host still in it, and the top call removes the host at the end.
        /// </summary>
        internal static List<Document> GetLinkedDocuments(Document doc, List<Document> docs = null)
        {
            FilteredElementCollector filtColl = new FilteredElementCollector(doc);

            IList<Element> linkList =
               filtColl.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(RevitLinkType)).ToElements();


            // One list is shared down the recursion, so a model that several links nest, or a
            // cycle of links, is gathered once. It starts with the host, which is left out.
            bool isHost = docs == null;
            if (isHost)
                docs = new List<Document> { doc };

            foreach (Element e in linkList)
            {
                RevitLinkType rlt = e as RevitLinkType;



                foreach (Document d in doc.Application.Documents)
                {
                    // The Contains check means each document is added only once. The recursion then
                    // gathers that document's own links into the same list.
                    if (d.Title.Equals(rlt.Name) && !docs.Contains(d))
                    {
                        docs.Add(d);
                        GetLinkedDocuments(d, docs);
                    }
                }
            }

            if (isHost)
                docs.Remove(doc);
            return docs;
        }

        #region methods - Sweet/revit TAG

        /// <summary>
        /// Blanks each of the six product parameters that exist on the element by setting empty
        /// text, and skips the missing ones. No transaction is opened here, so the caller must have
        /// one open on the element's document.
        /// </summary>
        internal static void ClearProductTagProperties(Element element)
        {
            if (element == null)
                return;

            Parameter param = GetParameter(element, ProductUrl);
            if (param != null)
                param.Set(string.Empty);

            param = GetParameter(element, ProductImageUrl);
            if (param != null)
                param.Set(string.Empty);

            param = GetParameter(element, ProductCost);
            if (param != null)
                param.Set(string.Empty);

            param = GetParameter(element, ProductManufacturer);
            if (param != null)
                param.Set(string.Empty);

            param = GetParameter(element, ProductAssemblyCode);
            if (param != null)
                param.Set(string.Empty);

            param = GetParameter(element, ProductModel);
            if (param != null)
                param.Set(string.Empty);
        }

        /// <summary>
        /// Clears the Type Image value for famSymbol's type inside its family document, then saves
        /// the family and loads it back into the project. famInst supplies only the project
        /// document. Errors from any step are caught and shown in a dialog.
        /// </summary>
        internal static void ClearTypeImagePropertyInFamilyDoc(FamilySymbol famSymbol, FamilyInstance famInst)
        {
            if (famInst == null)
                return;

            try
            {
                // An unsaved project has an empty PathName; FileInfo then throws, and the catch
                // below reports the error.
                Document currentDoc = famInst.Document;
                //Refresh the file object in case the file being edited.
                FileInfo fInfo = new FileInfo(currentDoc.PathName);

                string strDirectoryName = fInfo.DirectoryName;

                Family family = famSymbol.Family;

                // EditFamily opens a separate family document, which this method closes itself,
                // either in the no-access branch or after reloading.
                Document familyDoc = currentDoc.EditFamily(family);

                string targetPath = string.Empty;

                // A family that was never saved has no path. In that case a Families/<family name>
                // folder under the project folder is prepared and the family document's title is
                // used as the file name: project folder P, family F and title T give
                // P/Families/F/T.
                if (string.IsNullOrEmpty(familyDoc.PathName))
                {
                    string folderPath = CreateDefaultFamilyDocFolder(strDirectoryName, family.Name);
                    // CreateDefaultFamilyDocFolder returns empty only when the project folder or
                    // family name is empty, so that is the case this message is shown for.
                    if (string.IsNullOrEmpty(folderPath))
                    {
                        TaskDialog.Show("No write access", "You do not have write access to the project file folder.");
                        familyDoc.Close(false);
                        return;
                    }
                    targetPath = Path.Combine(folderPath, familyDoc.Title);

                }
                else
                {
                    targetPath = familyDoc.PathName;
                }
                string famType = famSymbol.Name;
                SaveAsOptions saveOption = new SaveAsOptions();
                saveOption.OverwriteExistingFile = true;

                if (familyDoc != null)
                {
                    FamilyManager famManager = familyDoc.FamilyManager;

                    using (Autodesk.Revit.DB.Transaction tran = new Transaction(familyDoc, "UpdateTypeImage"))
                    {
                        tran.Start();

                        //Set a new or existing type
                        FamilyType thisNewFamType = null;

                        // The type whose name matches the project symbol is made current so the
                        // parameter change applies to it. When the family document has no such
                        // type, one is created with that name.
                        FamilyType familyType =
                            famManager.Types.Cast<FamilyType>().FirstOrDefault(ftype => ftype.Name == famType);

                        if (familyType != null)
                        {
                            famManager.CurrentType = familyType;
                        }
                        else
                        {
                            thisNewFamType = famManager.NewType(famType);
                        }
                        // Setting the Type Image family parameter to InvalidElementId removes the
                        // image. A family without that parameter is still saved and reloaded,
                        // unchanged.
                        FamilyParameter assocFamPara =
                            famManager.GetParameters().FirstOrDefault(p => p.Definition.Name == TypeImage);

                        if (assocFamPara != null)
                        {
                            famManager.Set(assocFamPara, ElementId.InvalidElementId);
                        }
                        tran.Commit();
                    }


                    saveOption.OverwriteExistingFile = true;
                    // The family is saved over the target path with overwrite on, then loaded back
                    // into the project through FamilyOption before its document is closed.
                    familyDoc.SaveAs(targetPath, saveOption);

                    //reload
                    familyDoc.LoadFamily(currentDoc, new RalmeNo.BrowserHelper.FamilyOption(true));
                    familyDoc.Close(false);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Sweets App - Error in adding image file info to the family document file", ex.Message);
            }

        }

        /// <summary>
        /// Returns project/Families/family even when the folder is not created, whether because the
        /// project folder is read-only or because creation failed. The result therefore doesn't
        /// show whether the folder exists. It is empty only when either input is empty.
        /// </summary>
        internal static string CreateDefaultFamilyDocFolder(this string projectFileFolder, string familyName)
        {
            string targetFolder = string.Empty;

            if (!string.IsNullOrEmpty(projectFileFolder) && !string.IsNullOrEmpty(familyName))
            {
                targetFolder = Path.Combine(projectFileFolder, FamiliesFolder, familyName);
                DirectoryInfo dInfo = new DirectoryInfo(projectFileFolder);

                // Write access is judged only from the ReadOnly attribute of the project folder,
                // before any attempt to create the subfolder.
                bool hasWriteAccess = ((dInfo.Attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly);

                if (!Directory.Exists(targetFolder))
                {
                    if (hasWriteAccess)
                    {
                        try
                        {
                            Directory.CreateDirectory(targetFolder);

                        }
                        catch (Exception crtFolderEx)
                        {
                            TaskDialog.Show("Sweets App - Family doc folder creation failed", crtFolderEx.Message);
                        }
                    }
                }
            }

            return targetFolder;
        }

        /// <summary>
        /// Opens and commits its own transaction, so no other transaction may be open on the
        /// document. A missing or read-only Type Image parameter is left as it is, and the
        /// transaction still commits. Any exception rolls back and is rethrown to the caller.
        /// </summary>
        internal static void ClearTypeImagePropInSysFamily(Element element)
        {
            if (element == null)
                return;

            Document doc = element.Document;

            using (Autodesk.Revit.DB.Transaction tran = new Transaction(doc, "UpdateTypeImage"))
            {
                tran.Start();
                try
                {
                    Parameter param = GetParameter(element, TypeImage);
                    if (param != null && !param.IsReadOnly)
                        param.Set(ElementId.InvalidElementId);

                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.RollBack();
                    throw;
                }
            }

        }

        /// <summary>
        /// Adds a type named familyTypeName to the instance's family by editing the family
        /// document, then saves it and reloads it into the project. A name that already exists only
        /// produces a message.
        /// </summary>
        internal static void CreateNewTypeForFamilyInstance(FamilyInstance famInst, string familyTypeName)
        {
            if (famInst == null)
                return;

            Document currentDoc = famInst.Document;
            Family family = famInst.Symbol.Family;
            Document familyDoc = currentDoc.EditFamily(family);
            string targetPath = familyDoc.PathName;
            FamilyType newFamilyType = null;
            FamilyManager famManager = familyDoc.FamilyManager;
            using (Transaction tran = new Transaction(familyDoc, "CreateNewType"))
            {
                tran.Start();
                FamilyType familyType =
                    famManager.Types.Cast<FamilyType>().FirstOrDefault(ftype => ftype.Name == familyTypeName);

                // A name already present leaves newFamilyType null, which sends control to the
                // message branch below.
                if (familyType == null)
                    newFamilyType = famManager.NewType(familyTypeName);

                tran.Commit();
            }
            if (newFamilyType != null)
            {
                //save and reload
                SaveAsOptions saveOption = new SaveAsOptions();
                saveOption.OverwriteExistingFile = true;
                // The family is saved over its own document path with overwrite on, then reloaded
                // into the project so the new type appears there.
                familyDoc.SaveAs(targetPath, saveOption);

                familyDoc.LoadFamily(currentDoc, new RalmeNo.BrowserHelper.FamilyOption(true));
            }
            else
            {
                string msgText = string.Format("Family Type, {0} already exists. Please specify different type name.", familyTypeName);
                TaskDialog.Show("Family Type exists", msgText);
            }
            // The family document is closed without saving in both branches; in the success branch
            // it was already saved above.
            familyDoc.Close(false);
        }
        #endregion
        #region query Families
        /// <summary>
        /// Get the list of Family from the given family document.
        /// This method internally call the GetFamilyCategoryId method and find the families that has the same category.
        /// </summary>
        /// <param name="family">family document</param>
        /// <returns></returns>
        internal static List<Element> GetFamiliesInCategory(this Family family)
        {
            // Returns every Family in the same document whose FamilyCategoryId equals this
            // family's, the given family included. A null family gives an empty list.
            List<Element> elements = new List<Element>();

            if (family == null)
                return elements;

            ElementId catId = GetFamilyCategoryId(family);

            Document doc = family.Document;

            IList<Element> fams = (from Element e in new FilteredElementCollector(doc).OfClass(typeof(Family))

                                   select e).ToList();

            foreach (Family fam in fams)
            {
                ElementId tempCatId = GetFamilyCategoryId(fam);
                if (tempCatId.Equals(catId))
                {
                    elements.Add(fam);
                }
            }

            return elements;
        }

        /// <summary>
        /// Get the Element Id of the Family Category
        /// </summary>
        /// <param name="family">Revit Family Object</param>
        /// <returns></returns>
        private static ElementId GetFamilyCategoryId(Family family)
        {
            // A null family maps to InvalidElementId instead of throwing, so comparisons in
            // GetFamiliesInCategory still work.
            if (family == null)
                return ElementId.InvalidElementId;

            ElementId catId = family.FamilyCategoryId;

            return catId;
        }
        /// <summary>
        /// Get the FamilySymbols from the family
        /// </summary>
        /// <param name="family">Revit family object</param>
        /// <returns>List of associated family symbols</returns>
        internal static List<FamilySymbol> GetFamilySymbols(this Family family)
        {
            // The category filter narrows the collector first. The family id check then keeps only
            // this family's symbols, since other families in the same category have symbols too.
            List<FamilySymbol> famSyms = new List<FamilySymbol>();

            if (family == null)
                return famSyms;

            Document doc = family.Document;

            List<Element> allSyms =
                new FilteredElementCollector(doc)
                    .OfCategoryId(family.FamilyCategoryId)
                    .OfClass(typeof(FamilySymbol))
                    .ToElements().ToList();

            foreach (Element e in allSyms)
            {
                FamilySymbol famSym = e as FamilySymbol;
                if (famSym != null && famSym.Family.Id.Equals(family.Id))
                    famSyms.Add(famSym);
            }

            return famSyms;
        }
        /// <summary>
        /// Get the FamilySymbol that has a given name in the given family.
        /// </summary>
        /// <param name="family">target family</param>
        /// <param name="typeName">type name to find</param>
        /// <returns>FamilySymbol found</returns>
        internal static FamilySymbol GetFamilySymbol(Family family, string typeName)
        {
            FamilySymbol famSyms = null;

            if (family == null || string.IsNullOrEmpty(typeName))
                return famSyms;

            // The loop doesn't stop at a match, so if two symbols shared typeName the last one
            // would be returned. Names are compared exactly and case-sensitively, and no match
            // gives null.
            List<FamilySymbol> allFamSyms = GetFamilySymbols(family);

            foreach (FamilySymbol sym in allFamSyms)
            {
                if (sym.Name == typeName)
                {
                    famSyms = sym;
                }
            }


            return famSyms;
        }
        /// <summary>
        /// Get the list of SystemFamily elements in the given SystemFamily (Type)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static List<Element> GetSysFamElementsInType<T>(this T type) where T : ElementType
        {
            // Only elements deriving from HostObject are scanned, and those whose type id equals
            // this type's, compared by integer value, are kept. A null type gives an empty list.
            List<Element> eles = new List<Element>();

            if (type == null)
                return eles;

            Document doc = type.Document;
            List<Element> allEles =
                new FilteredElementCollector(doc).OfClass(typeof(HostObject))
                    .Where(e => e.GetTypeId().IntegerValue == type.Id.IntegerValue).ToList();

            return allEles;
        }

        /// <summary>
        /// Get the list of elements within the given FamilySymbol
        /// </summary>
        /// <param name="famSym"></param>
        /// <returns></returns>
        internal static List<Element> GetFamilyInstanceInType(this FamilySymbol famSym)
        {
            if (famSym == null)
                return new List<Element>();

            Document doc = famSym.Document;
            List<Element> allEles = new List<Element>();
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            // FamilyInstanceFilter passes only instances of this exact symbol, not instances of
            // other types in the same family.
            FamilyInstanceFilter fi = new FamilyInstanceFilter(doc, famSym.Id);

            collector.WherePasses(fi);

            allEles = collector.ToList();

            return allEles;
        }

        /// <summary>
        /// Get the list of family instances whose FamilySymbol has the given name
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="famSymName"></param>
        /// <returns></returns>
        internal static List<Autodesk.Revit.DB.FamilyInstance> GetFamilyInstanceInType(this Document doc, string famSymName)
        {
            // Matches on the symbol name alone, so instances of different families whose types
            // share that name are all returned.
            if ((doc == null) || (string.IsNullOrEmpty(famSymName)))
                return new List<FamilyInstance>();
            
            IEnumerable<FamilyInstance> allFamInstList =
                    new FilteredElementCollector(doc)
                        .OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(i=> i.Symbol.Name.Equals(famSymName));

            List<FamilyInstance> allEles = allFamInstList.ToList();

            return allEles;
        }
        /// <summary>
        /// Extension method to get the Family name of the given ElementType.
        /// </summary>
        /// <param name="type">ElementType</param>
        /// <returns></returns>
        public static string GetFamilyName(this ElementType type)
        {
            // Reads the built-in family name parameter and returns empty when the type lacks it.
            // type must not be null.
            string famName = string.Empty;

            Parameter param = type.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME);

            if (param != null)
                famName = param.AsString();

            return famName;
        }
        #endregion
        #region small utilities
        /// <summary>
        /// Read the linker timestamp from the PE header of the assembly file.
        /// </summary>
        /// <param name="assembly">assembly to read</param>
        /// <param name="target">target time zone, local when null</param>
        /// <returns></returns>
        public static DateTime GetLinkerTime(this Assembly assembly, TimeZoneInfo target = null)
        {
            // Only the first 2048 bytes of the assembly file are read; the PE header fields used
            // below must lie within them.
            var filePath = assembly.Location;

            byte[] buffer = new byte[2048];

            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                stream.Read(buffer, 0, 2048);


            // Locate the offset to timestamp 
            int c_PeHeaderOffset = 60;     // Always at 0x3C
            int c_LinkerTimestampOffset = 8;  // Always 8 bytes into the header
            // The 32-bit value at offset 0x3C gives where the PE header begins, and the linker
            // timestamp sits 8 bytes after that. A header at 128, for example, puts the timestamp
            // at bytes 136 to 139. An offset that runs past the buffer makes BitConverter throw.
            int i = BitConverter.ToInt32(buffer, c_PeHeaderOffset);
            // The timestamp counts seconds since the Unix epoch in UTC. It is converted to target,
            // or to the local zone when target is null.
            int secondsSince1970 = BitConverter.ToInt32(buffer, i + c_LinkerTimestampOffset);


            // Convert from seconds since 1970 to DateTime 
            DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(secondsSince1970);
            // Convert to local timezone if needed
            TimeZoneInfo localTimeZone = target ?? TimeZoneInfo.Local;
            return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, localTimeZone);
        }

        /// <summary>
        /// Get sweets url based on plugin source(BIM, CAD, etc...)
        /// </summary>
        /// <param name="pluginSource">BIM, CAD, Specs, Green, Galeries ot Ceus</param>
        /// <returns></returns>
        public static  string GetSearchUrl(string pluginSource)
        {
            string url = "";

            // ToUpper makes the match case-insensitive, so "bim" and "Bim" both give BimSearchURL.
            // Any other source yields an empty string. pluginSource must not be null, since
            // ToUpper is called on it.
            switch (pluginSource.ToUpper())
            {
                case "BIM":
                    {
                        url = BimSearchURL;
                        break;
                    }
                case "CAD":
                    {
                        url = CadSearchURL;
                        break;
                    }
                case "SPECS":
                    {
                        url = SpecsSearchURL;
                        break;
                    }
                case "GREEN":
                    {
                        url = GreenSearchURL;
                        break;
                    }
                case "GALLERIES":
                    {
                        url = GalleriesSearchURL;
                        break;
                    }
                case "CEU":
                    {
                        url = CeuSearchURL;
                        break;
                    }
            }
            return url;
        }
        #endregion
        /// <summary>
        /// Shows the product data editor modally, owned by Revit's main window; ShowDialog blocks
        /// until the window closes. The view model receives the command data, the element and the
        /// window itself.
        /// </summary>
        public static void SweetTaggingItemSelectDialog(ExternalCommandData commandData, Element famInst)
        {
            Process curProcess = Process.GetCurrentProcess();





            Window productPropsWindow = new Window
            {
                Name = "SweetsProdTAGEditorDlg",
                Content = new ProductTAGEditorUC(),
                Title = "Product Data Editor",
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.SingleBorderWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Width = 900,
                MinWidth = 780,
                SizeToContent = SizeToContent.Height
            };

            ProductTAGEditorVM productPropVm = new ProductTAGEditorVM(commandData, famInst, productPropsWindow, "");

            productPropsWindow.DataContext = productPropVm;

            WindowInteropHelper interopHelper = new WindowInteropHelper(productPropsWindow);

            interopHelper.Owner = curProcess.MainWindowHandle;

            // The closing handler may export post data when the editor closes.
            productPropsWindow.Closing += new System.ComponentModel.CancelEventHandler(ProdTAGEditorDlg_Closing);

            productPropsWindow.ShowDialog();


        }

        /// <summary>
        /// Exports post data when the editor closes, unless its view model reports that a browser
        /// view is still open. The document comes from the view model's static CachedUiApp, not
        /// from _commandData.
        /// </summary>
        private static void ProdTAGEditorDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Window sweetTagEditorWindow = sender as Window;

            if (sweetTagEditorWindow != null)
            {
                ProductTAGEditorVM vm = sweetTagEditorWindow.DataContext as ProductTAGEditorVM;

                if (vm !=null && !vm.HasBrowserViewOpen)
                {
                    SendPostData(ProductTAGEditorVM.CachedUiApp.ActiveUIDocument);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as SweetTaggingItemSelectDialog, using the delete editor and
        /// its view model; the call blocks until the window closes.
        /// </summary>
        public static void SweetDeleteItemSelectDialog(ExternalCommandData commandData, Element famInst)
        {
            Process curProcess = Process.GetCurrentProcess();

           
            Window productPropsWindow = new Window
            {
                Name = "SweetsProdDeleteEditorDlg",
                Content = new DeleteCustomPropsUC(),
                Title = "Sweets App Property Editor",
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.SingleBorderWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Width = 900,
                MinWidth = 780,
                SizeToContent = SizeToContent.Height
            };
           
            DeleteCustomPropsVM productPropVm = new DeleteCustomPropsVM(commandData, famInst, productPropsWindow);

            productPropsWindow.DataContext = productPropVm;

            WindowInteropHelper interopHelper = new WindowInteropHelper(productPropsWindow);

            interopHelper.Owner = curProcess.MainWindowHandle;

            productPropsWindow.Closing += new System.ComponentModel.CancelEventHandler(ProdRevTAGEditorDlg_Closing);

            productPropsWindow.ShowDialog();


        }

        /// <summary>
        /// The same rule as ProdTAGEditorDlg_Closing, for the delete editor: post data is sent only
        /// when no browser view is open, using DeleteCustomPropsVM's static CachedUiApp.
        /// </summary>
        private static void ProdRevTAGEditorDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Window sweetTagEditorWindow = sender as Window;

            if (sweetTagEditorWindow != null)
            {
                DeleteCustomPropsVM vm = sweetTagEditorWindow.DataContext as DeleteCustomPropsVM;

                if (vm != null && !vm.HasBrowserViewOpen)
                    SendPostData(DeleteCustomPropsVM.CachedUiApp.ActiveUIDocument);
            }
        }
        #endregion
    }






}
