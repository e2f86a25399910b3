// Stand-in for the host (Revit API 2021): planes, sketch planes, model lines, phases of creation
// and the document's display units.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    public class Plane
    {
        private Plane(XYZ normal, XYZ origin) { Normal = normal.Normalize(); Origin = origin; }
        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) { return new Plane(normal, origin); }
    }

    public class SketchPlane : Element
    {
        public Plane Plane { get; private set; }

        public static SketchPlane Create(Document doc, Plane plane)
        {
            doc.CheckModifiable();
            return doc.Add(new SketchPlane { Plane = plane, Name = "Sketch plane" });
        }
    }

    public class CurveElement : Element
    {
        public Curve GeometryCurve { get; internal set; }
        public SketchPlane SketchPlane { get; internal set; }
    }

    public class ModelCurve : CurveElement
    {
        public ModelCurve() { Category = Category.GetCategory(BuiltInCategory.OST_Lines); }
    }

    public class FormatOptions
    {
        public FormatOptions(DisplayUnitType unit) { DisplayUnits = unit; }
        public DisplayUnitType DisplayUnits { get; set; }
    }

    /// <summary>The document's display units: metric.</summary>
    public class Units
    {
        /// <summary>
        /// The units are fixed here: length in metres, area in square metres, and so on, with
        /// DUT_GENERAL for every other unit type. Revit instead returns the format options set in
        /// the project's units.
        /// </summary>
        public FormatOptions GetFormatOptions(UnitType unitType)
        {
            switch (unitType)
            {
                case UnitType.UT_Length: return new FormatOptions(DisplayUnitType.DUT_METERS);
                case UnitType.UT_Area: return new FormatOptions(DisplayUnitType.DUT_SQUARE_METERS);
                case UnitType.UT_Volume: return new FormatOptions(DisplayUnitType.DUT_CUBIC_METERS);
                case UnitType.UT_Angle: return new FormatOptions(DisplayUnitType.DUT_DECIMAL_DEGREES);
                case UnitType.UT_HVAC_Temperature: return new FormatOptions(DisplayUnitType.DUT_CELSIUS);
                case UnitType.UT_HVAC_Power: return new FormatOptions(DisplayUnitType.DUT_WATTS);
                default: return new FormatOptions(DisplayUnitType.DUT_GENERAL);
            }
        }
    }

    public partial class Document
    {
        public Autodesk.Revit.Creation.Document Create { get { return new Autodesk.Revit.Creation.Document(this); } }
        public Units GetUnits() { return new Units(); }
    }

    public partial class Element
    {
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;
    }
}

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document document;
        internal Document(Autodesk.Revit.DB.Document document) { this.document = document; }

        /// <summary>
        /// No check is made that the curve lies in the sketch plane. Revit makes that check and
        /// throws an ArgumentException when the curve does not lie in the plane.
        /// </summary>
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            document.CheckModifiable();
            return document.Add(new ModelCurve { GeometryCurve = curve, SketchPlane = sketchPlane });
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public enum ProductType { Unknown, Revit, MEP, Architecture, Structure }
}

namespace Autodesk.Revit.DB
{
    /// <summary>An element id that may point into a linked document.</summary>
    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId)
        {
            HostElementId = hostElementId;
            LinkInstanceId = ElementId.InvalidElementId;
            LinkedElementId = ElementId.InvalidElementId;
        }

        public ElementId HostElementId { get; }
        public ElementId LinkInstanceId { get; }
        public ElementId LinkedElementId { get; }
    }
}
