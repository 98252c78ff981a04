/*
 * Holds one exported product record whose Specs pair a price with a rounded quantity; it mirrors
 * NonSweetsProduct except for that spec type.
 */
using System;
using System.Collections.Generic;

namespace RalmeNo.Export
{
    public class SweetsProduct
    {
        public Uri THESourceProductPage { get; set; }
        public Uri THESourceProductImage { get; set; }
        public string Name { get; set; }
        public SweetsSpec Specs { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string FamilyName { get; set; }
        public string TypeName { get; set; }
        public string ManufacturerName { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// Cost is free text, kept apart from the typed Price inside Specs.
        /// </summary>
        public string Cost { get; set; }
        public string OmniClassNumber { get; set; }
        public string OmniClassTitle { get; set; }
        public string AssemblyCode { get; set; }
        public List<SweetsMaterialData> Materials { get; set; }

        /// <summary>
        /// Kept as text rather than as a Revit ElementId.
        /// </summary>
        public string ElementId { get; set; }
    }
}
