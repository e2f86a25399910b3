/*
 * Reads Package.xml next to the plug-in assembly once, during static initialisation, and exposes
 * the package's name, version and language, and its Component element with key/value parameters.
 * Both classes share the one loaded Descriptor, so the file is parsed only once. An attribute that
 * is absent gives a null string through the explicit XAttribute cast. A missing file or Component
 * element makes the type initialiser throw on first use.
 */
using System.IO;
using System.Xml.Linq;
using Ac.Products;

namespace BraviRix.Revit.BuildingEnergy
{
    /// <summary>
    /// The plug-in's package, read from Package.xml beside the plug-in assembly.
    /// </summary>
    public static class CurrentPackage
    {
        /// <summary>
        /// Resolved from the assembly's own location, not from the working directory.
        /// </summary>
        internal static readonly XElement Descriptor = XElement.Load(Path.Combine(Path.GetDirectoryName(typeof(CurrentPackage).Assembly.Location), "Package.xml"));

        public static InstalledPackage InstalledPackage { get; } = new InstalledPackage
        {
            Name = (string)Descriptor.Attribute("Name"),
            Version = (string)Descriptor.Attribute("Version"),
            Language = (string)Descriptor.Attribute("Language")
        };

        /// <summary>
        /// The same object as InstalledPackage, typed as its base.
        /// </summary>
        public static Package Package { get { return InstalledPackage; } }
    }

    /// <summary>
    /// The plug-in's component of the package, with its parameters.
    /// </summary>
    public static class CurrentComponent
    {
        public static Component Component { get; } = Read();

        private static Component Read()
        {
            // Only the first Component element is read; further ones are ignored.
            XElement element = CurrentPackage.Descriptor.Element("Component");
            var component = new Component { Id = (string)element.Attribute("Id"), Name = (string)element.Attribute("Name") };
            foreach (XElement parameter in element.Elements("Parameter"))
                component.Parameters.Add(new ComponentParameter { Key = (string)parameter.Attribute("Key"), Value = (string)parameter.Attribute("Value") });
            return component;
        }
    }

    public static class CurrentComponentId
    {
        public static string Id { get { return CurrentComponent.Component.Id; } }
    }
}
