using System.Linq;
using Autodesk.Revit.DB;

namespace BraviRix.ElementUtils.PartUtilities
{
    public static class PartUtilities
    {
        /// <summary>
        /// The planar face of the part that faces the direction most nearly; null for a part with
        /// no planar face.
        /// </summary>
        public static Face GetPartFrontFace(XYZ normal, Part part)
        {
            return part.get_Geometry(new Options()).OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()).OfType<PlanarFace>()
                .OrderByDescending(f => f.FaceNormal.DotProduct(normal.Normalize())).FirstOrDefault();
        }
    }
}
