/*
 * Parameter access for elements. Name lookups go through GetParameter, built-in lookups go through
 * get_Parameter, and every write goes through Set, which converts the value to the parameter's
 * storage type. Reads check HasValue before converting. The boolean reader is built on the integer
 * reader.
 */
using Autodesk.Revit.DB;

namespace BraviRix.ElementUtils
{
    /// <summary>
    /// Reads and writes element parameters by name or built-in id. Every member tolerates a null
    /// element and a missing parameter: reads give the default, writes give false.
    /// </summary>
    public static class ParameterUtils
    {
        public static Parameter GetParameter(this Element e, string name)
        {
            // A null element short-circuits to null without any lookup.
            return e?.LookupParameter(name);
        }

        public static double GetParameterValueAsDoubleNotNullable(this Element e, string name)
        {
            Parameter p = GetParameter(e, name);
            // An unset parameter and a missing one both read as 0, so a stored zero cannot be told
            // apart from no value. The value is in internal units.
            return p != null && p.HasValue ? p.AsDouble() : 0;
        }

        public static double GetParameterValueAsDoubleNotNullable(this Element e, BuiltInParameter parameter)
        {
            Parameter p = e?.get_Parameter(parameter);
            return p != null && p.HasValue ? p.AsDouble() : 0;
        }

        public static string GetParameterValueString(this Element e, string name)
        {
            Parameter p = GetParameter(e, name);
            if (p == null) return null;
            // A non-string parameter gives its display text from AsValueString, formatted by the
            // project's units, not its raw number.
            return p.StorageType == StorageType.String ? p.AsString() : p.AsValueString();
        }

        public static int GetParameterValueAsInteger(this Element e, string name)
        {
            return GetParameterValueAsInteger(e, name, 0);
        }

        public static int GetParameterValueAsInteger(this Element e, string name, int defaultValue)
        {
            Parameter p = GetParameter(e, name);
            if (p == null || !p.HasValue) return defaultValue;
            // Double storage is truncated toward zero, for example 2.9 gives 2 and -2.9 gives -2.
            return p.StorageType == StorageType.Double ? (int)p.AsDouble() : p.AsInteger();
        }

        public static bool GetParameterValueAsBooleanNotNullable(this Element e, string name)
        {
            // Any nonzero stored value reads as true, and a missing or unset parameter reads as
            // false.
            return GetParameterValueAsInteger(e, name, 0) != 0;
        }

        /// <summary>
        /// The instance value, else the value of the element's type: a double for double storage.
        /// </summary>
        public static object GetParameterValueInstaceOrType(this Element e, string name)
        {
            // The type is consulted only when the instance has no parameter of that name at all.
            // An instance parameter that exists but has no value gives null without checking the
            // type.
            Parameter p = GetParameter(e, name) ?? GetParameter(ElementInfoUtils.GetObjectTypeAsElement(e), name);
            if (p == null || !p.HasValue) return null;
            switch (p.StorageType)
            {
                case StorageType.Double: return p.AsDouble();
                case StorageType.Integer: return p.AsInteger();
                case StorageType.ElementId: return p.AsElementId();
                default: return p.AsString();
            }
        }

        public static bool SetParameterValue(this Element e, string name, double value)
        {
            return Set(GetParameter(e, name), value);
        }

        public static bool SetParameterValue(this Element e, BuiltInParameter parameter, double value)
        {
            return Set(e?.get_Parameter(parameter), value);
        }

        public static bool SetParameterValue(this Element e, string name, int value)
        {
            return Set(GetParameter(e, name), value);
        }

        public static bool SetParameterValue(this Element e, string name, bool value)
        {
            // The bool goes to Set as 1 or 0, and Set then converts it to the parameter's storage
            // type, for example 1.0 for a double parameter or "1" for a string one.
            return Set(GetParameter(e, name), value ? 1 : 0);
        }

        public static bool SetParameterValue(this Element e, string name, string value)
        {
            return Set(GetParameter(e, name), value);
        }

        public static bool SetParameterValue(this Element e, string name, object value)
        {
            return Set(GetParameter(e, name), value);
        }

        /// <summary>
        /// Writes the value converted to the parameter's storage type.
        /// </summary>
        private static bool Set(Parameter p, object value)
        {
            // Read-only parameters and null values give false before any write is tried.
            if (p == null || p.IsReadOnly || value == null) return false;
            // Only a FormatException from the conversion is caught and turned into false; other
            // conversion exceptions pass to the caller. When Revit rejects the value, p.Set itself
            // returns false.
            try
            {
                switch (p.StorageType)
                {
                    // Conversion uses the invariant culture, so the string "1.5" becomes 1.5
                    // whatever the UI culture.
                    case StorageType.Double: return p.Set(System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
                    // Convert.ToInt32 rounds a double to the nearest even integer, so 2.5 becomes
                    // 2 and 3.5 becomes 4. This differs from the truncation used when reading.
                    case StorageType.Integer: return p.Set(System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture));
                    case StorageType.String: return p.Set(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    // ElementId parameters accept only an ElementId value; any other value gives
                    // false without conversion.
                    case StorageType.ElementId: return value is ElementId id && p.Set(id);
                }
            }
            catch (System.FormatException)
            {
            }
            return false;
        }
    }
}
