/*
 * Optional product data attached to a material, read from custom parameters; SweetsMaterialData
 * sets every property here except ProjectBudget.
 */
using System;

namespace RalmeNo.Export
{
    public class SweetMaterialCustomProps
    {
        public Uri THESourceProductPage { get; set; }

        public Uri THESourceProductImage { get; set; }

        public string ManufacturerName { get; set; }

        public string Model { get; set; }

        public string Cost { get; set; }

        public string AssemblyCode { get; set; }

        public string ProjectBudget { get; set; }
    }
}
