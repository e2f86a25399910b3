// Stand-in for the host (Revit API 2021): parameter bindings, which give every element of a bound
// category the parameter, and the shared-parameter file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Binding { }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
        public CategorySet Categories { get; set; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
        public InstanceBinding() : base(null) { }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories) { }
        public TypeBinding() : base(null) { }
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ParameterType type, Guid guid)
        {
            Name = name;
            ParameterType = type;
            GUID = guid;
        }

        public Guid GUID { get; }
        public bool Visible { get; set; } = true;
        public string Description { get; set; } = "";
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ParameterType type) { Name = name; Type = type; }
        public string Name { get; set; }
        public ParameterType Type { get; set; }
        public Guid GUID { get; set; } = Guid.Empty;
        public bool Visible { get; set; } = true;
        public string Description { get; set; } = "";
    }

    public class DefinitionBindingMapIterator
    {
        private readonly List<KeyValuePair<Definition, Binding>> items;
        private int index = -1;

        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> items) { this.items = items; }

        public bool MoveNext() { return ++index < items.Count; }
        public void Reset() { index = -1; }
        public Definition Key { get { return items[index].Key; } }
        public object Current { get { return items[index].Value; } }
    }

    public class BindingMap : IEnumerable
    {
        private readonly Document document;
        private readonly List<KeyValuePair<Definition, Binding>> items = new List<KeyValuePair<Definition, Binding>>();

        internal BindingMap(Document document) { this.document = document; }

        public int Size { get { return items.Count; } }

        public bool Contains(Definition definition) { return items.Any(i => i.Key.Name == definition.Name); }

        public Binding get_Item(Definition definition) { return items.FirstOrDefault(i => i.Key.Name == definition.Name).Value; }

        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup group)
        {
            definition.ParameterGroup = group;
            return Insert(definition, binding);
        }

        public bool Insert(Definition definition, Binding binding)
        {
            document.CheckModifiable();
            return Add(definition, binding);
        }

        /// <summary>Binds the definition (the host's part: also when loading a model file).</summary>
        internal bool Add(Definition definition, Binding binding)
        {
            if (Contains(definition)) return false;
            items.Add(new KeyValuePair<Definition, Binding>(definition, binding));
            foreach (var element in document.Elements) ApplyTo(element);
            return true;
        }

        public bool ReInsert(Definition definition, Binding binding)
        {
            document.CheckModifiable();
            items.RemoveAll(i => i.Key.Name == definition.Name);
            return Insert(definition, binding);
        }

        public bool ReInsert(Definition definition, Binding binding, BuiltInParameterGroup group)
        {
            definition.ParameterGroup = group;
            return ReInsert(definition, binding);
        }

        public DefinitionBindingMapIterator ForwardIterator() { return new DefinitionBindingMapIterator(items); }

        public IEnumerator GetEnumerator() { return items.Select(i => i.Value).GetEnumerator(); }

        internal void ApplyTo(Element element)
        {
            foreach (var item in items)
            {
                var binding = item.Value as ElementBinding;
                if (binding == null || element.Category == null || !binding.Categories.Contains(element.Category)) continue;
                if ((binding is TypeBinding) != (element is ElementType)) continue;
                if (element.LookupParameter(item.Key.Name) != null) continue;
                StorageOf(item.Key.ParameterType, out StorageType storage, out DisplayUnitType unit);
                element.AddParameter(item.Key, storage, unit, null);
            }
        }

        /// <summary>The storage and display unit the host gives a parameter of this type.</summary>
        public static void StorageOf(ParameterType type, out StorageType storage, out DisplayUnitType unit)
        {
            // Display units are fixed per parameter type here, all metric, where Revit takes them
            // from the project's unit settings.
            unit = DisplayUnitType.DUT_GENERAL;
            switch (type)
            {
                case ParameterType.Text: storage = StorageType.String; return;
                case ParameterType.Integer:
                case ParameterType.YesNo: storage = StorageType.Integer; return;
            }
            // Every type other than Text, Integer and YesNo gets Double storage here, while Revit
            // stores parameter types that refer to elements as ElementId.
            storage = StorageType.Double;
            switch (type)
            {
                case ParameterType.Length: unit = DisplayUnitType.DUT_METERS; break;
                case ParameterType.Area: unit = DisplayUnitType.DUT_SQUARE_METERS; break;
                case ParameterType.Volume: unit = DisplayUnitType.DUT_CUBIC_METERS; break;
                case ParameterType.Angle: unit = DisplayUnitType.DUT_DECIMAL_DEGREES; break;
                case ParameterType.HVACTemperature: unit = DisplayUnitType.DUT_CELSIUS; break;
                case ParameterType.HVACPower:
                case ParameterType.ElectricalPower: unit = DisplayUnitType.DUT_WATTS; break;
                case ParameterType.HVACPowerDensity: unit = DisplayUnitType.DUT_WATTS_PER_SQUARE_METER; break;
                case ParameterType.HVACAirflow: unit = DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR; break;
                case ParameterType.Energy: unit = DisplayUnitType.DUT_KILOWATT_HOURS; break;
            }
        }
    }

    public class Definitions : IEnumerable
    {
        private readonly DefinitionGroup group;
        internal readonly List<ExternalDefinition> items = new List<ExternalDefinition>();

        internal Definitions(DefinitionGroup group) { this.group = group; }

        public int Size { get { return items.Count; } }
        public Definition get_Item(string name) { return items.FirstOrDefault(d => d.Name == name); }
        [System.Runtime.CompilerServices.IndexerName("Indexed")]
        public Definition this[string name] { get { return get_Item(name); } }

        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (get_Item(options.Name) != null) throw new Exceptions.ArgumentException("A definition named " + options.Name + " already exists.");
            var definition = new ExternalDefinition(options.Name, options.Type, options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID)
            { Visible = options.Visible, Description = options.Description };
            items.Add(definition);
            group.File.Save();
            return definition;
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, string name) { File = file; Name = name; Definitions = new Definitions(this); }
        internal DefinitionFile File { get; }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class DefinitionGroups : IEnumerable
    {
        private readonly DefinitionFile file;
        internal readonly List<DefinitionGroup> items = new List<DefinitionGroup>();

        internal DefinitionGroups(DefinitionFile file) { this.file = file; }

        public int Size { get { return items.Count; } }
        public DefinitionGroup get_Item(string name) { return items.FirstOrDefault(g => g.Name == name); }
        [System.Runtime.CompilerServices.IndexerName("Indexed")]
        public DefinitionGroup this[string name] { get { return get_Item(name); } }

        public DefinitionGroup Create(string name)
        {
            var group = new DefinitionGroup(file, name);
            items.Add(group);
            file.Save();
            return group;
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>A shared-parameter file: tab-separated GROUP and PARAM lines.</summary>
    public class DefinitionFile
    {
        private DefinitionFile(string path) { Filename = path; Groups = new DefinitionGroups(this); }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal static DefinitionFile Open(string path)
        {
            if (!File.Exists(path)) return null;
            var file = new DefinitionFile(path);
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var line in File.ReadAllLines(path))
            {
                var f = line.Split('\t');
                if (f[0] == "GROUP" && f.Length > 2)
                {
                    var g = new DefinitionGroup(file, f[2]);
                    file.Groups.items.Add(g);
                    groups[f[1]] = g;
                }
                else if (f[0] == "PARAM" && f.Length > 5 && groups.TryGetValue(f[5], out DefinitionGroup owner))
                {
                    Enum.TryParse(f[3], out ParameterType type);
                    owner.Definitions.items.Add(new ExternalDefinition(f[2], type, new Guid(f[1])) { Visible = f.Length < 7 || f[6] != "0" });
                }
            }
            return file;
        }

        internal void Save()
        {
            // The file is rewritten without the *META version lines that Revit writes at the head
            // of a shared-parameter file.
            var lines = new List<string> { "# This is a Revit shared parameter file.", "*GROUP\tID\tNAME" };
            for (int i = 0; i < Groups.items.Count; i++) lines.Add("GROUP\t" + (i + 1) + "\t" + Groups.items[i].Name);
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION");
            for (int i = 0; i < Groups.items.Count; i++)
                foreach (var d in Groups.items[i].Definitions.items)
                    lines.Add(string.Join("\t", "PARAM", d.GUID.ToString(), d.Name, d.ParameterType.ToString(), "", (i + 1).ToString(), d.Visible ? "1" : "0", d.Description));
            File.WriteAllLines(Filename, lines);
        }
    }
}
