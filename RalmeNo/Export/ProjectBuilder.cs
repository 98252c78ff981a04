/*
 * Converts an ExportData snapshot into a ProjectTO transfer object. The constructor stores the
 * source and creates one empty result. BuildProject fills the project-level fields first, then the
 * item list, and returns that same instance, so calling it again overwrites the same object.
 * Sweets and non-Sweets products go through parallel overloads that map categories, materials and
 * product details. Only Sweets items get a price and currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelnoRo.DataAccess.DataTransferObjects;

namespace RalmeNo.Export
{
    /// <summary>
    /// Holds one source and one result for its whole life; a new builder is needed for each
    /// independent export.
    /// </summary>
    internal class ProjectBuilder
    {
        ExportData _exportData;
        ProjectTO _result;

        internal ProjectBuilder(ExportData exportData)
        {
            _exportData = exportData;
            _result = new ProjectTO();
                    
        }

        /// <summary>
        /// Properties come before items, but neither step reads what the other writes, so the order
        /// only decides which failure surfaces first.
        /// </summary>
        internal ProjectTO BuildProject()
        {

            BuildProjectProperties();
            BuildProjectItems();

            return _result;
        }


        /// <summary>
        /// Copies project, location, identifier and session fields. The Session and
        /// Session.Application writes below need ProjectTO to have those objects already, since
        /// nothing here creates them.
        /// </summary>
        private void BuildProjectProperties()
        {
            _result.Author = _exportData.ProjectData.Auther;
            _result.BuildingName = _exportData.ProjectData.BuildingName;
            _result.Client = _exportData.ProjectData.ClientName;
            _result.OrganizationName = _exportData.ProjectData.OrganizationName;
            _result.OrganizationDescription = _exportData.ProjectData.OrganizationDescription;


            // Location is created only when an address exists and EntireAddress is non-empty.
            // EntireAddress itself is not copied; Street becomes Address1, and otherwise Location
            // keeps whatever ProjectTO starts with.
            if (_exportData.ProjectData.ProjectAddress != null && !String.IsNullOrEmpty(_exportData.ProjectData.ProjectAddress.EntireAddress ))
            {
                _result.Location = new LocationTO();
                _result.Location.Address1 = _exportData.ProjectData.ProjectAddress.Street;
                _result.Location.City = _exportData.ProjectData.ProjectAddress.City;
                _result.Location.State = _exportData.ProjectData.ProjectAddress.State;
                _result.Location.Zip = _exportData.ProjectData.ProjectAddress.Zipcode;
            }

            _result.Name = _exportData.ProjectData.ProjectName;
            _result.Number = _exportData.ProjectData.ProjectNumber;
            _result.Status = _exportData.ProjectData.ProjectStatus;
            // A single identifier tagged "REVIT" carries the project's unique id.
            _result.Identifiers = new SystemIdentifierTO[]
            { 
                new SystemIdentifierTO()
                {
                    System = "REVIT",
                    Identifier = _exportData.ProjectData.ProjectUniquId
                }
            };

            // populate sessionto
            _result.Session.Application.Name = _exportData.Meta.App;
            _result.Session.Platform = _exportData.Meta.Host;

            _result.Session.Application.ClientIp = _exportData.Meta.ModelId;
            // Filename sits on the project itself rather than on the session, although it comes
            // from the same Meta block.
            _result.Filename = _exportData.Meta.Name;
            _result.Session.Application.PluginSource = _exportData.Meta.PluginSource;
            _result.Session.Application.PluginBuild = _exportData.Meta.PluginVersion;
            _result.Session.Application.Version = _exportData.Meta.Version;
            _result.Session.Application.UserName = _exportData.Meta.Username;
            _result.Session.Application.Build = _exportData.Meta.RevitVersion;
            _result.Session.Application.Type = "REVIT";
        }

        /// <summary>
        /// Sweets products come first and non-Sweets products after, each in source order. A null
        /// collection throws when the foreach starts, and empty collections give an empty Items
        /// array.
        /// </summary>
        private void BuildProjectItems()
        {
            List<ProjectItemTO> projectItems = new List<ProjectItemTO>();

            foreach (SweetsProduct spd in _exportData.Products)
            {
                projectItems.Add(PopulateProjectItem(spd));
            }

            foreach (NonSweetsProduct nsp in _exportData.NonSweetProducts)
            {
                projectItems.Add(PopulateProjectItem(nsp));
            }

            this._result.Items = projectItems.ToArray();


        }

        /// <summary>
        /// Specs, Specs.Price and Specs.Quantity must be non-null, because their Value and Unit
        /// members are read directly.
        /// </summary>
        private ProjectItemTO PopulateProjectItem(SweetsProduct product)
        {
            return new ProjectItemTO()
            {
                Categories = PopulateCategories(product),
                ID = product.ElementId,
                Family = product.FamilyName,
                Price = product.Specs.Price.Value,
                Currency = product.Specs.Price.Currency,
                Quantity = product.Specs.Quantity.Value,
                QuantityUnit = product.Specs.Quantity.Unit,
                Type = product.TypeName,
                Materials = PopulateMaterials(product.Materials),
                Product = PopulateProduct(product),

            };
        }

        /// <summary>
        /// Unlike the Sweets overload, Price and Currency are left unset, because only quantity
        /// data is read from Specs.
        /// </summary>
        private ProjectItemTO PopulateProjectItem(NonSweetsProduct product)
        {
            return new ProjectItemTO()
            {
                Categories = PopulateCategories(product),
                ID = product.ElementId,
                Family = product.FamilyName,
                Quantity = product.Specs.Quantity.Value,
                QuantityUnit = product.Specs.Quantity.Unit,
                Type = product.TypeName,
                Materials = PopulateMaterials(product.Materials),
                Product = PopulateProduct(product),

            };
        }

        /// <summary>
        /// Builds up to three categories in the fixed order UNIFORMAT, PROJECT_ITEM, OMNICLASS. For
        /// example, if only AssemblyCode and OmniClassNumber are filled, the result has two
        /// entries, UNIFORMAT then OMNICLASS.
        /// </summary>
        private CategoryTO[] PopulateCategories(SweetsProduct product)
        {
            List<CategoryTO> categories = new List<CategoryTO>();
            AddValidNonEmptyCategory("UNIFORMAT", product.AssemblyCode, categories);
            AddValidNonEmptyCategory("PROJECT_ITEM", product.Category, categories);
            AddValidNonEmptyCategory("OMNICLASS", product.OmniClassNumber, categories);            

            return categories.ToArray();
        }

        private CategoryTO[] PopulateCategories(NonSweetsProduct product)
        {
            List<CategoryTO> categories = new List<CategoryTO>();
            AddValidNonEmptyCategory("UNIFORMAT", product.AssemblyCode, categories);
            AddValidNonEmptyCategory("PROJECT_ITEM", product.Category, categories);
            AddValidNonEmptyCategory("OMNICLASS", product.OmniClassNumber, categories);            

            return categories.ToArray();

        }

        /// <summary>
        /// Skips null or empty titles, so blank codes never become categories. A title of only
        /// spaces is still added.
        /// </summary>
        private void AddValidNonEmptyCategory(string taxonomy, string title, List<CategoryTO> list)
        {
            if (!string.IsNullOrEmpty(title))
            {
                list.Add(CreateCategory(taxonomy, title));
            }
        }

        private CategoryTO CreateCategory(string taxonomy, string title)
        {
            return new CategoryTO()
            {
                Taxonomy = taxonomy,
                Title = title
            };
        }

        /// <summary>
        /// The list must be non-null. An empty list gives an empty array, and each material keeps
        /// its position.
        /// </summary>
        private MaterialTO[] PopulateMaterials(List<SweetsMaterialData> materials)
        {
            List<MaterialTO> materialTOs = new List<MaterialTO>();
            foreach (SweetsMaterialData material in materials)
            {
                materialTOs.Add(PopulateMaterial(material));
            }

            return materialTOs.ToArray();
        }

        private MaterialTO PopulateMaterial(SweetsMaterialData material)
        {
            return new MaterialTO()
            {
                Area = material.MaterialArea,
                Type = new MaterialTypeTO() { Name = material.MaterialCategory },
                ID = material.MaterialId,
                Volume = material.MaterialVolume,
                product = PopulateMaterialProduct(material),

            };
        }

        /// <summary>
        /// Returns null when manufacturer, model and name are all null or empty. If any one is set,
        /// all three are copied as they are; for example, a name alone gives a product with null
        /// manufacturer and model. The image and page URLs are filled only when custom props exist
        /// and each Uri is non-null.
        /// </summary>
        private ProductTO PopulateMaterialProduct(SweetsMaterialData material)
        {
            if (!string.IsNullOrEmpty(material.MaterialManufacturer) || !string.IsNullOrEmpty(material.MaterialModel) || !string.IsNullOrEmpty(material.MaterialName))
            {
                ProductTO product = new ProductTO();
                product.Manufacturer = material.MaterialManufacturer;
                product.Model = material.MaterialModel;
                product.Name = material.MaterialName;

                if (material.MaterialCustomProps != null)
                {
                    product.ImageUrl = material.MaterialCustomProps.THESourceProductImage != null ? material.MaterialCustomProps.THESourceProductImage.AbsoluteUri : null;
                    product.Url = material.MaterialCustomProps.THESourceProductPage != null ? material.MaterialCustomProps.THESourceProductPage.AbsoluteUri : null;
                }
                return product;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The product reuses the element id as its ID, and each Uri becomes its AbsoluteUri string
        /// or null.
        /// </summary>
        private ProductTO PopulateProduct(SweetsProduct product)
        {
            return new ProductTO()
            {
                ID = product.ElementId,
                Manufacturer = product.ManufacturerName,
                Model = product.Model,
                Name = product.Name,
                ImageUrl = product.THESourceProductImage != null ? product.THESourceProductImage.AbsoluteUri : null,
                Url = product.THESourceProductPage != null ? product.THESourceProductPage.AbsoluteUri : null
            };
        }

        private ProductTO PopulateProduct(NonSweetsProduct product)
        {
            return new ProductTO()
            {
                ID = product.ElementId,
                Manufacturer = product.ManufacturerName,
                Model = product.Model,
                Name = product.Name,
                ImageUrl = product.THESourceProductImage != null ? product.THESourceProductImage.AbsoluteUri : null,
                Url = product.THESourceProductPage != null ? product.THESourceProductPage.AbsoluteUri : null
            };
        }
    }

   
}
