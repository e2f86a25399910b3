// Stand-in for the host (Revit API 2021): opening a building model file (plain XML) into the
// in-memory document. Values in the file are in display units (metres, square metres, degrees
// Celsius...); the document keeps internal units.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public static partial class ModelFile
    {
        /// <summary>
        /// Builds the in-memory document from an XML model in this order: parameter bindings,
        /// project information, then levels, types and elements in file order, and last the energy
        /// model. The Revit API has no such class, since the host opens models through
        /// Application.OpenDocumentFile.
        /// </summary>
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static Document Open(string path)
        {
            XElement root = XElement.Load(path);
            var document = new Document();
            foreach (XElement binding in root.Elements("Binding"))
                ReadBinding(document, binding);
            ReadParameters(root.Element("ProjectInformation"), document.ProjectInformation);
            foreach (XElement node in root.Elements().Where(e => e.Name == "Level" || e.Name == "ElementType" || e.Name == "Element"))
                ReadElement(document, node);
            ReadEnergyModel(document, root.Element("EnergyModel"));
            return document;
        }

        internal static double Number(XElement node, string name, double fallback = 0)
        {
            var attribute = node.Attribute(name);
            return attribute == null ? fallback : double.Parse(attribute.Value, Invariant);
        }

        /// <summary>A point given in metres, in internal units.</summary>
        internal static XYZ Point(XElement node, string suffix = "")
        {
            double m = UnitUtils.ConvertToInternalUnits(1, DisplayUnitType.DUT_METERS);
            return new XYZ(Number(node, "x" + suffix) * m, Number(node, "y" + suffix) * m, Number(node, "z" + suffix) * m);
        }

        private static Type ClassOf(string name)
        {
            var assembly = typeof(Element).Assembly;
            return new[] { "Autodesk.Revit.DB.", "Autodesk.Revit.DB.Architecture.", "Autodesk.Revit.DB.Mechanical." }
                .Select(ns => assembly.GetType(ns + name)).FirstOrDefault(t => t != null)
                ?? throw new FormatException("Unknown element class " + name);
        }

        private static void ReadElement(Document document, XElement node)
        {
            string className = (string)node.Attribute("class") ?? (node.Name == "Level" ? "Level" : node.Name == "ElementType" ? "ElementType" : "Element");
            var element = (Element)Activator.CreateInstance(ClassOf(className), true);
            element.Name = (string)node.Attribute("name");
            if (node.Attribute("uniqueId") != null) element.UniqueId = (string)node.Attribute("uniqueId");
            if (node.Attribute("category") != null)
                element.Category = Category.GetCategory((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)node.Attribute("category")));
            if (node.Attribute("type") != null) element.TypeId = new ElementId((int)node.Attribute("type"));
            if (node.Attribute("level") != null) element.LevelId = new ElementId((int)node.Attribute("level"));
            // In Revit the host assigns element ids, but here the id is taken from the file, or 0
            // when it is missing.
            document.Add(element, (int?)node.Attribute("id") ?? 0);
            if (element is Level level) level.Elevation = UnitUtils.ConvertToInternalUnits(Number(node, "elevation"), DisplayUnitType.DUT_METERS);
            XElement point = node.Element("Point"), curve = node.Element("Curve");
            if (point != null) element.Location = new LocationPoint(Point(point));
            if (curve != null) element.Location = new LocationCurve(Line.CreateBound(Point(curve, "1"), Point(curve, "2")));
            ReadParameters(node, element);
            ReadSpecial(element, node);
        }

        /// <summary>A parameter bound to categories: name, type, categories (space-separated), type="true" for a type binding.</summary>
        private static void ReadBinding(Document document, XElement node)
        {
            var type = (ParameterType)Enum.Parse(typeof(ParameterType), (string)node.Attribute("type") ?? "Text");
            var categories = new CategorySet();
            foreach (string c in ((string)node.Attribute("categories")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                categories.Insert(Category.GetCategory((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), c)));
            Binding binding = (bool?)node.Attribute("typeBinding") == true ? (Binding)new TypeBinding(categories) : new InstanceBinding(categories);
            // Every binding is given the energy-analysis group whatever the file says, whereas in
            // Revit a definition's group is chosen when it is created.
            document.ParameterBindings.Add(new InternalDefinition((string)node.Attribute("name"), type) { ParameterGroup = BuiltInParameterGroup.PG_ENERGY_ANALYSIS }, binding);
        }

        static partial void ReadSpecial(Element element, XElement node);
        static partial void ReadEnergyModel(Document document, XElement node);

        private static void ReadParameters(XElement node, Element element)
        {
            if (node == null) return;
            foreach (XElement p in node.Elements("Parameter"))
            {
                var type = (ParameterType)Enum.Parse(typeof(ParameterType), (string)p.Attribute("type") ?? "Text");
                BindingMap.StorageOf(type, out StorageType storage, out DisplayUnitType unit);
                if (p.Attribute("unit") != null) unit = (DisplayUnitType)Enum.Parse(typeof(DisplayUnitType), (string)p.Attribute("unit"));
                var builtIn = p.Attribute("builtin") == null ? BuiltInParameter.INVALID : (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), (string)p.Attribute("builtin"));
                string name = (string)p.Attribute("name") ?? builtIn.ToString();
                var definition = new InternalDefinition(name, type, builtIn);
                string text = (string)p.Attribute("value");
                object value = null;
                if (text != null)
                {
                    if (storage == StorageType.String) value = text;
                    else if (storage == StorageType.Integer) value = int.Parse(text, Invariant);
                    else value = UnitUtils.ConvertToInternalUnits(double.Parse(text, Invariant), unit);
                }
                var parameter = element.get_Parameter(definition) ?? element.AddParameter(definition, storage, unit, null);
                parameter.RawValue = value;
                parameter.IsReadOnly = (bool?)p.Attribute("readonly") ?? false;
            }
        }
    }
}
