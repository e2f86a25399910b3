// Stand-in for the host (Revit API 2021): the element classes of a building model. Their
// properties read the element's parameters and location.
using System;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates the host's element classes, whose properties are read from parameters and
    /// locations, and adds a reader that fills in stub-only fields from the XML model file.
    /// </summary>
    public class WallType : ElementType
    {
        public WallKind Kind { get; set; } = WallKind.Basic;
        public double Width { get { return this.LookupParameter("Width")?.AsDouble() ?? 0; } }
    }

    public class Wall : Element
    {
        public WallType WallType { get { return Document.GetElement(TypeId) as WallType; } }
        public double Width { get { return WallType?.Width ?? 0; } }
        /// <summary>
        /// This property can be set here, but in Revit it is read-only and changes only through
        /// Flip.
        /// </summary>
        public bool Flipped { get; set; }

        /// <summary>The box of the location line.</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            // Revit's box encloses the wall's whole geometry, including its thickness and height,
            // but this one spans only the two ends of the location line.
            var curve = (Location as LocationCurve)?.Curve;
            if (curve == null) return null;
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            return new BoundingBoxXYZ
            {
                Min = new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)),
                Max = new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z))
            };
        }

        /// <summary>The exterior side: left of the location line's direction, or right when flipped.</summary>
        public XYZ Orientation
        {
            get
            {
                var line = (Location as LocationCurve)?.Curve as Line;
                if (line == null) return XYZ.BasisY;
                var o = XYZ.BasisZ.CrossProduct(line.Direction);
                return Flipped ? -o : o;
            }
        }
    }

    public class FloorType : ElementType { }
    public class Floor : Element { }
    public class RoofType : ElementType { }
    public class RoofBase : Element { }
    public class Ceiling : Element { }
    public class Phase : Element { }
    public class ReferencePlane : Element { }
    public class Family : Element { }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; set; }
    }

    public class Instance : Element { }

    public class FamilyInstance : Instance
    {
        public FamilySymbol Symbol { get { return Document.GetElement(TypeId) as FamilySymbol; } }
        /// <summary>
        /// This property can be set here, but in Revit it is read-only.
        /// </summary>
        public Element Host { get; set; }
        public Space Space { get { return Document.GetElement(SpaceId) as Space; } }
        /// <summary>The space the instance stands in (the host's part: loading).</summary>
        public ElementId SpaceId { get; set; } = ElementId.InvalidElementId;
        public double Rotation { get { return (Location as LocationPoint)?.Rotation ?? 0; } }
        /// <summary>
        /// This is derived from the location's rotation alone, whereas Revit's facing orientation
        /// also follows a flipped facing.
        /// </summary>
        public XYZ FacingOrientation { get { return new XYZ(-Math.Sin(Rotation), Math.Cos(Rotation), 0); } }
        public XYZ HandOrientation { get { return new XYZ(Math.Cos(Rotation), Math.Sin(Rotation), 0); } }
    }

    public class SpatialElement : Element
    {
        public string Number { get { return get_Parameter(BuiltInParameter.ROOM_NUMBER)?.AsString() ?? ""; } }
        public override string Name
        {
            get { return get_Parameter(BuiltInParameter.ROOM_NAME)?.AsString() ?? base.Name; }
            set { base.Name = value; }
        }
        public double Area { get { return get_Parameter(BuiltInParameter.ROOM_AREA)?.AsDouble() ?? 0; } }
        public double Volume { get { return get_Parameter(BuiltInParameter.ROOM_VOLUME)?.AsDouble() ?? 0; } }
        public Level Level { get { return Document.GetElement(LevelId) as Level; } }
    }

    public static partial class ModelFile
    {
        static partial void ReadSpecial(Element element, XElement node)
        {
            switch (element)
            {
                case WallType wallType when node.Attribute("kind") != null:
                    wallType.Kind = (WallKind)Enum.Parse(typeof(WallKind), (string)node.Attribute("kind"));
                    break;
                case Wall wall:
                    wall.Flipped = (bool?)node.Attribute("flipped") ?? false;
                    break;
                case FamilyInstance instance:
                    if (node.Attribute("host") != null) instance.Host = element.Document.GetElement(new ElementId((int)node.Attribute("host")));
                    if (node.Attribute("space") != null) instance.SpaceId = new ElementId((int)node.Attribute("space"));
                    if (instance.Location is LocationPoint point) point.Rotation = Number(node, "rotation") * Math.PI / 180;
                    break;
                case Part part:
                    ReadFaces(part, node);
                    break;
                case Space space when node.Attribute("room") != null:
                    space.RoomId = new ElementId((int)node.Attribute("room"));
                    break;
            }
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        public Room() { Category = Category.GetCategory(BuiltInCategory.OST_Rooms); }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
        public Space()
        {
            Category = Category.GetCategory(BuiltInCategory.OST_MEPSpaces);
            AddBuiltIn(BuiltInParameter.ROOM_HEAT_LOAD, StorageType.Double, DisplayUnitType.DUT_WATTS, null, false);
            AddBuiltIn(BuiltInParameter.ROOM_COOL_LOAD, StorageType.Double, DisplayUnitType.DUT_WATTS, null, false);
        }
        internal ElementId RoomId { get; set; } = ElementId.InvalidElementId;
        public Room Room { get { return Document.GetElement(RoomId) as Room; } }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : Element { }
}

namespace Autodesk.Revit.DB
{
    /// <summary>A linked model; the stand-in document holds none, so it shows no document.</summary>
    public class RevitLinkInstance : Instance
    {
        public Document GetLinkDocument() { return null; }
    }

    public partial class Document
    {
        /// <summary>The space whose energy model encloses the point (by the bounding box of its surfaces).</summary>
        public Mechanical.Space GetSpaceAtPoint(XYZ point, Phase phase)
        {
            // The phase argument is ignored here, while Revit looks for the space in the phase it
            // is given.
            var room = SpatialElementAt(point);
            return room as Mechanical.Space ?? Elements.OfType<Mechanical.Space>().FirstOrDefault(s => s.Room != null && s.Room == room);
        }

        public Architecture.Room GetRoomAtPoint(XYZ point, Phase phase)
        {
            // The phase is ignored here, and a point inside a space's box gives that space's room,
            // whereas Revit tests the room's own boundary in the given phase.
            var spatial = SpatialElementAt(point);
            return spatial as Architecture.Room ?? (spatial as Mechanical.Space)?.Room;
        }

        private SpatialElement SpatialElementAt(XYZ point)
        {
            if (EnergyModelSource == null) return null;
            foreach (var s in EnergyModelSource.Elements("Space"))
            {
                var points = s.Descendants("Point").Select(p => ModelFile.Point(p)).ToList();
                if (points.Count == 0) continue;
                const double e = 1e-6;
                if (point.X >= points.Min(p => p.X) - e && point.X <= points.Max(p => p.X) + e
                    && point.Y >= points.Min(p => p.Y) - e && point.Y <= points.Max(p => p.Y) + e
                    && point.Z >= points.Min(p => p.Z) - e && point.Z <= points.Max(p => p.Z) + e)
                    return GetElement(new ElementId((int)s.Attribute("room"))) as SpatialElement;
            }
            return null;
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing }
}
