/*
 * Helpers for xUnit tests that load model XML files stored beside the test assembly and build a
 * Host on them, optionally after editing a copy saved to a temp file. They also capture console
 * output, read parameter values back as numbers and find controls on forms. Parallel test runs are
 * disabled for the assembly because Printed swaps the process-wide Console.Out.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using BuildingEnergyHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BuildingEnergy.Tests
{
    internal static class TestSupport
    {
        public static string Model(string name)
        {
            // Resolves against the test assembly's folder, not the working directory, so model
            // files must be copied beside the built assembly.
            return Path.Combine(Path.GetDirectoryName(typeof(TestSupport).Assembly.Location), name);
        }

        /// <summary>Runs the action and returns what it printed.</summary>
        public static string Printed(Action action)
        {
            var old = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try { action(); }
            finally { Console.SetOut(old); }
            return writer.ToString();
        }

        public static Host SampleHost()
        {
            return new Host(Model("SampleModel.xml"));
        }

        /// <summary>Opens the model after the edit of its file.</summary>
        public static Host Open(string name, Action<XElement> edit, string libraryPath = null)
        {
            XElement root = XElement.Load(Model(name));
            edit(root);
            // A new GUID name per call keeps edited copies from colliding.
            string path = Path.Combine(Path.GetTempPath(), "be-" + Guid.NewGuid().ToString("N") + ".xml");
            root.Save(path);
            return new Host(path, libraryPath);
        }

        /// <summary>A model file's parameter element.</summary>
        public static XElement Parameter(string name, string type, string value)
        {
            return new XElement("Parameter", new XAttribute("name", name), new XAttribute("type", type), new XAttribute("value", value));
        }

        /// <summary>Sets the value of the element's named parameter in the model file.</summary>
        public static void SetParameter(XElement element, string name, string value)
        {
            element.Elements("Parameter").First(p => (string)p.Attribute("name") == name).SetAttributeValue("value", value);
        }

        /// <summary>The parameter's value in display units (metres, C, W, kWh).</summary>
        public static double Value(Host host, int id, string name)
        {
            Element e = host.Document.GetElement(new ElementId(id));
            // Tries the name as a parameter label first, then as a BuiltInParameter member;
            // Enum.Parse throws if neither matches.
            Parameter p = e.LookupParameter(name) ?? e.get_Parameter((BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), name));
            // Invariant culture makes "2.5" parse the same under any machine locale.
            return double.Parse(p.AsValueString(), CultureInfo.InvariantCulture);
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; First throws if no control with that name has type T.
            return form.Controls.Find(name, true).OfType<T>().First();
        }
    }
}
