using Autodesk.Revit.DB;

namespace BraviRix.Geometry.Geom
{
    public static class DrawUtils
    {
        /// <summary>
        /// Length of a drawn vector, in feet.
        /// </summary>
        private const double VectorLength = 3;

        /// <summary>
        /// Draws the instance's facing vector, and its hand vector when asked, as model lines from
        /// its location point, inside the caller's transaction. Nothing is drawn for a null
        /// instance or one without a location point.
        /// </summary>
        public static void DrawFamilyInstanceVectors(FamilyInstance instance, bool drawHandOrientation)
        {
            XYZ origin = instance?.GetLocationPointPoint();
            if (origin == null) return;
            DrawVector(instance.Document, origin, instance.FacingOrientation);
            if (drawHandOrientation)
                DrawVector(instance.Document, origin, instance.HandOrientation);
        }

        public static ModelCurve DrawVector(Document doc, XYZ origin, XYZ direction)
        {
            Line line = Line.CreateBound(origin, origin + direction.Normalize() * VectorLength);
            XYZ normal = direction.CrossProduct(XYZ.BasisZ).IsZeroLength() ? XYZ.BasisX : direction.CrossProduct(XYZ.BasisZ).Normalize();
            SketchPlane plane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, origin));
            return doc.Create.NewModelCurve(line, plane);
        }
    }
}
