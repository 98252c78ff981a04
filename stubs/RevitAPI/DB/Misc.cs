// Stand-in for RevitAPI, not Revit's own assembly: small types and the namespaces the add-in
// names without using anything in them.
namespace Autodesk.Revit.DB
{
    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }
    }

    public abstract class GeometryObject { }

    public class Point : GeometryObject
    {
        private Point() { }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    public enum gbXMLBuildingType
    {
        AutomotiveFacility, ConventionCenter, Courthouse, DiningBarLoungeOrLeisure, DiningCafeteriaFastFood,
        DiningFamily, Dormitory, ExerciseCenter, FireStation, Gymnasium, HospitalOrHealthcare, Hotel, Library,
        Manufacturing, Motel, MotionPictureTheatre, MultiFamily, Museum, Office, ParkingGarage, Penitentiary,
        PerformingArtsTheater, PoliceStation, PostOffice, ReligiousBuilding, Retail, SchoolOrUniversity,
        SportsArena, TownHall, Transportation, Warehouse, Workshop
    }
}

namespace Autodesk.Revit.DB.Visual { internal static class Namespace { } }
namespace Autodesk.Revit.DB.ExtensibleStorage { internal static class Namespace { } }
namespace Autodesk.Revit.DB.Events { internal static class Namespace { } }
namespace Autodesk.Revit.DB.Structure { internal static class Namespace { } }

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyDataSettings : Element { }
}
