/*
 * Holds one exported product record whose Specs carry a quantity but no price; apart from that
 * spec type its members match SweetsProduct one for one.
 */
using System;
using System.Collections.Generic;

namespace RalmeNo.Export
{
    public class NonSweetsProduct
    {
        public Uri THESourceProductPage { get; set; }
        public Uri THESourceProductImage { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// NonSweetsSpec has only Quantity, so the one price-like value in this record is the Cost
        /// string.
        /// </summary>
        public NonSweetsSpec Specs { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string FamilyName { get; set; }
        public string TypeName { get; set; }
        public string ManufacturerName { get; set; }
        public string Model { get; set; }
        public string Cost { get; set; }
        public string OmniClassNumber { get; set; }
        public string OmniClassTitle { get; set; }
        public string AssemblyCode { get; set; }
        public List<SweetsMaterialData> Materials { get; set; }

        public string ElementId { get; set; }
    }
}
