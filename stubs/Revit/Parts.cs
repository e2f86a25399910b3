// Stand-in for the host (Revit API 2021): parts and their geometry, a solid of planar faces read
// from the model file (each face a list of closed loops, the first the outer one).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Options carries no settings in this stub, unlike Revit's Options, which holds the detail
    /// level, view and reference settings used when geometry is extracted.
    /// </summary>
    public class Options { }

    public class Edge : GeometryObject
    {
        private readonly Curve curve;
        internal Edge(Curve curve) { this.curve = curve; }
        public Curve AsCurve() { return curve; }
    }

    public class EdgeArray : IEnumerable
    {
        internal readonly List<Edge> items = new List<Edge>();
        public int Size { get { return items.Count; } }
        public Edge get_Item(int index) { return items[index]; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class EdgeArrayArray : IEnumerable
    {
        internal readonly List<EdgeArray> items = new List<EdgeArray>();
        public int Size { get { return items.Count; } }
        public EdgeArray get_Item(int index) { return items[index]; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public abstract class Face : GeometryObject
    {
        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();
        public double Area { get; internal set; }
    }

    public class PlanarFace : Face
    {
        public XYZ FaceNormal { get; internal set; }
    }

    public class FaceArray : IEnumerable
    {
        internal readonly List<Face> items = new List<Face>();
        public int Size { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal readonly List<GeometryObject> items = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Part : Element
    {
        internal Solid Solid { get; } = new Solid();

        /// <summary>
        /// Ignores its options argument and always returns one solid holding the part's faces,
        /// whereas Revit's get_Geometry follows the given Options.
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            var geometry = new GeometryElement();
            geometry.items.Add(Solid);
            return geometry;
        }
    }

    public static partial class ModelFile
    {
        internal static void ReadFaces(Part part, XElement node)
        {
            foreach (XElement f in node.Elements("Face"))
            {
                var face = new PlanarFace();
                foreach (XElement l in f.Elements("Loop"))
                {
                    var points = l.Elements("Point").Select(p => Point(p)).ToList();
                    var loop = new EdgeArray();
                    for (int i = 0; i < points.Count; i++)
                        loop.items.Add(new Edge(Line.CreateBound(points[i], points[(i + 1) % points.Count])));
                    face.EdgeLoops.items.Add(loop);
                    if (face.FaceNormal == null)
                    {
                        var polyloop = new Polyloop(points);
                        face.FaceNormal = polyloop.Direction;
                        face.Area = polyloop.ComputeArea();
                    }
                }
                part.Solid.Faces.items.Add(face);
            }
        }
    }
}
