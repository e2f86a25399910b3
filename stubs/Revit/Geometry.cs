// Stand-in for the host (Revit API 2021): points, vectors, curves, locations and polyloops.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates the host's points, vectors, curves and locations with plain arithmetic, where
    /// vectors are immutable and every operator returns a new XYZ.
    /// </summary>
    public class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0);
        public static readonly XYZ BasisX = new XYZ(1, 0, 0);
        public static readonly XYZ BasisY = new XYZ(0, 1, 0);
        public static readonly XYZ BasisZ = new XYZ(0, 0, 1);

        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public XYZ() : this(0, 0, 0) { }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double this[int i] { get { return i == 0 ? X : i == 1 ? Y : Z; } }

        public double GetLength() { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        public XYZ Normalize() { double l = GetLength(); return l == 0 ? Zero : this / l; }
        public double DotProduct(XYZ o) { return X * o.X + Y * o.Y + Z * o.Z; }
        public XYZ CrossProduct(XYZ o) { return new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X); }
        public double DistanceTo(XYZ o) { return (this - o).GetLength(); }
        public bool IsZeroLength() { return GetLength() < 1e-9; }
        public bool IsAlmostEqualTo(XYZ o) { return IsAlmostEqualTo(o, 1e-9); }
        public bool IsAlmostEqualTo(XYZ o, double tolerance) { return DistanceTo(o) <= tolerance; }

        public double AngleTo(XYZ o)
        {
            double l = GetLength() * o.GetLength();
            if (l == 0) return 0;
            return Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(o) / l)));
        }

        /// <summary>Angle from this vector to the other, in the plane of the normal, 0 to 2 pi counter-clockwise.</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var n = normal.Normalize();
            var a = this - n * DotProduct(n);
            var b = right - n * right.DotProduct(n);
            double angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ operator +(XYZ a, XYZ b) { return new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static XYZ operator -(XYZ a, XYZ b) { return new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static XYZ operator -(XYZ a) { return new XYZ(-a.X, -a.Y, -a.Z); }
        public static XYZ operator *(XYZ a, double f) { return new XYZ(a.X * f, a.Y * f, a.Z * f); }
        public static XYZ operator *(double f, XYZ a) { return a * f; }
        public static XYZ operator /(XYZ a, double f) { return new XYZ(a.X / f, a.Y / f, a.Z / f); }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000}, {2:0.000000000})", X, Y, Z);
        }
    }

    public abstract class GeometryObject { }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract double Length { get; }
    }

    public class Line : Curve
    {
        private readonly XYZ start, end;

        private Line(XYZ start, XYZ end) { this.start = start; this.end = end; }

        public static Line CreateBound(XYZ start, XYZ end)
        {
            // The 1e-6 foot limit is far below the host's short-curve tolerance of about 1/32
            // inch, so this stub builds lines that Revit would refuse as too short.
            if (start.DistanceTo(end) < 1e-6) throw new Exceptions.ArgumentException("The curve is too short.");
            return new Line(start, end);
        }

        public override XYZ GetEndPoint(int index) { return index == 0 ? start : end; }
        public override double Length { get { return start.DistanceTo(end); } }
        public XYZ Direction { get { return (end - start).Normalize(); } }
    }

    public class CurveArray : IEnumerable
    {
        private readonly List<Curve> items = new List<Curve>();
        public void Append(Curve curve) { items.Add(curve); }
        public int Size { get { return items.Count; } }
        public Curve get_Item(int index) { return items[index]; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public abstract class Location { }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; set; }
        /// <summary>
        /// This property can be set here, but in Revit it is read-only and changes only when the
        /// element is rotated.
        /// </summary>
        public double Rotation { get; set; }
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }
    }

    /// <summary>A closed planar loop of points.</summary>
    public class Polyloop
    {
        private readonly List<XYZ> points;

        public Polyloop(IEnumerable<XYZ> points) { this.points = points.ToList(); }

        public IList<XYZ> GetPoints() { return points.ToList(); }

        // Newell's method: the vector normal to the loop whose length is twice its area.
        private XYZ AreaVector()
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < points.Count; i++)
            {
                XYZ a = points[i], b = points[(i + 1) % points.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z);
                y += (a.Z - b.Z) * (a.X + b.X);
                z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new XYZ(x, y, z);
        }

        public double ComputeArea() { return AreaVector().GetLength() / 2; }

        /// <summary>The loop's normal: counter-clockwise points give the outward direction.</summary>
        public XYZ Direction { get { return AreaVector().Normalize(); } }

        public XYZ Centroid
        {
            get
            {
                if (points.Count == 0) return XYZ.Zero;
                var sum = points.Aggregate(XYZ.Zero, (s, p) => s + p);
                return sum / points.Count;
            }
        }
    }
}
