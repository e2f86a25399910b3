/*
 * Stores a flag, a Revit element and a Revit reference plane as plain settable properties, with no
 * logic linking them.
 */
namespace BraviRix.Revit.Extentions.InsertElements.VirtualGrid
{
    public class WallBasedInsertSubManager
    {
        private bool _wallBased;
        private Autodesk.Revit.DB.Element _host;
        private Autodesk.Revit.DB.ReferencePlane rPlane;

        public bool WallBased { get => _wallBased; set => _wallBased = value; }
        /// <summary>
        /// Host and RPlane accept any value, including null, and nothing checks them against
        /// WallBased.
        /// </summary>
        public Autodesk.Revit.DB.Element Host { get => _host; set => _host = value; }
        public Autodesk.Revit.DB.ReferencePlane RPlane { get => rPlane; set => rPlane = value; }
    }

}
