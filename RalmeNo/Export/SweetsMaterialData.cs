/*
 * Describes one material as used by an exported product: its name, category, class, id,
 * manufacturer and model, its volume and area, whether it is applied as paint, and extra product
 * data in a SweetMaterialCustomProps. The Material constructor sets the paint flag before calling
 * GetDataFromMaterial, because the category text begins with a prefix chosen by that flag.
 * GetDataFromMaterial reads the name and class from the material, then scans every parameter and
 * copies those whose definition name matches one of AlviRo's names. Volume and area are not read
 * here; ExportHelper sets them and adds to them.
 */
using System;
using Autodesk.Revit.DB;
using RalmeNo.Utilities;

namespace RalmeNo.Export
{
    public class SweetsMaterialData
    {
        public string MaterialName { get; set; }

        public string MaterialCategory { get; set; }

        public string MaterialClass { get; set; }

        public string MaterialId { get; set; }

        public string MaterialManufacturer { get; set; }

        public string MaterialModel { get; set; }

        public double MaterialVolume { get; set; }

        public double MaterialArea { get; set; }

        public bool IsPaintMaterials { get; set; }

        /// <summary>
        /// Created by the parameterless constructor, which the Material constructor chains to, so
        /// it is not null after either constructor.
        /// </summary>
        public SweetMaterialCustomProps MaterialCustomProps;

        private Element parentElement { get; set; }

        /// <summary>
        /// Starts every text field as empty and both amounts at zero, so a null material leaves a
        /// record with these defaults.
        /// </summary>
        public SweetsMaterialData()
        {
            MaterialName = string.Empty;
            MaterialCategory = string.Empty;
            MaterialClass = string.Empty;
            MaterialId = string.Empty;
            MaterialManufacturer = string.Empty;
            MaterialModel = string.Empty;
            MaterialVolume = 0.0;
            MaterialArea = 0.0;
            MaterialCustomProps = new SweetMaterialCustomProps();     //add customm elements for Material
        }

        public SweetsMaterialData(Material material, bool isPaintMaterials = false)
            : this()
        {
            IsPaintMaterials = isPaintMaterials;

            GetDataFromMaterial(material);
        }

        /// <summary>
        /// MaterialCategory is reset to its prefix on each call, so calling this twice gives the
        /// same result rather than a doubled prefix. A null material changes nothing.
        /// </summary>
        public void GetDataFromMaterial(Material material)
        {
            if (material == null)
            {
                return;
            }

            MaterialName = material.Name ?? string.Empty;
            MaterialClass = material.MaterialClass ?? string.Empty;

            if (IsPaintMaterials)
            {
                MaterialCategory = "Material-As Paint-";
            }
            else
            {
                MaterialCategory = "Material-";
            }

            // If the material class is empty, a category from AlviRo is used instead; for
            // example, "Material-As Paint-" followed by that category.
            if (string.IsNullOrEmpty(MaterialClass))
            {
                var rawMaterialClass = AlviRo.GetMaterialCategory(material);
                MaterialCategory += rawMaterialClass;
            }
            else
            {
                // For a plain material of class "Masonry", this gives "Material-Masonry".
                MaterialCategory += MaterialClass;
            }

            MaterialId = material.Id.ToString();

            // Each parameter is checked against every name. A later parameter with the same name
            // overwrites an earlier value, and parameters without a value are skipped, so the
            // defaults stay in place.
            foreach (Parameter param in material.Parameters)
            {
                if (param.Definition.Name == AlviRo.MaterialManufacturer 
                    && param.HasValue)
                {
                    MaterialManufacturer = param.AsString();
                }

                if (param.Definition.Name == AlviRo.MaterialModel 
                    && param.HasValue)
                {
                    MaterialModel = param.AsString();
                }

                if (param.Definition.Name == AlviRo.CustMaterialSrcProdPageUrl 
                    && param.HasValue)
                {
                    var productPageValue = param.AsString();
                    if (!string.IsNullOrEmpty(productPageValue))
                    {
                        // A value typed without a scheme, such as "www.example.com/brick", is taken
                        // as an http address.
                        MaterialCustomProps.THESourceProductPage = new UriBuilder(productPageValue).Uri;
                    }
                }

                if (param.Definition.Name == AlviRo.CustMaterialSrcProdImageUrl 
                    && param.HasValue)
                {
                    var productImageValue = param.AsString();
                    if (!string.IsNullOrEmpty(productImageValue))
                    {
                        MaterialCustomProps.THESourceProductImage = new UriBuilder(productImageValue).Uri;
                    }
                }
                
                if (param.Definition.Name == AlviRo.CustMaterialManufacturer 
                    && param.HasValue)
                {
                    MaterialCustomProps.ManufacturerName = param.AsString() ?? string.Empty;
                }

                if (param.Definition.Name == AlviRo.CustMaterialModel 
                    && param.HasValue)
                {
                    MaterialCustomProps.Model = param.AsString() ?? string.Empty;
                }

                if (param.Definition.Name == AlviRo.CustMaterialCost 
                    && param.HasValue)
                {
                    // The cost is read as a number and stored as text in the current culture's "N"
                    // format; for example, 1234.5 becomes "1,234.50" under en-US.
                    var costValue = param.AsDouble();
                    MaterialCustomProps.Cost = costValue.ToString("N");
                }
                   
                if (param.Definition.Name == AlviRo.CustMaterialAssemblyCode 
                    && param.HasValue)
                {
                    MaterialCustomProps.AssemblyCode = param.AsString() ?? string.Empty;
                }
            }

            return;
        }
    }
}
