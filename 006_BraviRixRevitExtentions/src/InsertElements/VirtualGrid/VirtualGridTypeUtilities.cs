/*
 * Sorts a virtual grid family symbol into supply, return or sprinkler by comparing string
 * parameter values with constants in GlobalParametersVG. It checks them in a fixed order and falls
 * back to Return.
 */
using Autodesk.Revit.DB;

using BraviRix.ElementUtils;


namespace BraviRix.Revit.Extentions.InsertElements.VirtualGrid
{
    public static class VirtualGridTypeUtilities
    {
        /// <summary>
        /// A null symbol and an unmatched symbol both yield Return, so callers cannot tell a real
        /// return grid from an unrecognized one by the result alone.
        /// </summary>
        public static VirtualGridType GetGridType(FamilySymbol gridFs)

        {



            if (gridFs != null)
            {
                //供水
                try
                {
                    // Each check has its own try, so any exception while reading is discarded and
                    // the next check still runs.
                    var p = gridFs.GetParameter(GlobalParametersVG.VirtualGridClassificationTypeParameter);
                    if (p != null && p.AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSupply)
                    {

                        return VirtualGridType.Supply;

                    }

                }
                catch
                {
                }

                //回水
                try
                {
                    var p = gridFs.GetParameter(GlobalParametersVG.VirtualGridClassificationTypeParameter);
                    if (p != null && p.AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueReturn)
                    {
                        return VirtualGridType.Return;


                    }

                }
                catch
                {

                }
                try
                {
                    // Sprinkler is read from a different parameter and is checked last, so a
                    // supply or return classification wins.
                    var p = gridFs.GetParameter(GlobalParametersVG.VirtualGridSubComponentParameter);
                    if (p != null && p.AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                    {
                        return VirtualGridType.Sprinkler;


                    }

                }
                catch
                {

                }
               

            }
            // Fallback when the symbol is null or no check matched.
            return VirtualGridType.Return;



        }

    }
}
