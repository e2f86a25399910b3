// Stand-in for the host (Revit API 2021): unit conversion. Internal units are feet, square and
// cubic feet, kelvin, radians, and the SI power/energy units scaled by feet squared.
using System;

namespace Autodesk.Revit.DB
{
    public static class UnitUtils
    {
        private const double Foot = 0.3048;

        private static double Factor(DisplayUnitType unit, out double offset)
        {
            offset = 0;
            switch (unit)
            {
                case DisplayUnitType.DUT_METERS: return 1 / Foot;
                case DisplayUnitType.DUT_CENTIMETERS: return 0.01 / Foot;
                case DisplayUnitType.DUT_MILLIMETERS: return 0.001 / Foot;
                case DisplayUnitType.DUT_SQUARE_METERS: return 1 / (Foot * Foot);
                case DisplayUnitType.DUT_CUBIC_METERS: return 1 / (Foot * Foot * Foot);
                case DisplayUnitType.DUT_DECIMAL_DEGREES:
                case DisplayUnitType.DUT_DEGREES_AND_MINUTES: return Math.PI / 180;
                case DisplayUnitType.DUT_CELSIUS: offset = 273.15; return 1;
                case DisplayUnitType.DUT_WATTS: return 1 / (Foot * Foot);
                case DisplayUnitType.DUT_KILOWATTS: return 1000 / (Foot * Foot);
                case DisplayUnitType.DUT_KILOWATT_HOURS: return 3.6e6 / (Foot * Foot);
                case DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR: return 1 / (Foot * Foot * Foot) / 3600;
                case DisplayUnitType.DUT_LITERS_PER_SECOND_SQUARE_METER: return 0.001 / Foot;
                // Any unit not listed here converts with factor 1 and no offset in this stub, so
                // inches, for one, pass through unchanged, whereas Revit converts them to feet by
                // dividing by twelve.
                default: return 1;
            }
        }

        public static double ConvertToInternalUnits(double value, DisplayUnitType unit)
        {
            double factor = Factor(unit, out double offset);
            return (value + offset) * factor;
        }

        public static double ConvertFromInternalUnits(double value, DisplayUnitType unit)
        {
            double factor = Factor(unit, out double offset);
            return value / factor - offset;
        }
    }
}
