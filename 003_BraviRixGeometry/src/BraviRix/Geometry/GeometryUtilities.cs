using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;

namespace BraviRix.Geometry
{
    public static class GeometryTolerance
    {
        /// <summary>
        /// The length under which two points are taken as one, in feet.
        /// </summary>
        public const double Length = 1e-6;
    }

    public static class CurveUtils
    {
        public static XYZ GetEndPoint(Curve curve, int index)
        {
            return curve.GetEndPoint(index);
        }

        /// <summary>
        /// The unit vector from the curve's start to its end.
        /// </summary>
        public static XYZ GetVectorOfCurve(this Curve curve)
        {
            return (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        }

        public static bool IsHorizontal(this Curve curve)
        {
            return Math.Abs(curve.GetEndPoint(0).Z - curve.GetEndPoint(1).Z) < GeometryTolerance.Length;
        }
    }

    public static class LineUtils
    {
        /// <summary>
        /// True when the lines have the same two end points, in either order.
        /// </summary>
        public static bool AreLinesEqual(Line a, Line b)
        {
            XYZ a0 = a.GetEndPoint(0), a1 = a.GetEndPoint(1), b0 = b.GetEndPoint(0), b1 = b.GetEndPoint(1);
            return (a0.IsAlmostEqualTo(b0, GeometryTolerance.Length) && a1.IsAlmostEqualTo(b1, GeometryTolerance.Length))
                || (a0.IsAlmostEqualTo(b1, GeometryTolerance.Length) && a1.IsAlmostEqualTo(b0, GeometryTolerance.Length));
        }

        /// <summary>
        /// True for a vertical line, False for a horizontal one, UseDefault for a sloped one.
        /// </summary>
        public static TriState IsLineVertical(Line line)
        {
            XYZ d = line.GetVectorOfCurve();
            if (Math.Abs(Math.Abs(d.Z) - 1) < GeometryTolerance.Length) return TriState.True;
            if (Math.Abs(d.Z) < GeometryTolerance.Length) return TriState.False;
            return TriState.UseDefault;
        }
    }

    public static class AngleUtils
    {
        /// <summary>
        /// The angle between the vectors in radians; null when either is missing or of zero length.
        /// </summary>
        public static double? GetAngleNullable(XYZ a, XYZ b)
        {
            if (a == null || b == null || a.IsZeroLength() || b.IsZeroLength()) return null;
            return a.AngleTo(b);
        }
    }

    public static class LocationUtils
    {
        public static Curve GetLocationCurveCurve(this Element e)
        {
            return (e?.Location as LocationCurve)?.Curve;
        }

        public static XYZ GetLocationPointPoint(this Element e)
        {
            return (e?.Location as LocationPoint)?.Point;
        }
    }

    public static class PolyLoopUtils
    {
        /// <summary>
        /// The edges of the closed loop, skipping those too short to be a line.
        /// </summary>
        public static IEnumerable<Line> GetLines(Application app, Polyloop loop)
        {
            IList<XYZ> points = loop.GetPoints();
            for (int i = 0; i < points.Count; i++)
            {
                XYZ a = points[i], b = points[(i + 1) % points.Count];
                if (a.DistanceTo(b) > GeometryTolerance.Length)
                    yield return Line.CreateBound(a, b);
            }
        }

        public static double GetPerimeter(Polyloop loop)
        {
            return GetLines(null, loop).Sum(l => l.Length);
        }
    }

    public static class VectorUtils
    {
        /// <summary>
        /// Whether the point lies left of the line through origin along direction, seen from up:
        /// True left, False right, UseDefault on the line.
        /// </summary>
        public static TriState isOnTheLeft(Application app, XYZ origin, XYZ direction, XYZ up, XYZ point)
        {
            double side = direction.CrossProduct(point - origin).DotProduct(up);
            if (Math.Abs(side) < GeometryTolerance.Length) return TriState.UseDefault;
            return side > 0 ? TriState.True : TriState.False;
        }
    }
}
