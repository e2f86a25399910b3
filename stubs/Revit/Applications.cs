// Stand-in for the host (Revit API 2021): the application objects and the command interfaces.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        private Dictionary<string, string> libraryPaths = new Dictionary<string, string>();

        public IDictionary<string, string> GetLibraryPaths() { return new Dictionary<string, string>(libraryPaths); }

        public void SetLibraryPaths(IDictionary<string, string> paths) { libraryPaths = new Dictionary<string, string>(paths); }
    }

    public class Application : ControlledApplication
    {
        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();
        public ProductType Product { get; set; } = ProductType.Revit;
        public string SharedParametersFilename { get; set; } = "";

        public DefinitionFile OpenSharedParameterFile()
        {
            return string.IsNullOrEmpty(SharedParametersFilename) ? null : DefinitionFile.Open(SharedParametersFilename);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CategorySet NewCategorySet() { return new CategorySet(); }
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.ApplicationServices;

    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Application application, Document document)
        {
            Application = application;
            if (document != null)
            {
                document.Application = application;
                ActiveUIDocument = new UIDocument(document);
            }
        }

        public Application Application { get; }
        public UIDocument ActiveUIDocument { get; }
    }

    public class UIControlledApplication
    {
        public UIControlledApplication(ControlledApplication application) { ControlledApplication = application; }
        public ControlledApplication ControlledApplication { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }
        /// <summary>Elements the last ShowElements call brought into view.</summary>
        public List<ElementId> ShownElements { get; } = new List<ElementId>();

        /// <summary>
        /// Only records the ids of the given elements in ShownElements, where Revit zooms and
        /// centres the active view to show them.
        /// </summary>
        public void ShowElements(ElementSet elements)
        {
            ShownElements.Clear();
            foreach (Element e in elements) ShownElements.Add(e.Id);
        }

    }
}
