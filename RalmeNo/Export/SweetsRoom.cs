/*
 * Reads Sweets product data and room measurements out of the Revit model into plain objects.
 * SweetsProperties scans a ParameterMap for a fixed set of parameter names held on AlviRo and
 * copies each one it finds. SweetsRoom wraps a Room, and its GetSweetsRoomObj fills in the room's
 * level, geometry and identity, reads the Occupant parameter, and takes part of the product data
 * from a SweetsProperties built over the room's parameters. Product properties that are not found
 * stay null.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using RalmeNo.Utilities;
using Autodesk.Revit.DB.Architecture;

namespace RalmeNo.Export
{
    public class SweetsProperties
    {
        public Uri ProductPageUri { get; private set; }
        public Uri ProductImageUri { get; private set; }
        public string ProductManufacturer { get; private set; }
        public string ProductCost { get; private set; }
        public string ProductAssemblyCode { get; private set; }
        public string ProductModel { get; private set; }
        public string OmniClassNumber { get; private set; }
        public string OmniClassTitle { get; private set; }
        public string TypeImage { get; private set; }
        public bool HasProductUrlValue { get;  private set; }

        /// <summary>
        /// HasProductUrlValue becomes true only when a non-empty product URL is parsed.
        /// </summary>
        public SweetsProperties()
        {
            HasProductUrlValue = false;
        }
        public SweetsProperties(Autodesk.Revit.DB.ParameterMap pMap)
        {
            HasProductUrlValue = false;
            ParseProperties(pMap);
        }

        /// <summary>
        /// A null map leaves every property unset. Each block copies a value only when the name is
        /// present and the lookup is not null, so calling this again overwrites only the values it
        /// finds and never clears HasProductUrlValue.
        /// </summary>
        public void ParseProperties(Autodesk.Revit.DB.ParameterMap pMap)
        {
            if (pMap == null)
                return;

            if (pMap.Contains(AlviRo.ProductUrl))
            {
                var paramProp = pMap[AlviRo.ProductUrl];
                if (paramProp != null)
                {
                    var productUrl = paramProp.AsString();
                    if (!string.IsNullOrEmpty(productUrl))
                    {
                        // new Uri throws UriFormatException if the parameter text is not an
                        // absolute URI, and that ends the parsing of the remaining properties.
                        ProductPageUri = new System.Uri(productUrl);
                        HasProductUrlValue = true;
                    }
                 }
            }

            if (pMap.Contains(AlviRo.ProductImageUrl))
            {
                var paramProp = pMap[AlviRo.ProductImageUrl];
                if (paramProp != null)
                {
                    var productImageUrl = paramProp.AsString();
                    if (!string.IsNullOrEmpty(productImageUrl))
                    {
                        ProductImageUri = new Uri(productImageUrl);
                    }
                 }
             }

            if (pMap.Contains(AlviRo.ProductCost))
            {
                var paramProp = pMap[AlviRo.ProductCost];
                if (paramProp != null)
                {
                    // The cost is read as a number and formatted with the N format of the current
                    // culture; for example, 1234.5 becomes 1,234.50 under en-US.
                    ProductCost = paramProp.AsDouble().ToString("N");
                }
             }

            if (pMap.Contains(AlviRo.OmniClassNumber))
            {
                var paramProp = pMap[AlviRo.OmniClassNumber];
                if (paramProp != null)
                {
                    OmniClassNumber = paramProp.AsString();
                 }
             }

            if (pMap.Contains(AlviRo.OmniClassTitle))
            {
                var paramProp = pMap[AlviRo.OmniClassTitle];
                if (paramProp != null)
                {
                    OmniClassTitle = paramProp.AsString();
                }
             }


            if (pMap.Contains(AlviRo.ProductManufacturer))
            {
                var paramProp = pMap[AlviRo.ProductManufacturer];
                if (paramProp != null)
                {
                    ProductManufacturer = paramProp.AsString();
                }
            }

            if (pMap.Contains(AlviRo.ProductAssemblyCode))
            {
                var paramProp = pMap[AlviRo.ProductAssemblyCode];
                if (paramProp != null)
                {
                    ProductAssemblyCode = paramProp.AsString();
                }
            }

            if (pMap.Contains(AlviRo.ProductModel))
            {
                var paramProp = pMap[AlviRo.ProductModel];
                if (paramProp != null)
                {
                    ProductModel = paramProp.AsString();
                }
            }

            if (pMap.Contains(AlviRo.TypeImage))
            {
                var paramProp = pMap[AlviRo.TypeImage];
                if (paramProp != null)
                {
                    TypeImage = paramProp.AsString();
                }
            }
        }
    }

    /// <summary>
    /// Room data is filled in on demand: the constructor only stores the room, and every property
    /// stays at its default until GetSweetsRoomObj runs.
    /// </summary>
    public class SweetsRoom
    {
        private readonly Room roomObj;
        public string Level          { get; private set; }
        public string UpperLimit     { get; private set; }   
        public double LimitOffset    { get; private set; }
        public double BaseOffset     { get; private set; }
        public double Area           { get; private set; }
        public double Perimeter      { get; private set; }
        public double UnboundedHeight {get; private set;}
        public double Volume         { get; private set;}
        public string Name           { get; private set;}
        public string Number         { get; private set;}
        public string Occupant       { get; private set; }
        // sweets params
        public Uri ProductPageUri    { get; private set; }
        public Uri ProductImageUri   { get; private set; }
        public string ManufacturerName { get; private set; }
        public string Model          { get; private set; }
       
        public string Cost           { get; private set; }
        public string AssemblyCode   { get; private set; }
        public string Category       { get; private set; }
        public string ElementId      { get; private set; }
          

        public SweetsRoom(Autodesk.Revit.DB.Architecture.Room room)
        {
            roomObj = room;
        }

        /// <summary>
        /// Fills the properties from the stored room and returns this same instance, or null when
        /// the room was null; calling it again re-reads the room's current values.
        /// </summary>
        public SweetsRoom GetSweetsRoomObj()
        {
            if (roomObj == null)
                return null;

            // With no level or no upper limit the matching property stays null, while a level
            // without a name gives an empty string.
            if (roomObj.Level != null)
                Level = roomObj.Level.Name ?? string.Empty;

            if(roomObj.UpperLimit != null)
                UpperLimit = roomObj.UpperLimit.Name ?? string.Empty; 

            // Offsets, area, perimeter, height and volume are copied as Revit reports them, in its
            // internal units.
            LimitOffset = roomObj.LimitOffset;
            BaseOffset = roomObj.BaseOffset;
            Area = roomObj.Area;
            Perimeter = roomObj.Perimeter;
            UnboundedHeight = roomObj.UnboundedHeight;
            Volume = roomObj.Volume;
            Name = roomObj.Name;
            Number = roomObj.Number;
            // Occupant defaults to empty and is overwritten with the Occupant parameter's string
            // value when that parameter is found.
            Occupant = string.Empty;

            var paramOccupant = AlviRo.GetParameter(roomObj, "Occupant");
            if (paramOccupant != null)
            {
                Occupant = paramOccupant.AsString();
            }
            
            // Only the page and image links, manufacturer, model, cost and assembly code are
            // carried over; the OmniClass and type image values parsed here are not copied.
            var sweetsProp = new SweetsProperties(roomObj.ParametersMap);

            ProductPageUri = sweetsProp.ProductPageUri;
            ProductImageUri = sweetsProp.ProductImageUri;
            ManufacturerName = sweetsProp.ProductManufacturer;
            Model = sweetsProp.ProductModel;
            Cost = sweetsProp.ProductCost;
            AssemblyCode = sweetsProp.ProductAssemblyCode;

            if(roomObj.Category != null)
                Category = roomObj.Category.Name ?? string.Empty;

            // The element id is kept in its string form.
            ElementId = roomObj.Id.ToString();

            return this;
        }
    }
}
