// Stand-in for RevitAPI (Autodesk.Revit.DB), not Revit's own assembly: the built-in categories with
// their English names and the built-in parameters the stand-in knows.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    internal static class CategoryTable
    {
        /// <summary>
        /// The names are fixed English strings, whereas Revit gives category names in the language
        /// of its user interface. Only the categories listed here exist in this stub.
        /// </summary>
        private static readonly Dictionary<BuiltInCategory, KeyValuePair<string, CategoryType>> _names = new Dictionary<BuiltInCategory, KeyValuePair<string, CategoryType>>
        {
            { BuiltInCategory.OST_Walls, Model("Walls") },
            { BuiltInCategory.OST_Windows, Model("Windows") },
            { BuiltInCategory.OST_StackedWalls, Model("Stacked Walls") },
            { BuiltInCategory.OST_Doors, Model("Doors") },
            { BuiltInCategory.OST_Floors, Model("Floors") },
            { BuiltInCategory.OST_Roofs, Model("Roofs") },
            { BuiltInCategory.OST_Ceilings, Model("Ceilings") },
            { BuiltInCategory.OST_Furniture, Model("Furniture") },
            { BuiltInCategory.OST_Columns, Model("Columns") },
            { BuiltInCategory.OST_Stairs, Model("Stairs") },
            { BuiltInCategory.OST_StairsRailing, Model("Railings") },
            { BuiltInCategory.OST_GenericModel, Model("Generic Models") },
            { BuiltInCategory.OST_GenericAnnotation, Of("Generic Annotations", CategoryType.Annotation) },
            { BuiltInCategory.OST_Rooms, Model("Rooms") },
            { BuiltInCategory.OST_CurtainWallPanels, Model("Curtain Panels") },
            { BuiltInCategory.OST_CurtainWallMullions, Model("Curtain Wall Mullions") },
            { BuiltInCategory.OST_TitleBlocks, Of("Title Blocks", CategoryType.Annotation) },
            { BuiltInCategory.OST_EdgeSlab, Model("Slab Edges") },
            { BuiltInCategory.OST_RoofSoffit, Model("Roof Soffits") },
            { BuiltInCategory.OST_Fascia, Model("Fascias") },
            { BuiltInCategory.OST_Gutter, Model("Gutters") },
            { BuiltInCategory.OST_Areas, Model("Areas") },
            { BuiltInCategory.OST_AreaSchemes, Of("Area Schemes", CategoryType.Internal) },
            { BuiltInCategory.OST_RasterImages, Of("Raster Images", CategoryType.Annotation) },
            { BuiltInCategory.OST_Schedules, Of("Schedules", CategoryType.Internal) },
            { BuiltInCategory.OST_Materials, Of("Materials", CategoryType.Internal) },
            { BuiltInCategory.OST_Casework, Model("Casework") },
            { BuiltInCategory.OST_ElectricalEquipment, Model("Electrical Equipment") },
            { BuiltInCategory.OST_ElectricalFixtures, Model("Electrical Fixtures") },
            { BuiltInCategory.OST_FurnitureSystems, Model("Furniture Systems") },
            { BuiltInCategory.OST_LightingFixtures, Model("Lighting Fixtures") },
            { BuiltInCategory.OST_MechanicalEquipment, Model("Mechanical Equipment") },
            { BuiltInCategory.OST_PlumbingFixtures, Model("Plumbing Fixtures") },
            { BuiltInCategory.OST_Parking, Model("Parking") },
            { BuiltInCategory.OST_Site, Model("Site") },
            { BuiltInCategory.OST_StructuralFraming, Model("Structural Framing") },
            { BuiltInCategory.OST_StructuralColumns, Model("Structural Columns") },
            { BuiltInCategory.OST_SpecialityEquipment, Model("Specialty Equipment") },
            { BuiltInCategory.OST_RvtLinks, Of("RVT Links", CategoryType.Internal) },
            { BuiltInCategory.OST_ProjectInformation, Of("Project Information", CategoryType.Internal) },
            { BuiltInCategory.OST_DuctCurves, Model("Ducts") },
            { BuiltInCategory.OST_DuctFitting, Model("Duct Fittings") },
            { BuiltInCategory.OST_DuctTerminal, Model("Air Terminals") },
            { BuiltInCategory.OST_DuctAccessory, Model("Duct Accessories") },
            { BuiltInCategory.OST_FlexDuctCurves, Model("Flex Ducts") },
            { BuiltInCategory.OST_Wire, Model("Wires") },
            { BuiltInCategory.OST_PipeCurves, Model("Pipes") },
            { BuiltInCategory.OST_PipeFitting, Model("Pipe Fittings") },
            { BuiltInCategory.OST_FlexPipeCurves, Model("Flex Pipes") },
            { BuiltInCategory.OST_PipeAccessory, Model("Pipe Accessories") },
            { BuiltInCategory.OST_TelephoneDevices, Model("Telephone Devices") },
            { BuiltInCategory.OST_SecurityDevices, Model("Security Devices") },
            { BuiltInCategory.OST_CommunicationDevices, Model("Communication Devices") },
            { BuiltInCategory.OST_DataDevices, Model("Data Devices") },
            { BuiltInCategory.OST_FireAlarmDevices, Model("Fire Alarm Devices") },
            { BuiltInCategory.OST_LightingDevices, Model("Lighting Devices") },
            { BuiltInCategory.OST_Sprinklers, Model("Sprinklers") },
            { BuiltInCategory.OST_CableTray, Model("Cable Trays") },
        };

        private static KeyValuePair<string, CategoryType> Model(string name) { return Of(name, CategoryType.Model); }
        private static KeyValuePair<string, CategoryType> Of(string name, CategoryType type) { return new KeyValuePair<string, CategoryType>(name, type); }

        internal static IEnumerable<Category> All()
        {
            return _names.Select(n => new Category(n.Key, n.Value.Key, n.Value.Value));
        }
    }

    /// <summary>The definitions of the built-in parameters, shared by every element.</summary>
    internal static class BuiltIn
    {
        /// <summary>
        /// Only these ten built-in parameters are defined here, while Revit defines every built-in
        /// parameter. Definition throws KeyNotFoundException for any other parameter, and Named
        /// gives null for an unknown name.
        /// </summary>
        private static readonly Dictionary<BuiltInParameter, InternalDefinition> _definitions = new[]
        {
            Define(BuiltInParameter.ALL_MODEL_MARK, "Mark", ParameterType.Text),
            Define(BuiltInParameter.ALL_MODEL_COST, "Cost", ParameterType.Currency),
            Define(BuiltInParameter.ALL_MODEL_FAMILY_NAME, "Family Name", ParameterType.Text),
            Define(BuiltInParameter.ALL_MODEL_TYPE_NAME, "Type Name", ParameterType.Text),
            Define(BuiltInParameter.ALL_MODEL_URL, "URL", ParameterType.URL),
            Define(BuiltInParameter.ALL_MODEL_MANUFACTURER, "Manufacturer", ParameterType.Text),
            Define(BuiltInParameter.ALL_MODEL_MODEL, "Model", ParameterType.Text),
            Define(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM, "Family and Type", ParameterType.Invalid),
            Define(BuiltInParameter.ROOM_AREA, "Area", ParameterType.Area),
            Define(BuiltInParameter.ROOM_LEVEL_ID, "Level", ParameterType.Invalid),
        }.ToDictionary(d => d.BuiltInParameter);

        private static InternalDefinition Define(BuiltInParameter id, string name, ParameterType type)
        {
            return new InternalDefinition(name, type, id) { ParameterGroup = BuiltInParameterGroup.PG_IDENTITY_DATA };
        }

        internal static InternalDefinition Definition(BuiltInParameter id) { return _definitions[id]; }

        internal static InternalDefinition Named(string name)
        {
            return _definitions.Values.FirstOrDefault(d => d.Name == name);
        }
    }
}
