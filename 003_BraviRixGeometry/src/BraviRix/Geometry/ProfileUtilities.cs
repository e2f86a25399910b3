/*
 * Splits a face's edge loops into an outline and openings and projects them into a flat frame.
 * BaseProfileManager reads the face's loops and sorts them by enclosed area, so the largest
 * becomes the outline and the rest become openings. GetFaceProfileModel asks BaseProfileManager
 * for the outline and, when asked, for the inner loops. Each request reads and sorts the loops
 * again. Every curve is then passed through InFrame, which maps it into the two-direction frame.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BraviRix.Geometry.DataClasses;

namespace BraviRix.Geometry
{
    public static class CurveArrayExtensions
    {
        public static List<Curve> ToList(this CurveArray curves)
        {
            return curves.Cast<Curve>().ToList();
        }
    }

    /// <summary>
    /// The edge loops of a face: the outer one is the loop enclosing the largest area, the others
    /// are its openings.
    /// </summary>
    public static class BaseProfileManager
    {
        private static List<List<Curve>> Loops(Face face)
        {
            // Each loop's area is the area of the polygon through its curves' start points, so an
            // arc counts only by its end points. Sorting by descending area puts the largest loop
            // first.
            return face.EdgeLoops.Cast<EdgeArray>().Select(loop => loop.Cast<Edge>().Select(e => e.AsCurve()).ToList())
                .OrderByDescending(loop => new Polyloop(loop.Select(c => c.GetEndPoint(0))).ComputeArea()).ToList();
        }

        public static CurveArray CalculateProfileFromFace(Face face)
        {
            var outline = new CurveArray();
            // A face with no loops gives an empty CurveArray, not null.
            foreach (Curve curve in Loops(face).FirstOrDefault() ?? new List<Curve>())
                outline.Append(curve);
            return outline;
        }

        public static List<List<Curve>> CalculateInnerLoopsFromFace(Face face)
        {
            // Skip(1) drops the outer loop, so a face with a single loop gives an empty list.
            return Loops(face).Skip(1).ToList();
        }
    }

    public static class ProfileCurveUtils
    {
        /// <summary>
        /// The face's outline in the frame given by the two directions, with its openings when asked.
        /// </summary>
        public static ProfileCurveModel GetFaceProfileModel(Face face, XYZ leftToRight, XYZ bottomToTop, bool includeInnerLoops)
        {
            var model = new ProfileCurveModel();
            model.OuterLoop.AddRange(BaseProfileManager.CalculateProfileFromFace(face).ToList().Select(c => InFrame(c, leftToRight, bottomToTop)));
            if (includeInnerLoops)
                foreach (List<Curve> loop in BaseProfileManager.CalculateInnerLoopsFromFace(face))
                    model.InnerLoops.Add(loop.Select(c => InFrame(c, leftToRight, bottomToTop)).ToList());
            return model;
        }

        private static Curve InFrame(Curve curve, XYZ leftToRight, XYZ bottomToTop)
        {
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            // Each end point is dotted with the two directions to give x and y, and z is set to 0.
            // For example, (2,3,5) with leftToRight (1,0,0) and bottomToTop (0,0,1) becomes
            // (2,5,0). Every curve becomes a straight line between its end points. An edge running
            // along the face normal collapses to one point, which Line.CreateBound rejects.
            return Line.CreateBound(new XYZ(a.DotProduct(leftToRight), a.DotProduct(bottomToTop), 0), new XYZ(b.DotProduct(leftToRight), b.DotProduct(bottomToTop), 0));
        }
    }
}
