using System;
using Autodesk.Revit.DB;

namespace BraviRix.Revit.UnitUtilities
{
    /// <summary>
    /// Conversion between the host's internal units and display units.
    /// </summary>
    public static class MyUnit
    {
        public static double CovertFromAPI(DisplayUnitType unit, double internalValue)
        {
            return UnitUtils.ConvertFromInternalUnits(internalValue, unit);
        }

        public static double CovertToAPI(this double value, DisplayUnitType unit)
        {
            return UnitUtils.ConvertToInternalUnits(value, unit);
        }

        /// <summary>
        /// The internal value in the document's display unit of the unit type, rounded to digits.
        /// </summary>
        public static double CovertFromAPI(Document doc, UnitType unitType, double internalValue, int digits)
        {
            DisplayUnitType unit = doc.GetUnits().GetFormatOptions(unitType).DisplayUnits;
            return Math.Round(UnitUtils.ConvertFromInternalUnits(internalValue, unit), digits);
        }
    }
}
