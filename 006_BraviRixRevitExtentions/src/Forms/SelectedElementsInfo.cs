/*
 * Holds one Revit element's id, insertion point and host element, plus optional facing and hand
 * orientation vectors and a rotation value, as plain mutable data with no validation or behavior
 * of its own.
 */
using Autodesk.Revit.DB;

namespace BraviRix.Revit.Extentions.Forms
{
    public class SelectedElementsInfo
    {
        ElementId _id;

        public ElementId Id
        {
            get { return _id; }
            set { _id = value; }
        }
        XYZ _insertionPoint;

        public XYZ InsertionPoint
        {
            get { return _insertionPoint; }
            set { _insertionPoint = value; }
        }
        /// <summary>
        /// Backs the Host property, which is declared at the end of the class.
        /// </summary>
        Element _host;

        /// <summary>
        /// Leaves facing and hand orientation null and rotation at 0.
        /// </summary>
        public SelectedElementsInfo(ElementId id, XYZ insertionPoint, Element host)
        {
            this._id = id;
            this._insertionPoint = insertionPoint;
            this._host = host;
        }

        /// <summary>
        /// Sets every field; the facing argument becomes FacingOrientation.
        /// </summary>
        public SelectedElementsInfo(ElementId id, XYZ insertionPoint, Element host, XYZ facing, double rotation, XYZ handOrientation)
        {
            this._id = id;
            this._insertionPoint = insertionPoint;
            this._host = host;
            this._facingOrientation = facing;
            this._rotation = rotation;
            this._handOrientation = handOrientation;
        }

        XYZ _facingOrientation;
        XYZ _handOrientation;
        public XYZ HandOrientation
        {
            get { return _handOrientation; }
            set { _handOrientation = value; }
        }

        public XYZ FacingOrientation
        {
            get { return _facingOrientation; }
            set { _facingOrientation = value; }
        }
        /// <summary>
        /// No unit or range is checked; the value is stored exactly as passed.
        /// </summary>
        double _rotation;

        public double Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }
        public Element Host
        {
            get { return _host; }
            set { _host = value; }
        }
    }
}
