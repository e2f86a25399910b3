using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BraviRix.ElementUtils;
using BraviRix.Revit.Extentions.Utilities;

namespace BraviRix.Revit.Extentions.Common.Serializations.ParameterDefinitions
{
    /// <summary>
    /// A category a parameter is bound to.
    /// </summary>
    public class ParameterCategory
    {
        [XmlAttribute]
        public BuiltInCategory Id;
    }

    /// <summary>
    /// A parameter the calculation needs: its type, group, categories, whether an instance
    /// parameter, and whether its value must be filled in.
    /// </summary>
    public class ParameterDefinition
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public ParameterType Type = ParameterType.Number;
        [XmlAttribute]
        public BuiltInParameterGroup Group = BuiltInParameterGroup.PG_ENERGY_ANALYSIS;
        [XmlAttribute]
        public bool Instance = true;
        [XmlAttribute]
        public bool CheckValue;
        [XmlAttribute]
        public string Description = "";
        public List<ParameterCategory> Categories = new List<ParameterCategory>();
    }

    /// <summary>
    /// The parameters the calculation needs (TransmitionBuiltInParameters.xml of the standard's
    /// library folder) and the shared-parameter file they are created from.
    /// </summary>
    public class ParameterDefinitions
    {
        public const string SharedParametersGroup = "BuildingEnergy";

        private UIApplication _uiApp;

        public ParameterDefinitions()
        {
        }

        public ParameterDefinitions(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        public List<ParameterDefinition> Parameters = new List<ParameterDefinition>();

        /// <summary>
        /// The shared-parameter file the definitions are created in.
        /// </summary>
        [XmlIgnore]
        public string SharedParameterFile;

        public static ParameterDefinitions DeserializeXml(UIApplication uiApp, string directory, string xmlFileName, string sharedParameterFileName)
        {
            var definitions = BraviRix.Utilities.AppDomainUtils.ApplicationData.DeserializeXmlFromPath(typeof(ParameterDefinitions), Path.Combine(directory, xmlFileName)) as ParameterDefinitions;
            if (definitions == null) return null;
            definitions._uiApp = uiApp;
            definitions.SharedParameterFile = Path.Combine(directory, sharedParameterFileName);
            return definitions;
        }

        private Document Document { get { return _uiApp.ActiveUIDocument.Document; } }

        /// <summary>
        /// The categories the document binds the parameter to, or null when it has no binding.
        /// </summary>
        private CategorySet BoundCategories(string name)
        {
            var iterator = Document.ParameterBindings.ForwardIterator();
            while (iterator.MoveNext())
                if (iterator.Key.Name == name)
                    return (iterator.Current as ElementBinding)?.Categories ?? new CategorySet();
            return null;
        }

        /// <summary>
        /// Lists each definition the document lacks, or lacks for one of its categories; true
        /// when none is missing.
        /// </summary>
        public bool CheckParameters(ref DataTable dt, ref string comments)
        {
            dt = new DataTable();
            dt.Columns.Add("ParameterDefinition", typeof(object));
            dt.Columns.Add("Name");
            dt.Columns.Add("Categories");
            dt.Columns.Add("NotFoundType");
            dt.Columns.Add("Comments");
            foreach (ParameterDefinition definition in Parameters)
            {
                CategorySet bound = BoundCategories(definition.Name);
                var missing = definition.Categories.Where(c => bound == null || !bound.Contains(Category.GetCategory(c.Id))).ToList();
                if (missing.Count == 0) continue;
                string labels = string.Join(", ", missing.Select(c => Utilities.Utilities.GetLabelFor(Document, c.Id)));
                dt.Rows.Add(definition, definition.Name, labels, bound == null ? "Parameter" : "Category", definition.Description);
            }
            return dt.Rows.Count == 0;
        }

        /// <summary>
        /// Creates and binds the parameter to the category when the document lacks it there (the
        /// categories it is bound to already stay), with the default value on the category's
        /// elements.
        /// </summary>
        public bool CreateParametersSpecial(BuiltInCategory category, string name, ParameterType type, BuiltInParameterGroup group, object defaultValue, bool instance)
        {
            CategorySet bound = BoundCategories(name);
            if (bound == null || !bound.Contains(Category.GetCategory(category)))
            {
                var categories = new CategorySet();
                if (bound != null)
                    foreach (Category c in bound) categories.Insert(c);
                categories.Insert(Category.GetCategory(category));
                var definitions = new Dictionary<string, SharedParameters.Definition>
                {
                    { name, new SharedParameters.Definition(name, type, categories, group, instance, false) }
                };
                string file = SharedParameterFile ?? BraviRix.Utilities.AppDomainUtils.ApplicationData.GetFileName("BuildingEnergySharedParameters.txt", false);
                SharedParameters.CreateSharedParametersNew(Document, file, SharedParametersGroup, definitions, true, true, false, false, false, false);
                foreach (Element e in new FilteredElementCollector(Document).OfCategory(category))
                {
                    Parameter p = e.LookupParameter(name);
                    if (p != null && !p.HasValue)
                        e.SetParameterValue(name, defaultValue);
                }
            }
            return BoundCategories(name)?.Contains(Category.GetCategory(category)) == true;
        }
    }
}
