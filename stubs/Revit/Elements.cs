// Stand-in for the host (Revit API 2021): elements, ids, categories and parameters of the
// in-memory document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public ElementId(BuiltInParameter parameter) { IntegerValue = (int)parameter; }

        public int IntegerValue { get; }

        public override bool Equals(object obj) { return obj is ElementId other && other.IntegerValue == IntegerValue; }
        public override int GetHashCode() { return IntegerValue; }
        public override string ToString() { return IntegerValue.ToString(); }

        public static bool operator ==(ElementId a, ElementId b)
        {
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
            return a.Equals(b);
        }

        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }

    public class Category
    {
        internal Category(BuiltInCategory builtIn, string name)
        {
            BuiltInCategory = builtIn;
            Name = name;
            Id = new ElementId(builtIn);
        }

        public ElementId Id { get; }
        public string Name { get; }
        public BuiltInCategory BuiltInCategory { get; }

        private static readonly Dictionary<BuiltInCategory, Category> all = new Dictionary<BuiltInCategory, Category>();

        public static Category GetCategory(BuiltInCategory builtIn)
        {
            if (builtIn == BuiltInCategory.INVALID) return null;
            if (!all.TryGetValue(builtIn, out Category c))
                all[builtIn] = c = new Category(builtIn, builtIn.ToString().Replace("OST_", ""));
            return c;
        }

        /// <summary>
        /// The document is ignored, and the id is only cast to a built-in category.
        /// </summary>
        public static Category GetCategory(Document document, ElementId id) { return GetCategory((BuiltInCategory)id.IntegerValue); }
    }

    public class Categories : IEnumerable
    {
        public Category get_Item(BuiltInCategory category) { return Category.GetCategory(category); }
        [System.Runtime.CompilerServices.IndexerName("Indexed")]
        public Category this[BuiltInCategory category] { get { return get_Item(category); } }
        /// <summary>
        /// Yields a category for every enum value except INVALID. Revit's collection holds the
        /// categories defined in the document.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>()
                .Where(c => c != BuiltInCategory.INVALID).Select(Category.GetCategory).GetEnumerator();
        }
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class CategorySet : IEnumerable
    {
        private readonly List<Category> items = new List<Category>();
        public bool Insert(Category category)
        {
            if (category == null || items.Contains(category)) return false;
            items.Add(category);
            return true;
        }
        public bool Contains(Category category) { return items.Contains(category); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ElementSet : IEnumerable
    {
        private readonly List<Element> items = new List<Element>();
        public bool Insert(Element element)
        {
            if (items.Contains(element)) return false;
            items.Add(element);
            return true;
        }
        public bool Contains(Element element) { return items.Contains(element); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public abstract class Definition
    {
        public string Name { get; protected set; }
        public ParameterType ParameterType { get; protected set; }
        public BuiltInParameterGroup ParameterGroup { get; set; } = BuiltInParameterGroup.PG_DATA;
        public UnitType UnitType
        {
            get
            {
                switch (ParameterType)
                {
                    case ParameterType.Length: return UnitType.UT_Length;
                    case ParameterType.Area: return UnitType.UT_Area;
                    case ParameterType.Volume: return UnitType.UT_Volume;
                    case ParameterType.Angle: return UnitType.UT_Angle;
                    case ParameterType.HVACTemperature: return UnitType.UT_HVAC_Temperature;
                    case ParameterType.HVACPower: return UnitType.UT_HVAC_Power;
                    case ParameterType.Number: return UnitType.UT_Number;
                    // Types not listed here give UT_Undefined. Revit gives them their own unit
                    // type, for example UT_HVAC_Airflow for HVACAirflow.
                    default: return UnitType.UT_Undefined;
                }
            }
        }
    }

    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, ParameterType type, BuiltInParameter builtIn = BuiltInParameter.INVALID)
        {
            Name = name;
            ParameterType = type;
            BuiltInParameter = builtIn;
        }

        public BuiltInParameter BuiltInParameter { get; }
    }

    public class Parameter
    {
        private object value;

        public Parameter(Element element, Definition definition, StorageType storageType, DisplayUnitType unit)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            DisplayUnitType = unit;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public DisplayUnitType DisplayUnitType { get; }
        public bool IsReadOnly { get; set; }
        public bool HasValue { get { return value != null; } }
        public ElementId Id
        {
            get
            {
                var builtIn = (Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID;
                // For a parameter that is not built in, the id is the absolute hash code of its
                // name. In Revit it is the id of the parameter's element in the document.
                return builtIn != BuiltInParameter.INVALID ? new ElementId(builtIn) : new ElementId(Math.Abs(Definition.Name.GetHashCode()));
            }
        }

        /// <summary>The stored value as the host keeps it (internal units), or null.</summary>
        public object RawValue { get { return value; } internal set { this.value = value; } }

        public double AsDouble() { return value is double d ? d : value is int i ? i : 0; }
        public int AsInteger() { return value is int i ? i : 0; }
        public string AsString() { return StorageType == StorageType.String ? value as string : null; }
        public ElementId AsElementId() { return value as ElementId ?? ElementId.InvalidElementId; }

        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    if (!HasValue) return null;
                    // Gives a bare invariant-culture number rounded to six decimals, with no unit
                    // symbol. Revit formats the value by the project's unit settings.
                    return Math.Round(UnitUtils.ConvertFromInternalUnits(AsDouble(), DisplayUnitType), 6).ToString(System.Globalization.CultureInfo.InvariantCulture);
                case StorageType.Integer: return HasValue ? AsInteger().ToString() : null;
                // Gives the integer id here. Revit gives the name of the referenced element.
                case StorageType.ElementId: return AsElementId().ToString();
                default: return AsString();
            }
        }

        private bool Store(StorageType type, object newValue)
        {
            if (IsReadOnly || StorageType != type)
                throw new Exceptions.InvalidOperationException("The parameter " + Definition.Name + " is read-only or of another storage type.");
            Element.Document?.CheckModifiable();
            value = newValue;
            return true;
        }

        public bool Set(double v) { return Store(StorageType.Double, v); }
        public bool Set(int v) { return StorageType == StorageType.Double ? Store(StorageType.Double, (double)v) : Store(StorageType.Integer, v); }
        public bool Set(string v) { return Store(StorageType.String, v); }
        public bool Set(ElementId v) { return Store(StorageType.ElementId, v); }

        public bool SetValueString(string text)
        {
            if (StorageType == StorageType.String) return Set(text);
            // Only a plain invariant-culture number is read here, with no unit symbol. Revit
            // parses the text by the project's units.
            if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d)) return false;
            if (StorageType == StorageType.Integer) return Set((int)d);
            return Set(UnitUtils.ConvertToInternalUnits(d, DisplayUnitType));
        }
    }

    public class ParameterSet : IEnumerable
    {
        private readonly IEnumerable<Parameter> items;
        internal ParameterSet(IEnumerable<Parameter> items) { this.items = items; }
        public int Size { get { return items.Count(); } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class InvalidOperationException : System.InvalidOperationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    public class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message) : base(message) { }
    }
}
