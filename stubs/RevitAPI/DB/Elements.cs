// Stand-in for RevitAPI (Autodesk.Revit.DB and its discipline namespaces), not Revit's own
// assembly: the element classes in Revit's hierarchy, holding what the model file gives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementType : Element
    {
        internal string _familyName = string.Empty;

        public virtual string FamilyName { get { return _familyName; } }

        public virtual ElementType Duplicate(string name)
        {
            if (Document._elements.Values.OfType<ElementType>().Any(t => t.GetType() == GetType() && t.Name == name && t.FamilyName == FamilyName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name " + name + " is already in use.");
            var copy = (ElementType)MemberwiseClone();
            copy.UniqueId = null;
            copy._name = name;
            ModelFile.CopyParameters(this, copy);
            return Document.AddElement(copy);
        }

        internal override IEnumerable<Parameter> AllParameters()
        {
            foreach (Parameter p in base.AllParameters()) yield return p;
            yield return new Parameter(this, BuiltIn.Definition(BuiltInParameter.ALL_MODEL_FAMILY_NAME), StorageType.String, FamilyName) { IsReadOnly = true };
            yield return new Parameter(this, BuiltIn.Definition(BuiltInParameter.ALL_MODEL_TYPE_NAME), StorageType.String, Name) { IsReadOnly = true };
        }
    }

    public class HostObjAttributes : ElementType
    {
        internal CompoundStructure _structure;
        public CompoundStructure GetCompoundStructure() { return _structure; }
    }

    public enum WallKind { Unknown = -1, Basic = 0, Curtain = 1, Stacked = 2 }

    public class WallType : HostObjAttributes
    {
        internal WallKind _kind = WallKind.Basic;
        public WallKind Kind { get { return _kind; } }
    }
    public class FloorType : HostObjAttributes { }
    public class CeilingType : HostObjAttributes { }
    public class RoofType : HostObjAttributes { }
    public class HostedSweepType : HostObjAttributes { }

    public class Family : Element
    {
        internal ElementId _categoryId = ElementId.InvalidElementId;
        /// <summary>The family file the family was loaded from, empty when it has none.</summary>
        internal string _path;

        public ElementId FamilyCategoryId { get { return _categoryId; } }

        public ISet<ElementId> GetFamilySymbolIds()
        {
            return new HashSet<ElementId>(Document._elements.Values.OfType<FamilySymbol>().Where(s => s._familyId.Equals(Id)).Select(s => s.Id));
        }
    }

    public class FamilySymbol : ElementType
    {
        internal ElementId _familyId = ElementId.InvalidElementId;

        public Family Family { get { return Document.GetElement(_familyId) as Family; } }
        public override string FamilyName { get { return Family == null ? _familyName : Family.Name; } }
        public bool IsActive { get; private set; }
        /// <summary>
        /// Activate only sets IsActive in this stub, with no transaction check and no regeneration,
        /// unlike Revit, where activating a symbol changes the document, so it must run inside an
        /// open transaction.
        /// </summary>
        public void Activate() { IsActive = true; }
    }

    public class PanelType : FamilySymbol { }
    public class MullionType : FamilySymbol { }

    public class Instance : Element { }

    public class FamilyInstance : Instance
    {
        internal List<ElementId> _subComponents = new List<ElementId>();

        public FamilySymbol Symbol
        {
            get { return Document.GetElement(GetTypeId()) as FamilySymbol; }
            set { ChangeTypeId(value.Id); }
        }

        public Element Host { get; internal set; }
        public ICollection<ElementId> GetSubComponentIds() { return new List<ElementId>(_subComponents); }
    }

    public class Panel : FamilyInstance
    {
        public PanelType PanelType { get { return Document.GetElement(GetTypeId()) as PanelType; } set { ChangeTypeId(value.Id); } }
    }

    public class Mullion : FamilyInstance
    {
        public MullionType MullionType { get { return Document.GetElement(GetTypeId()) as MullionType; } set { ChangeTypeId(value.Id); } }
    }

    public class HostObject : Element { }

    public class Wall : HostObject
    {
        internal CurtainGrid _curtainGrid;
        internal List<ElementId> _stackedMembers = new List<ElementId>();

        public WallType WallType
        {
            get { return Document.GetElement(GetTypeId()) as WallType; }
            set { ChangeTypeId(value.Id); }
        }

        public CurtainGrid CurtainGrid { get { return _curtainGrid; } }
        public bool IsStackedWall { get { return _stackedMembers.Count > 0; } }
        public IList<ElementId> GetStackedWallMemberIds() { return new List<ElementId>(_stackedMembers); }
    }

    public class CeilingAndFloor : HostObject { }

    public class Floor : CeilingAndFloor
    {
        public FloorType FloorType
        {
            get { return Document.GetElement(GetTypeId()) as FloorType; }
            set { ChangeTypeId(value.Id); }
        }
    }

    public class Ceiling : CeilingAndFloor { }

    public class RoofBase : HostObject
    {
        public RoofType RoofType
        {
            get { return Document.GetElement(GetTypeId()) as RoofType; }
            set { ChangeTypeId(value.Id); }
        }
    }

    public class FootPrintRoof : RoofBase { }
    public class ExtrusionRoof : RoofBase { }
    public class HostedSweep : HostObject { }
    public class Fascia : HostedSweep
    {
        public FasciaType FasciaType { get { return Document.GetElement(GetTypeId()) as FasciaType; } set { ChangeTypeId(value.Id); } }
    }

    public class Gutter : HostedSweep
    {
        public GutterType GutterType { get { return Document.GetElement(GetTypeId()) as GutterType; } set { ChangeTypeId(value.Id); } }
    }

    public class SlabEdge : HostedSweep
    {
        public SlabEdgeType SlabEdgeType { get { return Document.GetElement(GetTypeId()) as SlabEdgeType; } set { ChangeTypeId(value.Id); } }
    }

    public class FasciaType : HostedSweepType { }
    public class GutterType : HostedSweepType { }
    public class SlabEdgeType : HostedSweepType { }

    public class CurtainGrid
    {
        internal List<ElementId> _panels = new List<ElementId>();
        internal List<ElementId> _mullions = new List<ElementId>();

        public ICollection<ElementId> GetPanelIds() { return new List<ElementId>(_panels); }
        public ICollection<ElementId> GetMullionIds() { return new List<ElementId>(_mullions); }
    }

    public enum MaterialFunctionAssignment { None = 0, Structure = 1, Substrate = 2, Insulation = 3, Finish1 = 4, Finish2 = 5, Membrane = 100, StructuralDeck = 200 }

    public enum WallSweepType { Sweep = 0, Reveal = 1 }

    public class CompoundStructure
    {
        internal List<CompoundStructureLayer> _layers = new List<CompoundStructureLayer>();
        internal List<WallSweepInfo> _sweeps = new List<WallSweepInfo>();

        public IList<CompoundStructureLayer> GetLayers() { return new List<CompoundStructureLayer>(_layers); }
        public IList<WallSweepInfo> GetWallSweepsInfo(WallSweepType wallSweepType) { return _sweeps.Where(s => s.WallSweepType == wallSweepType).ToList(); }
    }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer() { MaterialId = ElementId.InvalidElementId; }
        public ElementId MaterialId { get; set; }
        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
    }

    public class WallSweepInfo
    {
        /// <summary>
        /// The vertical argument is ignored here, so the sweep keeps no orientation, unlike Revit,
        /// where WallSweepInfo stores it as IsVertical.
        /// </summary>
        public WallSweepInfo(WallSweepType wallSweepType, bool vertical)
        {
            WallSweepType = wallSweepType;
            MaterialId = ElementId.InvalidElementId;
            ProfileId = ElementId.InvalidElementId;
        }
        public WallSweepType WallSweepType { get; private set; }
        public ElementId MaterialId { get; set; }
        public ElementId ProfileId { get; set; }
    }

    public class Material : Element
    {
        public string MaterialCategory { get; set; }
        public string MaterialClass { get; set; }
    }

    public class ProjectInfo : Element
    {
        public string Name { get { return Text("Project Name"); } set { SetText("Project Name", value); } }
        public string Number { get { return Text("Project Number"); } set { SetText("Project Number", value); } }
        public string Address { get { return Text("Project Address"); } set { SetText("Project Address", value); } }
        public string ClientName { get { return Text("Client Name"); } set { SetText("Client Name", value); } }
        public string Status { get { return Text("Project Status"); } set { SetText("Project Status", value); } }
        public string IssueDate { get { return Text("Project Issue Date"); } set { SetText("Project Issue Date", value); } }
        public string Author { get { return Text("Author"); } set { SetText("Author", value); } }
        public string BuildingName { get { return Text("Building Name"); } set { SetText("Building Name", value); } }
        public string OrganizationName { get { return Text("Organization Name"); } set { SetText("Organization Name", value); } }
        public string OrganizationDescription { get { return Text("Organization Description"); } set { SetText("Organization Description", value); } }

        private string Text(string name)
        {
            Parameter p = LookupParameter(name);
            return p == null ? null : p.AsString();
        }

        private void SetText(string name, string value)
        {
            Parameter p = LookupParameter(name) ?? AddParameter(new InternalDefinition(name, ParameterType.Text, BuiltInParameter.INVALID) { ParameterGroup = BuiltInParameterGroup.PG_IDENTITY_DATA }, StorageType.String, null);
            p.Set(value);
        }
    }

    public class RevitLinkType : ElementType { }
    public class RevitLinkInstance : Instance { }

    public class Level : Element { }
    public class DesignOption : Element { }

    public class View : Element
    {
        public string ViewName { get { return Name; } set { Name = value; } }
    }

    public class TableView : View { }

    /// <summary>An image element; the stand-in keeps the path it was loaded from.</summary>
    public class ImageType : ElementType
    {
        public string Path { get; private set; }
        internal void SetPath(string path) { Path = path; }

        public static ImageType Create(Document document, string path)
        {
            if (!File.Exists(path))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The image file " + path + " does not exist.");
            ImageType image = document.Create<ImageType>(System.IO.Path.GetFileName(path), document.Settings.Categories.get_Item(BuiltInCategory.OST_RasterImages));
            image.Path = path;
            return image;
        }

        public void ReloadFrom(string path)
        {
            string old = Path;
            Document.Modify("image " + Id + " reloaded from " + path, () => Path = old);
            Path = path;
        }
    }

    public class SpatialElement : Element
    {
        public double Area { get; internal set; }
        public string Number { get; set; }
        public Level Level { get { return Document.GetElement(LevelId) as Level; } }
    }

    public class Area : SpatialElement { }
    public class AreaScheme : Element { }

    public class MEPCurve : Element { }
    public class MEPCurveType : ElementType { }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        public Level UpperLimit { get { return Document.GetElement(_upperLimitId) as Level; } }
        internal ElementId _upperLimitId = ElementId.InvalidElementId;
        public double LimitOffset { get; internal set; }
        public double BaseOffset { get; internal set; }
        public double Volume { get; internal set; }
        public double Perimeter { get; internal set; }
        public double UnboundedHeight { get; internal set; }
    }

    public class Stairs : Element { }
    public class StairsType : ElementType { }
    public class Railing : Element { }
    public class RailingType : ElementType { }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        public DuctType DuctType { get { return Document.GetElement(GetTypeId()) as DuctType; } set { ChangeTypeId(value.Id); } }
    }

    public class DuctType : MEPCurveType { }

    public class FlexDuct : MEPCurve
    {
        public FlexDuctType FlexDuctType { get { return Document.GetElement(GetTypeId()) as FlexDuctType; } set { ChangeTypeId(value.Id); } }
    }

    public class FlexDuctType : MEPCurveType { }
    public class Space : SpatialElement { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        public PipeType PipeType { get { return Document.GetElement(GetTypeId()) as PipeType; } set { ChangeTypeId(value.Id); } }
    }

    public class PipeType : MEPCurveType { }

    public class FlexPipe : MEPCurve
    {
        public FlexPipeType FlexPipeType { get { return Document.GetElement(GetTypeId()) as FlexPipeType; } set { ChangeTypeId(value.Id); } }
    }

    public class FlexPipeType : MEPCurveType { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class Wire : MEPCurve { }
    public class WireType : ElementType { }
    public class CableTrayConduitBase : MEPCurve { }
    public class CableTray : CableTrayConduitBase { }
    public class CableTrayConduitBaseType : MEPCurveType { }
    public class CableTrayType : CableTrayConduitBaseType { }
}
