namespace BraviRix.Revit.BuildingEnergy.Analysis.StorageData
{
    /// <summary>
    /// Energy totals of a group of spaces (the building or a department): heating and cooling
    /// energy, area, energy per area, and the same for the heated spaces alone (U).
    /// </summary>
    public class AgregationData
    {
        public string Number;
        public double Agregate_Qh;
        public double Agregate_Qc;
        public double Agregate_Area;
        public double Agregate_Qha;
        public double Agregate_Qca;
        public double Agregate_AreaU;
        public double Agregate_Qhu;
        public double Agregate_Qcu;
    }
}
