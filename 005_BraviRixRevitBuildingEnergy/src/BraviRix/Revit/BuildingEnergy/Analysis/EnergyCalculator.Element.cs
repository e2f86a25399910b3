using Autodesk.Revit.DB;
using BraviRix.ElementUtils;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.UnitUtilities;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    public partial class EnergyCalculator
    {
        /// <summary>
        /// Fills one surface, opening or corner of the room's space before CalculateEnergy4Space
        /// sums it: the transmission H through the element, Hel = U * A * ka, with ka the
        /// reduction and correction factors (bu, dKa, and k1 for an exterior floor or roof); the
        /// thermal bridge H, Hpsi = Psi * length (a corner's edge, an opening's perimeter); the
        /// ground H (Hg, Hge, Hgi, Pg) of underground surfaces; the heat capacity (k, Cm, Am);
        /// and the heat flows Pel and Ppsi.
        /// </summary>
        private void CalculateEnergy(SpatialElement room, agaDataBase element)
        {
            agaDataBase baseElement = element;
            double area = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, element.AreaNetto);
            element.U = GetUvalue(element);
            double ka = GetBu(room, element.OriginatingElement, element) * GetDKa(room, element.OriginatingElement, element.ToRoomSpatialElement);
            if (element.ToRoomSpatialElement == null && element.Exposure == "E" && (element.Type == "F" || element.Type == "R"))
                ka *= GetK1(room, element);
            element.ka = ka;
            element.Hel = element.U * area * ka;

            double length = element is agaEnergyAnalysisSurface ? 0 : MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, element.Perimeter);
            element.Hpsi = GetPsi(element.OriginatingElement) * length;

            element.Hg = 0;
            element.Hge = 0;
            element.Hgi = 0;
            element.Pg = 0;
            CalculateHg(ref baseElement);
            CalculateCm(room, ref baseElement);
            CalculateP(room, ref baseElement);
        }

        /// <summary>
        /// The linear thermal transmittance of the element, else of its type.
        /// </summary>
        private static double GetPsi(Element element)
        {
            double psi = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, EnergyParametersConstantsBE.Psi_ParameterName);
            if (psi == 0)
                psi = ParameterUtils.GetParameterValueAsDoubleNotNullable(ElementInfoUtils.GetObjectTypeAsElement(element), EnergyParametersConstantsBE.Psi_ParameterName);
            return psi;
        }
    }
}
