// Stand-in for the host (Revit API 2021): command attributes.
using System;

namespace Autodesk.Revit.Attributes
{
    public enum RegenerationOption { Manual }
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        /// <summary>
        /// The mode is dropped here, while Revit's attribute keeps it in its Mode property.
        /// </summary>
        public TransactionAttribute(TransactionMode mode) { }
    }
}
