/*
 * Defines a fixed table of Revit category names, each mapped to a unit of measure and the
 * parameter that carries its quantity, plus static helpers that read string parameters from Revit
 * elements. CategoryConfig builds the table in its constructor and keeps one shared instance
 * created on first use. Exists and Get find a category by exact name, and GetUnitOfMeasure,
 * GetQuantityParam and GetRevitParameters then read either a named subcategory or the category
 * itself. GetAreaParam runs the configured parameters through CalcUtil. The element helpers each
 * fetch one named parameter through AlviRo.GetParameter and return empty text unless it stores a
 * string.
 */
using Ionic.Zip;
using RalmeNo.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;

namespace RalmeNo.Export
{
    /// <summary>
    /// FEET holds the number of feet in one metre, so multiplying a metre value by it gives feet,
    /// for example 2 m times FEET is about 6.5617 ft.
    /// </summary>
    public static class RevitConstants
    {
        // revit's internal value is in feet
        public static double FEET = 3.28083989501312d;
    }
    /// <summary>
    /// Holds the category table; the static lookups below always go through the one instance
    /// returned by GetCategoryConfiguration, never through a newly constructed one.
    /// </summary>
    [Serializable]
    public class CategoryConfig
    {
        /// <summary>
        /// Shared instance, built on the first GetCategoryConfiguration call and reused afterwards,
        /// so any change to its RevitCategories list is seen by every later lookup in the process.
        /// </summary>
        private static CategoryConfig _mCategoryConfig;
        /// <summary>
        /// Backing list for RevitCategories; Exists and Get enumerate it directly, so it must be
        /// non-null whenever they run.
        /// </summary>
        private List<RevitCategory> _mCategoryConfigs;

        /// <summary>
        /// Builds 41 entries in a fixed order; lookups take the first entry with a matching name,
        /// so the name Mechanical Equipment, which is listed twice with identical settings, always
        /// resolves to its first entry.
        /// </summary>
        public CategoryConfig()
        {
            // Units are SF for area, LF for length and EA for counted items; an empty
            // QuantityParameter means no parameter is named, as for Doors or Windows.
            RevitCategories = new List<RevitCategory>
            {
                new RevitCategory
                {
                    // Every entry here sets RevitParameters and RevitSubCategories to null,
                    // replacing the empty lists a RevitCategory starts with, so subcategory and
                    // parameter lookups on these built-in entries find nothing.
                    AssemblyCode = "",
                    CategoryName = "Areas",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Area",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "SF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Air Terminals",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Casework",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Ceilings",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Area",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "SF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Columns",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Curtain Panels",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Area",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "SF"
                },
                 new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Curtain Wall Mullions",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Doors",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Ducts",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Electrical Equipment",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Electrical Systems",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Electrical Fixtures",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitSubCategories = null,
                    RevitParameters = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Furniture",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Furniture Systems",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Fascias",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Fire Alarm Devices",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Floors",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Area",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "SF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Gutters",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Lighting Fixtures",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Mechanical Equipment",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Pipes",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Pipe Fittings",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Plumbing Fixtures",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Plumbing",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                 new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Property Lines",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Area",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "SF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Railings",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Balusters",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Ramps",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Roofs",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Area",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "SF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Slab Edges",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Specialty Equipment",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Stairs",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Structural Columns",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Structural Foundations",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Structural Framing",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Topography",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Surface Area",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "SF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Windows",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Walls",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Area",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "SF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Wall Sweeps",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "Length",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "LF"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Parking",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                },
                new RevitCategory
                {
                    AssemblyCode = "",
                    CategoryName = "Mechanical Equipment",
                    GuidelinesURL = "",
                    NotesURL = "",
                    QuantityParameter = "",
                    RevitParameters = null,
                    RevitSubCategories = null,
                    UnitOfMeasure = "EA"
                }
            };
        }

        public List<RevitCategory> RevitCategories
        {
            get { return _mCategoryConfigs; }
            // Replaces the whole table at once; because the shared instance is reused, assigning a
            // new list here changes the results of every later static lookup.
            set { _mCategoryConfigs = value; }
        }

