using System.Resources;

namespace BraviRix.Revit.BuildingEnergy.Properties
{
    /// <summary>
    /// The strings of Resources.resx: the product and sub-product AppData folder names.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("BraviRix.Revit.BuildingEnergy.Properties.Resources", typeof(Resources).Assembly);

        internal static string ApplicationData_ProductC18 { get { return resourceManager.GetString("ApplicationData_ProductC18"); } }

        internal static string ApplicationData_SubProductC18 { get { return resourceManager.GetString("ApplicationData_SubProductC18"); } }
    }
}
