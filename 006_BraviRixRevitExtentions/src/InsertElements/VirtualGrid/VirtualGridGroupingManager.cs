/*
 * Fetches the family instances that belong to a named group inside an MEP space by handing the
 * request to RvtGroup.
 */
using System.Collections.Generic;
using BraviRix.Revit.Extentions.InsertElements.Grouping;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BraviRix.Revit.Extentions.InsertElements.VirtualGrid.Grouping;
using Autodesk.Revit.DB.Mechanical;

namespace BraviRix.Revit.Extentions.InsertElements.VirtualGrid
{
    public class VirtualGridGroupingManager : IGroupingManager
    {
        public List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            // Both arguments pass through unchanged, so the result, including for an unknown group
            // ID, comes from RvtGroup.
            return RvtGroup.GetGroupElementsVG(space, groupID);
        }
    }
}