        /// <summary>
        /// Lazily creates the shared table on first call and returns the same object on every later
        /// call.
        /// </summary>
        public static CategoryConfig GetCategoryConfiguration()
        {
            // The null-coalescing assignment builds the table only when the field is still null,
            // then stores and returns it in one expression.
            return _mCategoryConfig ?? (_mCategoryConfig = new CategoryConfig());
        }

        /// <summary>
        ///     Exists function check if the revit category exists in the configuration. TRUE/FALSE
        /// </summary>
        /// <param name="sCategory">Revit Category Name.</param>
        /// <returns>Return value is FALSE or TRUE</returns>
        public static bool Exists(string sCategory)
        {
            try
            {
                var categoryConfig = GetCategoryConfiguration();
                // String equality is exact and case-sensitive, so "walls" or "Walls " does not
                // match the "Walls" entry.
                return categoryConfig.RevitCategories.Any(revitCategory => revitCategory.CategoryName == sCategory);
            }
            catch (Exception e)
            {
                // Rethrows as a plain Exception carrying only the message, so the original
                // exception type and stack trace are not passed on; Get and the lookups below do
                // the same.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// check if string has special characters
        /// </summary>
        public static bool HasSpecialChars(string str)
        {
            // The pattern accepts only ASCII letters and digits from start to end, including the
            // empty string.
            var regex = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9]*$");
            // Inverted match: "Door1" gives false, "Door 1" gives true because of the space, and
            // "" gives false; a null argument makes Regex.IsMatch throw ArgumentNullException.
            return !regex.IsMatch(str);
        }


        /// <summary>
        /// returns the string as is
        /// </summary>
        public static string UrlEncodedString(string str)
        {
            return str;
        }
        /// <summary>
        ///     Get revit family name
        /// </summary>
        /// <param name="element"></param>
        /// <returns>Revit element family name e.g. Autodesk DataPrep Family</returns>
        public static string GetFamilyName(Autodesk.Revit.DB.Element element)
        {
            var family = element.Name;
            // A FamilySymbol is a family type, so its owning family's name is returned instead of
            // the type's own name; any other element returns its Name unchanged.
            if (element is Autodesk.Revit.DB.FamilySymbol)
            {
                var symbol = element as Autodesk.Revit.DB.FamilySymbol;
                family = symbol.Family.Name;
            }
            return family;
        }

        /// <summary>
        /// Get revit element manufacturer name
        /// </summary>
        /// <param name="element"></param>
        /// <returns>Revit element Manufacturer name e.g. Autodesk</returns>
        public static string GetManufacturerName(Autodesk.Revit.DB.Element element)
        {
            var strType = string.Empty;
            const string strParam = "Manufacturer";
            // AlviRo.GetParameter returns null when nothing is found; that case and a non-string
            // parameter both leave the result as string.Empty.
            var manufacturerParam = AlviRo.GetParameter(element, strParam);
            if (manufacturerParam != null)
            {
                // Only string storage is read; a parameter with this name stored as a number or
                // element id yields empty text rather than a converted value.
                if (manufacturerParam.StorageType == Autodesk.Revit.DB.StorageType.String)
                {
                    strType = manufacturerParam.AsString();
                }
            }
            return strType;
        }

        /// <summary>
        /// Get revit element model name
        /// </summary>
        /// <param name="element"></param>
        /// <returns>Revit element Model name</returns>
        public static string GetModel(Autodesk.Revit.DB.Element element)
        {
            var strModel = string.Empty;
            const string strParam = "Model";
            // Same lookup pattern as GetManufacturerName, using the parameter name Model.
            var modelParam = AlviRo.GetParameter(element, strParam);
            if (modelParam != null)
            {
                if (modelParam.StorageType == Autodesk.Revit.DB.StorageType.String)
                {
                    strModel = modelParam.AsString();
                }
            }
            return strModel;
        }

        /// <summary>
        /// Get revit element assembly code
        /// </summary>
        /// <param name="element"></param>
        public static string GetAssemblyCode(Autodesk.Revit.DB.Element element)
        {
            var strAssemblyCode = string.Empty;
            const string strParam = "Assembly Code";
            // The parameter name contains a space and is passed unchanged to AlviRo.GetParameter.
            var assemblNCodeParam = AlviRo.GetParameter(element, strParam);
            if (assemblNCodeParam != null)
            {
                if (assemblNCodeParam.StorageType == Autodesk.Revit.DB.StorageType.String)
                {
                    strAssemblyCode = assemblNCodeParam.AsString();
                }
            }
            return strAssemblyCode;
        }


        /// <summary>
        /// Get revit element 95 CSI string
        /// </summary>
        /// <param name="element"></param>
        public static string Get95CSIString(Autodesk.Revit.DB.Element element)
        {
            var retVal = string.Empty;
            const string strParam = "95 CSI";
            // Reads the parameter named "95 CSI" the same way as the helpers above, returning
            // empty text when it is absent or not a string.
            var param = AlviRo.GetParameter(element, strParam);
            if (param != null)
            {
                if (param.StorageType == Autodesk.Revit.DB.StorageType.String)
                {
                    retVal = param.AsString();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get revit element 04 CSI string
        /// </summary>
        /// <param name="element"></param>
        public static string Get04CSIString(Autodesk.Revit.DB.Element element)
        {
            var retVal = string.Empty;
            const string strParam = "04 CSI";
            // Same pattern for the parameter named "04 CSI".
            var param = AlviRo.GetParameter(element, strParam);
            if (param != null)
            {
                if (param.StorageType == Autodesk.Revit.DB.StorageType.String)
                {
                    retVal = param.AsString();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Get revit category by category name 
        /// </summary>
        /// <param name="sCategory"></param>
        /// <returns>the configured category, or null</returns>
        public static RevitCategory Get(string sCategory)
        {
            try
            {
                var categoryConfig = GetCategoryConfiguration();
                // Returns null when no category has this exact name, so callers must check Exists
                // first or test the result for null.
                return categoryConfig.RevitCategories.FirstOrDefault(revitCategory => revitCategory.CategoryName == sCategory);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }   

        /// <summary>
        ///     Get Unit of Measure for a revit category
        /// </summary>
        /// <param name="categoryName">Revit category type i.e. Doors, Windows</param>
        /// <returns>Unit of Measure string value</returns>
        public static string GetUnitOfMeasure(string categoryName, string subCategoryName)
        {
            // EA is the fallback whenever the category is unknown, the subcategory is not found or
            // the matching entry has an empty unit.
            var strUnitOfMeasure = "EA"; // let it default to EA to be sure
            try
            {
                // Exists and Get both scan the same shared list, so once Exists is true, Get
                // returns a non-null category here.
                if (Exists(categoryName))
                {
                    var revitCategory = Get(categoryName);

                    // A non-empty name, and also null since null is not equal to string.Empty,
                    // sends the lookup to the subcategory branch. Example: ("Walls", "") gives SF
                    // from the category, while ("Walls", "Basic") gives EA, because the built-in
                    // entries have no subcategories and the category's own unit is not used as a
                    // fallback.
                    if (subCategoryName != string.Empty)
                    {
                        // RevitCategory.Get returns null when the subcategory list is null, which
                        // is the case for every built-in entry.
                        var subCategory = revitCategory.Get(subCategoryName);
                        if (subCategory != null)
                            if (subCategory.UnitOfMeasure != string.Empty)
                                strUnitOfMeasure = subCategory.UnitOfMeasure;
                    }
                    else
                    {
                        // An empty unit on the category keeps the EA default rather than returning
                        // an empty string.
                        if (revitCategory.UnitOfMeasure != string.Empty)
                            strUnitOfMeasure = revitCategory.UnitOfMeasure;
                    }
                }
                return strUnitOfMeasure;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Get parameter that contains Quantity values e.g. Width for like Doors
        /// </summary>
        public static string GetQuantityParam(string categoryName, string subCategoryName)
        {
            // Empty string is the result for an unknown category, a missing subcategory or an
            // entry with no quantity parameter.
            var strParam = string.Empty;

            try
            {
                if (Exists(categoryName))
                {
                    var revitCategory = Get(categoryName);

                    // Example: ("Floors", "") gives "Area"; ("Doors", "") gives "" because Doors
                    // names no parameter; ("Floors", "Slab") gives "" because no subcategory is
                    // found.
                    if (subCategoryName != string.Empty)
                    {
                        var subCategory = revitCategory.Get(subCategoryName);
                        if (subCategory != null)
                            if (subCategory.QuantityParameter != string.Empty)
                                strParam = subCategory.QuantityParameter;
                    }
                    else
                    {
                        // Topography is the one built-in entry whose quantity parameter has two
                        // words, "Surface Area".
                        if (revitCategory.QuantityParameter != string.Empty)
                            strParam = revitCategory.QuantityParameter;
                    }
                }

                return strParam;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the value computed for the last parameter in the configured list, since every
        /// pass through the loop overwrites strParam.
        /// </summary>
        public static string GetAreaParam(string categoryName, string subCategoryName,
            Autodesk.Revit.DB.Element elment)
        {
            var strParam = string.Empty;
            // Null for all built-in categories because their RevitParameters are null, so this
            // method returns an empty string unless RevitCategories has been replaced with entries
            // that carry parameters.
            var revitParams = GetRevitParameters(categoryName, subCategoryName);
            if (revitParams != null)
            {
                foreach (var revitParameter in revitParams)
                {
                    var strType = revitParameter.ParamType;
                    // An empty list also skips the loop and returns an empty string.
                    switch (strType)
                    {
                        // The type must be exactly "Instance" to read the value by name; any other
                        // type, including an empty one, takes the default branch.
                        case "Instance":
                            strParam = CalcUtil.GetValue(elment, revitParameter.Name);
                            break;
                        default:
                            // In the default branch a parameter named exactly "Area" is computed
                            // with CalcUtil.GetArea, while any other name is read with
                            // CalcUtil.GetValue.
                            strParam = revitParameter.Name == "Area" ? CalcUtil.GetArea(elment) 
                                : CalcUtil.GetValue(elment, revitParameter.Name);
                            break;
                    }
                }

            }
      
            return strParam;
        }

        /// <summary>
        /// Returns the list object stored on the category or subcategory, not a copy, so changes a
        /// caller makes to it alter the shared configuration.
        /// </summary>
        public static List<RevitParameter> GetRevitParameters(string categoryName, string subCategoryName)
        {
            // Stays null for an unknown category, a subcategory name that is not found, or an
            // entry whose list is null.
            List<RevitParameter> retVal = null;

            try
            {
                if (Exists(categoryName))
                {
                    var revitCategory = Get(categoryName);
                    // Same branching as GetUnitOfMeasure: any name other than string.Empty, null
                    // included, looks up a subcategory and never falls back to the category's own
                    // parameters.
                    if (subCategoryName != string.Empty)
                    {
                        var subCategory = revitCategory.Get(subCategoryName);
                        if (subCategory != null)
                            retVal = subCategory.RevitParameters;
                    }
                    else
                    {
                        retVal = revitCategory.RevitParameters;
                    }
                }

                return retVal;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }

    /// <summary>
    /// Serialized as an XML element named RevitCategory. A new instance starts with empty strings,
    /// EA as its unit and empty lists, until a caller assigns other values.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "RevitCategory")]
    public class RevitCategory
    {
        /// <summary>
        /// Lookups compare this name exactly against the requested category name.
        /// </summary>
        private string _mSCategoryName = string.Empty;
        /// <summary>
        /// Defaults to EA, the same unit GetUnitOfMeasure falls back to.
        /// </summary>
        private string _mSUnitOfMeasure = "EA";
        private string _mSQuantityParameter = string.Empty;
        private string _mSAssemblyCode = string.Empty;
        private string _mSGuidelineUrl = string.Empty;
        private string _mSNotesUrl = string.Empty;

        /// <summary>
        /// Starts empty, but the setter accepts null, and the built-in table in CategoryConfig
        /// assigns null to both lists.
        /// </summary>
        private List<RevitParameter> _mRevitParameters = new List<RevitParameter>();
        private List<RevitSubCategory> _revitSubCategories = new List<RevitSubCategory>();
        public string CategoryName
        {
            get { return _mSCategoryName; }
            set { _mSCategoryName = value; }
        }

        public string UnitOfMeasure
        {
            get { return _mSUnitOfMeasure; }
            set { _mSUnitOfMeasure = value; }
        }

        public string QuantityParameter
        {
            get { return _mSQuantityParameter; }
            set { _mSQuantityParameter = value; }
        }

        public string AssemblyCode
        {
            get { return _mSAssemblyCode; }
            set { _mSAssemblyCode = value; }
        }

        public string GuidelinesURL
        {
            get { return _mSGuidelineUrl; }
            set { _mSGuidelineUrl = value; }
        }

        public string NotesURL
        {
            get { return _mSNotesUrl; }
            set { _mSNotesUrl = value; }
        }


        public List<RevitParameter> RevitParameters
        {
            get { return _mRevitParameters; }
            set { _mRevitParameters = value; }
        }

        public List<RevitSubCategory> RevitSubCategories
        {
            get { return _revitSubCategories; }
            set { _revitSubCategories = value; }
        }

        /// <summary>
        /// Returns the first subcategory whose name matches exactly, or null when none matches or
        /// the list is null.
        /// </summary>
        public RevitSubCategory Get(string subCategory)
        {
            try
            {
                // Needed because the built-in entries set RevitSubCategories to null; without this
                // check FirstOrDefault would throw ArgumentNullException.
                if (_revitSubCategories == null)
                    return null;
                return _revitSubCategories.FirstOrDefault(revitSubCategory => revitSubCategory.SubCategoryName == subCategory);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }

    /// <summary>
    /// One named parameter used by GetAreaParam, paired with a type string that decides how its
    /// value is computed.
    /// </summary>
    [Serializable]
    public class RevitParameter
    {
        private string _mSParameterName = string.Empty;
        /// <summary>
        /// GetAreaParam compares this with "Instance" exactly; any other value, including the empty
        /// default, uses the default branch.
        /// </summary>
        private string _mSParamType = string.Empty;
        public string Name
        {
            get { return _mSParameterName; }
            set { _mSParameterName = value; }
        }

        public string ParamType
        {
            get { return _mSParamType; }
            set { _mSParamType = value; }
        }
    }

    /// <summary>
    /// Per-subcategory override of a category's unit, quantity parameter and parameter list, used
    /// only when a non-empty subcategory name is passed to the CategoryConfig lookups.
    /// </summary>
    [Serializable]
    public class RevitSubCategory
    {
        private string _mSSubCategoryName = string.Empty;
        /// <summary>
        /// Defaults to EA; GetUnitOfMeasure uses this value only when it is not empty.
        /// </summary>
        private string _mSUnitOfMeasure = "EA";
        private string _mSQuantityParameter = string.Empty;
        private List<RevitParameter> _mRevitParameters = new List<RevitParameter>();

        public string SubCategoryName
        {
            get { return _mSSubCategoryName; }
            set { _mSSubCategoryName = value; }
        }

        public string UnitOfMeasure
        {
            get { return _mSUnitOfMeasure; }
            set { _mSUnitOfMeasure = value; }
        }

        public string QuantityParameter
        {
            get { return _mSQuantityParameter; }
            set { _mSQuantityParameter = value; }
        }

        /// <summary>
        /// Returned by reference from GetRevitParameters when this subcategory is matched.
        /// </summary>
        public List<RevitParameter> RevitParameters
        {
            get { return _mRevitParameters; }
            set { _mRevitParameters = value; }
        }
    }
}
