// Stand-in for RevitAPI (Autodesk.Revit.DB), not Revit's own assembly: the enumerations the add-in
// names, with Revit's integer values.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Only the members listed here exist, while Revit's enumeration has many more. A Revit integer
    /// cast to this type that is not in the list gives an unnamed value rather than an error.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_StackedWalls = -2000016,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Ceilings = -2000038,
        OST_Furniture = -2000080,
        OST_Columns = -2000100,
        OST_Stairs = -2000120,
        OST_StairsRailing = -2000126,
        OST_GenericAnnotation = -2000150,
        OST_GenericModel = -2000151,
        OST_Rooms = -2000160,
        OST_CurtainWallPanels = -2000170,
        OST_CurtainWallMullions = -2000171,
        OST_TitleBlocks = -2000280,
        OST_EdgeSlab = -2000260,
        OST_RoofSoffit = -2000262,
        OST_Fascia = -2000263,
        OST_Gutter = -2000264,
        OST_Areas = -2003200,
        OST_AreaSchemes = -2000510,
        OST_RasterImages = -2000560,
        OST_Schedules = -2000573,
        OST_Materials = -2000700,
        OST_Casework = -2001000,
        OST_ElectricalEquipment = -2001040,
        OST_ElectricalFixtures = -2001060,
        OST_FurnitureSystems = -2001100,
        OST_LightingFixtures = -2001120,
        OST_MechanicalEquipment = -2001140,
        OST_PlumbingFixtures = -2001160,
        OST_Parking = -2001180,
        OST_Site = -2001260,
        OST_StructuralFraming = -2001320,
        OST_StructuralColumns = -2001330,
        OST_SpecialityEquipment = -2001350,
        OST_RvtLinks = -2001352,
        OST_ProjectInformation = -2003101,
        OST_DuctCurves = -2008000,
        OST_DuctFitting = -2008010,
        OST_DuctTerminal = -2008013,
        OST_DuctAccessory = -2008016,
        OST_FlexDuctCurves = -2008020,
        OST_Wire = -2008039,
        OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049,
        OST_FlexPipeCurves = -2008050,
        OST_PipeAccessory = -2008055,
        OST_TelephoneDevices = -2008075,
        OST_SecurityDevices = -2008079,
        OST_CommunicationDevices = -2008081,
        OST_DataDevices = -2008083,
        OST_FireAlarmDevices = -2008085,
        OST_LightingDevices = -2008087,
        OST_Sprinklers = -2008099,
        OST_CableTray = -2008130,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_MARK = -1001203,
        ALL_MODEL_COST = -1001205,
        ELEM_FAMILY_AND_TYPE_PARAM = -1002052,
        ALL_MODEL_FAMILY_NAME = -1002002,
        ALL_MODEL_TYPE_NAME = -1002001,
        ALL_MODEL_URL = -1010107,
        ALL_MODEL_MANUFACTURER = -1010108,
        ALL_MODEL_MODEL = -1010109,
        ROOM_AREA = -1006902,
        ROOM_LEVEL_ID = -1006964,
        OPTION_SET_ID = -1002450,
        SCHEDULE_JOIN_COLUMN_PARAM = -1005217,
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_DATA = -5000100,
        PG_IDENTITY_DATA = -5000000,
        PG_MATERIALS = -5000114,
        PG_TEXT = -5000060,
        PG_GENERAL = -5000155,
    }

    public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }

    public enum ParameterType
    {
        Invalid = 0, Text = 1, Integer = 2, Number = 3, Length = 4, Area = 5, Volume = 6, Angle = 7,
        URL = 8, Material = 9, YesNo = 10, Currency = 24, Image = 131
    }

    public enum UnitType
    {
        UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Area = 1, UT_Volume = 2, UT_Angle = 3,
        UT_Number = 4, UT_Currency = 39
    }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2, DUT_CUSTOM = -1, DUT_METERS = 0, DUT_CENTIMETERS = 1, DUT_MILLIMETERS = 2,
        DUT_DECIMAL_FEET = 3, DUT_FEET_FRACTIONAL_INCHES = 4, DUT_FRACTIONAL_INCHES = 5, DUT_DECIMAL_INCHES = 6,
        DUT_ACRES = 7, DUT_HECTARES = 8, DUT_CUBIC_YARDS = 10, DUT_SQUARE_FEET = 11, DUT_SQUARE_METERS = 12,
        DUT_CUBIC_FEET = 13, DUT_CUBIC_METERS = 14, DUT_SQUARE_INCHES = 39, DUT_SQUARE_CENTIMETERS = 40,
        DUT_SQUARE_MILLIMETERS = 41, DUT_GENERAL = 141, DUT_CURRENCY = 142
    }

    public enum CategoryType { Invalid = 0, Model = 1, Annotation = 2, Internal = 3, AnalyticalModel = 4 }

    public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3, Pending = 4, Error = 5, Proceed = 6 }
}
