using System.Collections.Generic;

namespace BraviRix.Revit.BuildingEnergy.Normatives
{
    /// <summary>
    /// Which elements a parameter's value may be picked from.
    /// </summary>
    public class ElementFilterInfo
    {
    }

    /// <summary>
    /// The standards table: instance types with their technical values per normative parameter.
    /// </summary>
    public class NormativesData
    {
        public class InstanceTypeRow { public int ID; public string TypeName; public int ObjectTypeID; }
        public class TechnicalParameterRow { public int InstanceTypeID; public int NormativeID; public double Value; }
        public class NormativeRow { public int ID; public string Name; }
        public class ObjectTypeRow { public int ID; }

        public List<InstanceTypeRow> InstanceTypes = new List<InstanceTypeRow>();
        public List<TechnicalParameterRow> TechnicalParameters = new List<TechnicalParameterRow>();
        public List<NormativeRow> Normatives = new List<NormativeRow>();
        public List<ObjectTypeRow> ObjectTypes = new List<ObjectTypeRow>();
    }

    /// <summary>
    /// Holds the standards table the parameter forms offer their lists from.
    /// </summary>
    public class NormativesManager
    {
        public NormativesData Normatives { get; } = new NormativesData();
    }
}
