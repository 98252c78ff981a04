/*
 * Collects elements from a Revit model and its linked models, groups them into product and room
 * records, and sends the result to a project service. GetElementsFromDocument gathers the
 * candidate elements. ConvertElementsToExportData turns them into an ExportData by passing spatial
 * elements to ParseRoomElement and all other elements to ParseFamilyInstance. That method merges
 * elements of one type into a single product, keyed by category and type name, and adds up their
 * quantity and material volume and area. Two static caches, one for type properties and one for
 * units of measure, are cleared at the start of each conversion and shared by every element in it.
 * SaveProject builds and sends the project, and project and metadata records are read separately
 * from the document and the running Revit application.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Ionic.Zip;
using RalmeNo.Utilities;
using MelnoRo.DataAccess;
using MelnoRo.DataAccess.DataTransferObjects;
using MelnoRo.Logging;
using MelnoRo.SessionManagement;
using Element = Autodesk.Revit.DB.Element;
using Color = Autodesk.Revit.DB.Color;
using System.Windows.Forms;

namespace RalmeNo.Export
{
    public class ExportHelper
    {
        /// <summary>
        /// Properties parsed from each element type, keyed by the type's UniqueId, so a type's
        /// parameters are read once per conversion and reused for every later instance of that
        /// type. ConvertElementsToExportData replaces it with an empty dictionary.
        /// </summary>
        private static Dictionary<string, SweetsProperties> _sweetsProperties = new Dictionary<string, SweetsProperties>();
        /// <summary>
        /// Unit of measure for each category name. It is filled only on the path that adds a priced
        /// element to an existing product, and it is also replaced at the start of each conversion.
        /// </summary>
        private static Dictionary<string, string> _unitTypes = new Dictionary<string, string>();

        /// <summary>
        /// Returns the ceilings, stair railings, roofs, floors and stairs of one document. Each
        /// category gets its own collector, and the collectors are merged with UnionWith. The final
        /// IntersectWith removes element types, so a floor type and its placed floors are not both
        /// returned.
        /// </summary>
        public static List<Element> FindAllRoofsCeilingsFloorsAndStairs(Document doc)
        {
            List<Element> roofsCeilingsFloorsAndStairs = new List<Element>();
            var collector = new FilteredElementCollector(doc);
            var railingCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_StairsRailing, false);
            var ceilingCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Ceilings, false);

            collector.WherePasses(ceilingCategoryFilter);
            collector.UnionWith(new FilteredElementCollector(doc).WherePasses(railingCategoryFilter));

            var roofCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Roofs, false);
            collector.UnionWith(new FilteredElementCollector(doc).WherePasses(roofCategoryFilter));

            var floorCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Floors, false);
            collector.UnionWith(new FilteredElementCollector(doc).WherePasses(floorCategoryFilter));

            var stairsCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Stairs, false);
            collector.UnionWith(new FilteredElementCollector(doc).WherePasses(stairsCategoryFilter));

            // Passing true inverts the filter, so it keeps only elements that are not types.
            ElementIsElementTypeFilter instanceFilter = new ElementIsElementTypeFilter(true);
            collector.IntersectWith(new FilteredElementCollector(doc).WherePasses(instanceFilter));

            roofsCeilingsFloorsAndStairs = collector.ToList();

            return roofsCeilingsFloorsAndStairs;
        }

        /// <summary>
        /// Collects export candidates from every document that AlviRo reports as linked, and then
        /// from the host, which is appended last so its elements come after those of the linked
        /// models. Matching by Id happens only within one document, so elements from different
        /// documents are never merged here.
        /// </summary>
        public static List<Element> GetElementsFromDocument(Document doc)
        {
            var docs = AlviRo.GetLinkedDocuments(doc);
            docs.Add(doc);

            // get all elements that are in one of the categories we care about
            var elements = new List<Element>();

            LogicalOrFilter orFilter = AlviRo.GetSweetLogicalOrFilter();

            // get all elements that are in one of the categories we care about
            foreach (Document d in docs)
            {
                var elementCollector = new FilteredElementCollector(d);

                elementCollector.WherePasses(orFilter);

                // Skip elements excluded by the user
                var excludingElements = AlviRo.GetExcludingElements(d);
                // Revit's Excluding rejects an empty set, so it is called only when there is
                // something to exclude.
                if (excludingElements.Any())
                {
                    elementCollector.Excluding(excludingElements);
                }

                // Only this shared-filter set goes through the exclusion list and the empty-name
                // check. The roofs, ceilings, floors, railings and stairs found next are added
                // without either check. The Where is evaluated lazily, when the merge below calls
                // ToList.
                var familyInstances = elementCollector.Where(element => element.Name != string.Empty);
                // A roof, floor, ceiling or stair that also passes the shared filter is taken once.
                var roofsCeilingsFloorsAndStairs = FindAllRoofsCeilingsFloorsAndStairs(d);
                roofsCeilingsFloorsAndStairs.AddRange(familyInstances.Where(element => !roofsCeilingsFloorsAndStairs.Any(r => r.Id.IntegerValue == element.Id.IntegerValue)).ToList());

                elements.AddRange(roofsCeilingsFloorsAndStairs);
            }

            return elements;
        }

        /// <summary>
        /// Builds an ExportData from a flat list of elements. Both caches are replaced first, so
        /// type properties and units from an earlier export are not reused. Products are merged in
        /// list order, so the first element of each type supplies that product's descriptive fields
        /// and starting material list.
        /// </summary>
        public static ExportData ConvertElementsToExportData(List<Element> elements)
        {
            var data = new ExportData();
            _sweetsProperties = new Dictionary<string, SweetsProperties>();
            _unitTypes = new Dictionary<string, string>();

            var nonSweetProducts = new List<NonSweetsProduct>();
            var sweetProducts = new List<SweetsProduct>();
            var rooms = new List<SweetsRoom>();

            foreach (Element element in elements)
            {
                if (element is SpatialElement)
                {
                    SpatialElement spatialElement = element as SpatialElement;
                    ParseRoomElement(spatialElement, ref rooms);
                }
                else
                {
                    ParseFamilyInstance(element, ref nonSweetProducts, ref sweetProducts);
                }
            }
            data.NonSweetProducts = nonSweetProducts;
            data.Products = sweetProducts;
            data.Rooms = rooms;

            return data;
        }

        /// <summary>
        /// Gives the same result as AddProjectData.
        /// </summary>
        public static SweetsProjectData GetProjectDataFromDocument(Document doc)
        {
            return AddProjectData(doc);
        }

        public static SweetsMetaData GetMetaDataFromDocument(Document doc)
        {
            return AddMetaData(doc);
        }

        /// <summary>
        /// Turns the export data into a project transfer object with ProjectBuilder and sends it
        /// with the current session's ID. The return value is whatever the service reports. A
        /// current session must exist, because its SessionID is read directly.
        /// </summary>
        public static bool SaveProject(ExportData data)
        {
            var projectBuilder = new ProjectBuilder(data);

            var projectTo = projectBuilder.BuildProject();

            var projectService = new ProjectService();
            return projectService.SendProjectRequest(projectTo, SessionProvider.GetCurrentSession().SessionID);
        }

        /// <summary>
        /// The element's materials, then its paint materials, each with whether it is paint.
        /// </summary>
        private static IEnumerable<KeyValuePair<ElementId, bool>> GetMaterialIdsWithPaintUse(Element element)
        {
            return AlviRo.GetMaterialIds(element).Select(id => new KeyValuePair<ElementId, bool>(id, false))
                .Concat(AlviRo.GetMaterialsAsPaintIds(element).Select(id => new KeyValuePair<ElementId, bool>(id, true)));
        }

        /// <summary>
        /// Adds a record only when the element is a Room and SweetsRoom yields a non-null object.
        /// Other spatial elements, and rooms that give no object, are left out.
        /// </summary>
        private static void ParseRoomElement(Element element, ref List<SweetsRoom> rooms)
        {
            Room room = element as Room;
            if (room != null)
            {
                var sweetsRoom = new SweetsRoom(room);

                var roomObj = sweetsRoom.GetSweetsRoomObj();
                if (roomObj != null)
                {
                    rooms.Add(roomObj);
                }
            }
        }

        /// <summary>
        /// Folds one element into the product lists. The product key is the type's category name
        /// and type name joined by " - ", for example "Doors - Single 900". If the type's
        /// properties have a product URL value, the element belongs to the priced list; otherwise
        /// it belongs to the unpriced list. When a product with that key already exists, the
        /// element's quantity and materials are added to it and the method returns. Otherwise the
        /// code after both branches builds a new product from this element.
        /// </summary>
        private static void ParseFamilyInstance(Element element, ref List<NonSweetsProduct> nonSweetProducts, ref List<SweetsProduct> sweetProducts)
        {
            if (element == null)
            {
                return;
            }

            var doc = element.Document;
            // An element whose type id does not resolve to an element, such as one with an invalid
            // id, is skipped.
            var familyType = doc.GetElement(element.GetTypeId());

            if (familyType == null)
            {
                return;
            }

            var type = familyType.Category.Name;
            var name = familyType.Name;

            string prodName = type + " - " + name;

            SweetsProperties elementProperties;

            if (_sweetsProperties.ContainsKey(familyType.UniqueId))
            {
                elementProperties = _sweetsProperties[familyType.UniqueId];
            }
            else
            {
                elementProperties = new SweetsProperties(familyType.ParametersMap);
                _sweetsProperties.Add(familyType.UniqueId, elementProperties);
            }

            // Only writes a log entry when the name appears more than once; the lists are not
            // changed.
            if (sweetProducts.Where(p => p.Name == prodName).Count() > 1)
            {
                MelnoRo.Logging.Logger.Log(string.Format("Count of {0} = {1}", prodName, sweetProducts.Where(p => p.Name == prodName).Count().ToString()));
            }

            if (elementProperties.HasProductUrlValue)
            {
                if (sweetProducts.Exists(p => p.Name.Equals(prodName)))
                {
                    // Only the first matching product is updated, because the loop body ends with
                    // return.
                    foreach (SweetsProduct product in sweetProducts.Where(p => p.Name == prodName))
                    {
                        var subcategory = string.Empty;
                        var unitType = string.Empty;

                        // The unit is looked up once per category and then cached. The subcategory
                        // passed is always empty.
                        if (_unitTypes.ContainsKey(type))
                        {
                            unitType = _unitTypes[type];
                        }
                        else
                        {
                            unitType = CategoryConfig.GetUnitOfMeasure(type, subcategory);
                            _unitTypes.Add(type, unitType);
                        }

                        // The quantity defaults to 1 per element, so units other than SF and LF
                        // count instances. SF adds the element's area, and LF adds a length read
                        // through the category's quantity parameter. For example, two floors of
                        // one type with areas 120 and 80 give a product quantity of 200.
                        var val = 1.0;

                        if (unitType.Equals("SF"))
                        {
                            val = CalcUtil.GetAreaValue(element);
                        }

                        if (unitType.Equals("LF"))
                        {
                            var quantityParam = CategoryConfig.GetQuantityParam(type, subcategory);
                            val = CalcUtil.GetLengthValue(element, quantityParam);
                        }

                        product.Specs.Quantity.Value += val;

                        var matElemIds = GetMaterialIdsWithPaintUse(element);
                        var materialList = new List<SweetsMaterialData>();

                        foreach (var matElemId in matElemIds)
                        {
                            if (doc.GetElement(matElemId.Key) is Material mat)
                                {
                                    var materialVol = element.GetMaterialVolume(mat.Id);
                                    // Area is taken per instance and added to the matching material
                                    // already on the product, matched by material name and paint use.
                                    var materialArea = element.GetMaterialArea(mat.Id, matElemId.Value);

                                    // A material is matched on both name and paint flag, so a
                                    // material used both plainly and as paint keeps two separate
                                    // entries.
                                    var appMat = product.Materials.FirstOrDefault(m => m.MaterialName.Equals(mat.Name) && m.IsPaintMaterials == matElemId.Value);
                                    if (appMat == null)
                                    {
                                        var sweetsMat = new SweetsMaterialData(mat, matElemId.Value)
                                        {
                                            MaterialVolume = materialVol,
                                            MaterialArea = materialArea
                                        };

                                        // New entries are collected here and appended to the
                                        // product after the loop.
                                        materialList.Add(sweetsMat);
                                    }
                                    else
                                    {
                                        appMat.MaterialVolume += materialVol;
                                        appMat.MaterialArea += materialArea;
                                    }
                                }
                        }

                        if (materialList.Any())
                        {
                            product.Materials.AddRange(materialList);
                        }

                        return;
                    }
                }
            }
            else
            {
                // Same merge as the priced branch, except that the unit is looked up on every call
                // without the _unitTypes cache.
                if (nonSweetProducts.Exists(p => p.Name.Equals(prodName)))
                {
                    var filteredProducts = nonSweetProducts.Where(n => n.Name == prodName);
                    var count = filteredProducts.Count();

                    foreach (NonSweetsProduct product in filteredProducts)
                    {
                        var subcategory = string.Empty;
                        var unitType = CategoryConfig.GetUnitOfMeasure(type, subcategory);

                        var val = 1.0;

                        if (unitType.Equals("SF"))
                        {
                            val = CalcUtil.GetAreaValue(element);
                        }

                        if (unitType.Equals("LF"))
                        {
                            var quantityParam = CategoryConfig.GetQuantityParam(type, subcategory);
                            val = CalcUtil.GetLengthValue(element, quantityParam);
                        }

                        product.Specs.Quantity.Value += val;

                        var matElemIds = GetMaterialIdsWithPaintUse(element);
                        var materialList = new List<SweetsMaterialData>();

                        foreach (var matElemId in matElemIds)
                        {
                            if (doc.GetElement(matElemId.Key) is Material mat)
                            {
                                var materialVol = element.GetMaterialVolume(mat.Id);
                                var materialArea = element.GetMaterialArea(mat.Id, matElemId.Value);

                                var appMat = product.Materials.FirstOrDefault(m => m.MaterialName.Equals(mat.Name) && m.IsPaintMaterials == matElemId.Value);
                                if (appMat == null)
                                {
                                    var sweetsMat = new SweetsMaterialData(mat, matElemId.Value)
                                    {
                                        MaterialVolume = materialVol,
                                        MaterialArea = materialArea
                                    };

                                    materialList.Add(sweetsMat);
                                }
                                else
                                {
                                    appMat.MaterialVolume += materialVol;
                                    appMat.MaterialArea += materialArea;
                                }
                            }
                        }

                        if (materialList.Any())
                        {
                            product.Materials.AddRange(materialList);
                        }

                        return;
                    }
                }
            }

            // Reached only when no product with this key exists in the list chosen above. A new
            // product is built from this element, and its type is fetched again.
            var doc2 = element.Document;
            var familyType2 = doc2.GetElement(element.GetTypeId());
            var type2 = familyType2.Category.Name;
            var name2 = familyType2.Name;

            string prodName2 = type2 + " - " + name2;

            // Family, manufacturer, model and assembly code are read from the type by
            // CategoryConfig.
            var familyName = CategoryConfig.GetFamilyName(familyType2);
            var manufacturerName = CategoryConfig.GetManufacturerName(familyType2);
            var model = CategoryConfig.GetModel(familyType2);
            var assemblyCode = CategoryConfig.GetAssemblyCode(familyType2);
            var subcategory2 = string.Empty;
            var unitType2 = CategoryConfig.GetUnitOfMeasure(type2, subcategory2);

            // This stores the type's id, not the instance's, so a product carries the id of the
            // type it groups.
            var elementId = familyType2.Id.ToString();
            var quantity = 1.0;

            if (unitType2.Equals("SF"))
            {
                var quantityParam = CategoryConfig.GetQuantityParam(type2, subcategory2);
                var areaParam = CategoryConfig.GetAreaParam(type2, subcategory2, element);

                quantity = CalcUtil.GetAreaValue(element);
            }

            if (unitType2.Equals("LF"))
            {
                var quantityParam = CategoryConfig.GetQuantityParam(type2, subcategory2);

                quantity = CalcUtil.GetLengthValue(element, quantityParam);
            }

            // Plain materials are listed first and paint materials after them, with the paint flag
            // set. Later merges look up these entries by name and paint flag.
            var materialIds = AlviRo.GetMaterialIds(element);
            var materials = new List<SweetsMaterialData>();

            foreach (ElementId id in materialIds)
            {
                if (doc2.GetElement(id) is Material mat)
                {
                    SweetsMaterialData sweetsMat = new SweetsMaterialData(mat);
                    // Volume and area for a new product are read from its first element; later
                    // elements add their own.
                    sweetsMat.MaterialVolume = element.GetMaterialVolume(mat.Id);
                    sweetsMat.MaterialArea = element.GetMaterialArea(mat.Id, false);
                    materials.Add(sweetsMat);
                }
            }

            materialIds = AlviRo.GetMaterialsAsPaintIds(element);
            foreach (ElementId id in materialIds)
            {
                if (doc2.GetElement(id) is Material mat)
                {
                    SweetsMaterialData sweetsMat = new SweetsMaterialData(mat, true);
                    sweetsMat.MaterialVolume = element.GetMaterialVolume(mat.Id);
                    sweetsMat.MaterialArea = element.GetMaterialArea(mat.Id, true);
                    materials.Add(sweetsMat);
                }
            }

            // Parsed again from the same type's ParametersMap rather than taken from
            // _sweetsProperties.
            var elementProperties2 = new SweetsProperties(familyType2.ParametersMap);

            if (elementProperties2.HasProductUrlValue)
            {
                if (sweetProducts.Exists(p => p.Name.Equals(prodName2)))
                {
                    foreach (SweetsProduct product in sweetProducts.Where(p => p.Name == prodName2))
                    {
                        product.Specs.Quantity.Value += quantity;
                    }
                }
                else
                {
                    // A cost that does not parse as a number becomes a price of 0, while the raw
                    // text is still kept in Cost. For example, "N/A" gives Value 0 and Cost "N/A".
                    var costParsed = 0.0;
                    if (!double.TryParse(elementProperties2.ProductCost, out costParsed))
                    {
                        costParsed = 0.0;
                    }

                    // Create product
                    var specs = new SweetsSpec
                    {
                        Price = new SweetsPrice
                        {
                            Currency = "USD",
                            Value = costParsed
                        },
                        Quantity = new SweetsQuantity
                        {
                            Unit = unitType2,
                            Value = quantity
                        }
                    };

                    // A priced product carries the product page, image links, price and cost. The
                    // unpriced product built below has none of these.
                    var product = new SweetsProduct
                    {
                        THESourceProductPage = elementProperties2.ProductPageUri,
                        THESourceProductImage = elementProperties2.ProductImageUri,
                        Name = prodName2,
                        Category = type2,
                        SubCategory = subcategory2,
                        TypeName = name2,
                        ManufacturerName = manufacturerName,
                        Model = model,
                        Cost = elementProperties2.ProductCost,
                        OmniClassNumber = elementProperties2.OmniClassNumber,
                        OmniClassTitle = elementProperties2.OmniClassTitle,
                        AssemblyCode = assemblyCode,
                        FamilyName = familyName,
                        Specs = specs,
                        Materials = materials,
                        ElementId = elementId
                    };

                    sweetProducts.Add(product);

                    return;
                }
            }

            else
            {
                if (nonSweetProducts.Exists(p => p.Name.Equals(prodName2)))
                {
                    foreach (NonSweetsProduct product in nonSweetProducts.Where(n => n.Name == prodName2))
                    {
                        product.Specs.Quantity.Value += quantity;
                    }
                }
                else
                {
                    var specs = new NonSweetsSpec
                    {
                        Quantity = new SweetsQuantity
                        {
                            Unit = unitType2,
                            Value = quantity
                        }
                    };


                    // Create product
                    var product = new NonSweetsProduct()
                    {
                        Name = prodName2,
                        Specs = specs,
                        Category = type2,
                        SubCategory = subcategory2,
                        TypeName = name2,
                        ManufacturerName = manufacturerName,
                        Model = model,
                        OmniClassNumber = elementProperties2.OmniClassNumber,
                        OmniClassTitle = elementProperties2.OmniClassTitle,
                        AssemblyCode = assemblyCode,
                        FamilyName = familyName,
                        Materials = materials,
                        ElementId = elementId
                    };

                    nonSweetProducts.Add(product);
                }
            }
        }

        /// <summary>
        /// Copies the project information into a SweetsProjectData and turns null text fields into
        /// empty strings. An empty project name or client name becomes "Not Available" instead.
        /// </summary>
        public static SweetsProjectData AddProjectData(Document doc)
        {
            var auther = string.Empty;
            // Reading Author is wrapped so that any exception leaves the author empty instead of
            // stopping the export.
            try
            {
                auther = doc.ProjectInformation.Author ?? string.Empty;
            }
            catch (Exception)
            {
            }

            var projectData = new SweetsProjectData()
            {
                OrganizationName = doc.ProjectInformation.OrganizationName ?? string.Empty,
                OrganizationDescription = doc.ProjectInformation.OrganizationDescription ?? string.Empty,
                BuildingName = doc.ProjectInformation.BuildingName ?? string.Empty,
                Auther = auther,
                ProjectName = string.IsNullOrEmpty(doc.ProjectInformation.Name) ? "Not Available" : doc.ProjectInformation.Name,
                ProjectNumber = doc.ProjectInformation.Number ?? string.Empty,
                ProjectStatus = doc.ProjectInformation.Status ?? string.Empty,
                ProjectIssueDate = doc.ProjectInformation.IssueDate ?? string.Empty,
                ClientName = string.IsNullOrEmpty(doc.ProjectInformation.ClientName) ? "Not Available" : doc.ProjectInformation.ClientName,
                ProjectUniquId = doc.ProjectInformation.UniqueId ?? string.Empty
            };

            // The text "Enter address here" is treated like an empty address and gives a blank
            // address object. Any other text is parsed by the SweetsProjectDataAddress
            // constructor.
            var ad = doc.ProjectInformation.Address;

            //Parse Address if address is not empty
            if (string.IsNullOrEmpty(ad) || (string.Compare(ad, "Enter address here") == 0))
            {
                projectData.ProjectAddress = new SweetsProjectDataAddress();
            }
            else
            {
                var parsedAddress = new SweetsProjectDataAddress(ad);
                projectData.ProjectAddress = parsedAddress;
            }

            return projectData;
        }

        /// <summary>
        /// Describes the running Revit session and the model for the export. The version values
        /// come from SweetsApp._cachedUiCtrApp, which must already be set. Name is only the file
        /// name part of the document's path, so an unsaved document, whose PathName is empty, gets
        /// an empty name.
        /// </summary>
        public static SweetsMetaData AddMetaData(Document doc)
        {
            var revitVersionBuild = SweetsApp._cachedUiCtrApp.ControlledApplication.VersionBuild;
            var revitVersionNumber = SweetsApp._cachedUiCtrApp.ControlledApplication.VersionNumber;
            var revitVersionName = SweetsApp._cachedUiCtrApp.ControlledApplication.VersionName;

            var metadata = new SweetsMetaData()
            {
                App = revitVersionName,
                Host = "windows",
                Name = Path.GetFileName(doc.PathName),
                RevitVersion = revitVersionBuild,
                Version = revitVersionNumber,
                PluginSource = SweetsApp.PluginSource,
                Username = doc.Application.Username,
                ModelId = SweetsApp.ExternalIP,
                PluginVersion = SweetsApp.PluginVersion
            };

            return metadata;
        }
     }
}
