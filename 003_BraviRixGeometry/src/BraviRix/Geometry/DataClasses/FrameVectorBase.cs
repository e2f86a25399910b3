using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace BraviRix.Geometry.DataClasses
{
    /// <summary>
    /// The local frame of an element: its normal, and the directions from left to right and from
    /// bottom to top seen against the normal.
    /// </summary>
    public class FrameVectorBase
    {
        public XYZ Normal { get; set; }
        public XYZ LeftToRight { get; set; }
        public XYZ BottomToTop { get; set; }
    }

    /// <summary>
    /// The outline of a face in a frame: lines in the frame's coordinates (x left to right, y
    /// bottom to top), the outer loop and the inner loops (openings).
    /// </summary>
    public class ProfileCurveModel
    {
        public List<Curve> OuterLoop { get; } = new List<Curve>();
        public List<List<Curve>> InnerLoops { get; } = new List<List<Curve>>();
    }
}
