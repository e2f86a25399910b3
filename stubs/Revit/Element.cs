// Stand-in for the host (Revit API 2021): the element base, element types, levels and project
// information of the in-memory document.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element : IDisposable
    {
        internal List<Parameter> parameters = new List<Parameter>();
        private string name;

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId { get; internal set; } = Guid.NewGuid().ToString();
        public virtual string Name { get { return name ?? ""; } set { name = value; } }
        /// <summary>
        /// Category, LevelId and Location can be set here. In Revit they are read-only.
        /// </summary>
        public Category Category { get; set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public Location Location { get; set; }
        internal ElementId TypeId { get; set; } = ElementId.InvalidElementId;

        public ElementId GetTypeId() { return TypeId; }

        public ParameterSet Parameters { get { return new ParameterSet(parameters); } }

        public Parameter LookupParameter(string name) { return parameters.FirstOrDefault(p => p.Definition.Name == name); }

        public Parameter get_Parameter(BuiltInParameter builtIn)
        {
            return parameters.FirstOrDefault(p => (p.Definition as InternalDefinition)?.BuiltInParameter == builtIn);
        }

        public Parameter get_Parameter(Definition definition)
        {
            return parameters.FirstOrDefault(p => p.Definition == definition) ?? LookupParameter(definition.Name);
        }

        /// <summary>
        /// Gives null for every element of this base class. Revit returns the box of any element
        /// that has geometry.
        /// </summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view) { return null; }

        /// <summary>Adds a parameter to this element (the host's part: loading and binding).</summary>
        public Parameter AddParameter(Definition definition, StorageType storageType, DisplayUnitType unit, object internalValue)
        {
            var p = new Parameter(this, definition, storageType, unit) { RawValue = internalValue };
            parameters.Add(p);
            return p;
        }

        /// <summary>A built-in parameter whose value the element computes; it is read-only.</summary>
        protected void AddBuiltIn(BuiltInParameter builtIn, StorageType storageType, DisplayUnitType unit, object internalValue, bool readOnly = true)
        {
            var existing = get_Parameter(builtIn);
            if (existing != null) { existing.RawValue = internalValue; return; }
            var p = AddParameter(new InternalDefinition(builtIn.ToString(), ParameterType.Number, builtIn), storageType, unit, internalValue);
            p.IsReadOnly = readOnly;
        }

        /// <summary>
        /// Empty here. Revit's Dispose releases the element's native object.
        /// </summary>
        public void Dispose() { }
    }

    public class ElementType : Element
    {
        public string FamilyName { get; set; } = "";
    }

    public class Level : Element
    {
        private double elevation;
        public double Elevation
        {
            get { return elevation; }
            set { elevation = value; AddBuiltIn(BuiltInParameter.LEVEL_ELEV, StorageType.Double, DisplayUnitType.DUT_METERS, value); }
        }
    }

    public class ProjectInfo : Element
    {
        public ProjectInfo() { Category = Category.GetCategory(BuiltInCategory.OST_ProjectInformation); Name = "Project Information"; }
    }

    public class View : Element { }
}
