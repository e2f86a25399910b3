using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace BraviRix.Geometry
{
    public class LineComparer : IEqualityComparer<Line>
    {
        public bool Equals(Line x, Line y) => LineUtils.AreLinesEqual(x, y);
        public int GetHashCode(Line obj)
        {
            try
            {
                // Hash comes from both endpoint strings, in either order, as equality takes them.
                return CurveUtils.GetEndPoint(obj, 0).ToString().GetHashCode() ^ CurveUtils.GetEndPoint(obj, 1).ToString().GetHashCode();
            }
            catch {}
            // Reached only if reading an endpoint throws.
            return obj.GetHashCode();
        }
    }
}
