using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using BraviRix.ElementUtils;

namespace BraviRix.Revit.Extentions.InsertElements.VirtualGrid.Grouping
{
    public static class RvtGroup
    {
        /// <summary>
        /// The parameter holding the id of the virtual grid group an instance belongs to.
        /// </summary>
        public const string GroupIdParameter = "VG_GroupId";

        /// <summary>
        /// The family instances in the space whose group parameter holds the id.
        /// </summary>
        public static List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            return new FilteredElementCollector(space.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(fi => fi.Space?.Id == space.Id && fi.GetParameterValueString(GroupIdParameter) == groupID)
                .ToList();
        }
    }
}
