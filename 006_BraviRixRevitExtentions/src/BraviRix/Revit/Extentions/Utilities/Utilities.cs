using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace BraviRix.Revit.Extentions.Utilities
{
    public static class Utilities
    {
        /// <summary>
        /// The name the host shows for the category.
        /// </summary>
        public static string GetLabelFor(Document doc, BuiltInCategory category)
        {
            return doc.Settings.Categories.get_Item(category)?.Name ?? category.ToString();
        }
    }

    public static class GlobalErrorHandler
    {
        /// <summary>
        /// True when the running product has MEP spaces: every product but the architecture and
        /// structure ones.
        /// </summary>
        public static bool IsApplicationMepSupported(Autodesk.Revit.ApplicationServices.Application app)
        {
            return app.Product != Autodesk.Revit.ApplicationServices.ProductType.Architecture && app.Product != Autodesk.Revit.ApplicationServices.ProductType.Structure;
        }
    }

    public static class SharedParameters
    {
        public class Definition
        {
            public Definition(string name, ParameterType type, CategorySet categories, BuiltInParameterGroup group, bool instance, bool visibleOnlyInFile)
            {
                Name = name;
                Type = type;
                Categories = categories;
                Group = group;
                Instance = instance;
                VisibleOnlyInFile = visibleOnlyInFile;
            }

            public string Name { get; }
            public ParameterType Type { get; }
            public CategorySet Categories { get; }
            public BuiltInParameterGroup Group { get; }
            public bool Instance { get; }
            public bool VisibleOnlyInFile { get; }
        }

        /// <summary>
        /// Writes the definitions into the shared-parameter file under the group (creating both
        /// when missing) and binds each to its categories in the document. bind: bind at all;
        /// rebind: replace an existing binding; newFile: start the file afresh; report: show what
        /// was bound; keepFile: leave the application on this file; stopOnError: fail on the first
        /// definition that cannot be bound. Returns the names bound.
        /// </summary>
        public static List<string> CreateSharedParametersNew(Document doc, string sharedParameterFile, string groupName, Dictionary<string, Definition> definitions,
            bool bind, bool rebind, bool newFile, bool report, bool keepFile, bool stopOnError)
        {
            var app = doc.Application;
            string oldFile = app.SharedParametersFilename;
            var bound = new List<string>();
            try
            {
                if (newFile || !File.Exists(sharedParameterFile))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(sharedParameterFile)));
                    File.WriteAllText(sharedParameterFile, "");
                }
                app.SharedParametersFilename = sharedParameterFile;
                DefinitionFile file = app.OpenSharedParameterFile();
                DefinitionGroup group = file.Groups.get_Item(groupName) ?? file.Groups.Create(groupName);
                foreach (Definition d in definitions.Values)
                {
                    var definition = group.Definitions.get_Item(d.Name)
                        ?? group.Definitions.Create(new ExternalDefinitionCreationOptions(d.Name, d.Type) { Visible = !d.VisibleOnlyInFile });
                    if (!bind) continue;
                    Autodesk.Revit.DB.Binding binding = d.Instance ? (Autodesk.Revit.DB.Binding)new InstanceBinding(d.Categories) : new TypeBinding(d.Categories);
                    bool done = doc.ParameterBindings.Contains(definition)
                        ? rebind && doc.ParameterBindings.ReInsert(definition, binding, d.Group)
                        : doc.ParameterBindings.Insert(definition, binding, d.Group);
                    if (done) bound.Add(d.Name);
                    else if (stopOnError && !doc.ParameterBindings.Contains(definition)) break;
                }
            }
            finally
            {
                if (!keepFile) app.SharedParametersFilename = oldFile;
            }
            if (report && bound.Count > 0)
                MessageBoxUtilities.ShowText(string.Join("\r\n", bound), MessageBoxIcon.Information);
            return bound;
        }
    }
}

namespace BraviRix.Revit.Extentions.Utilities
{
    public static class ProgressUtilities
    {
        /// <summary>
        /// Opens the progress window again with the status text.
        /// </summary>
        public static void Show(string message)
        {
            Ac.ProgressBar.Progress.Show(Ac.ProgressBar.Progress.Title, true);
            Ac.ProgressBar.Progress.SetStatus(message);
        }
    }
}
