/*
 * Groups the model's spaces by the value of their department parameter and adds up each space's
 * energy quantities per department. Each department total is then passed to
 * AddCalculationResultsData together with its parameter name, the caller's field and a shared row
 * counter. Whether rowIndex comes in negative decides which happens once per department: a new
 * DataRow is appended to _calculationResults, or the counter is advanced. Both _energyData and
 * _calculationResults are state that this part of the partial EnergyCalculator class reads or
 * fills.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;

using BraviRix.ElementUtils;
using BraviRix.Extentions;
using BraviRix.Geometry;
using BraviRix.Revit.Extentions;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.Settings;
using BraviRix.Revit.UnitUtilities;
using BraviRix.Utilities;

using System.Linq;
using System.Data;

using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.EnergyModel;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.EnergyModelConstruction;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    // Common. below means the parameter names' namespace; without this alias it would bind to
    // the enclosing BraviRix.Common first.
    using Common = BraviRix.Revit.Extentions.Common;

    public partial class EnergyCalculator
    {
        /// <summary>
        /// Writes the per-department totals for one field into the results table. rowIndex serves
        /// as both a mode switch and a cursor. A negative value makes the method append one new row
        /// per department. Zero or more is incremented once per department. Because the parameter
        /// is passed by ref, the caller sees its final value after all departments. That value
        /// includes any change made by the 66 AddCalculationResultsData calls, which also receive
        /// it by reference.
        /// </summary>
        private void AddCalculationResultsData4DepartmentAnalysis_120120(string field, ref int rowIndex)
        {
            // Each space is paired with its department string, the spaces are sorted by it, and
            // then grouped. GroupBy keeps the order in which keys first appear, so groups come out
            // in sorted department order. Every one of the 66 quantities is summed over the spaces
            // of a group. Example: spaces with departments B, A and B and Q values 10, 5 and 7
            // give group A with Q 5, then group B with Q 17. If there are no spaces, the loop body
            // never runs and no rows are added.
            foreach (var item in _energyData.Spaces.Select( item => new { item, dep = item.SpatialElement.GetParameterValueString( Common.EnergyParametersConstantsBE.Department_ParameterName ) } ).OrderBy( item => item.dep ).GroupBy( d => d.dep, (d) => d.item)
                .Select( g => new
                {
                    Number = g.Key,
                    Q = g.Sum( s => s.Q ),
                    Q_wd = g.Sum( s => s.Q_wd ),
                    Q_we = g.Sum( s => s.Q_we ),
                    Qap = g.Sum( s => s.Qap ),
                    Qap_wd = g.Sum( s => s.Qap_wd ),
                    Qap_we = g.Sum( s => s.Qap_we ),
                    Qde = g.Sum( s => s.Qde ),
                    Qde_wd = g.Sum( s => s.Qde_wd ),
                    Qde_we = g.Sum( s => s.Qde_we ),
                    Qel = g.Sum( s => s.Qel ),
                    Qel_wd = g.Sum( s => s.Qel_wd ),
                    Qel_we = g.Sum( s => s.Qel_we ),
                    Qem = g.Sum( s => s.Qem ),
                    Qem_wd = g.Sum( s => s.Qem_wd ),
                    Qem_we = g.Sum( s => s.Qem_we ),
                    Qeq = g.Sum( s => s.Qeq ),
                    Qeq_wd = g.Sum( s => s.Qeq_wd ),
                    Qeq_we = g.Sum( s => s.Qeq_we ),
                    Qev = g.Sum( s => s.Qev ),
                    Qev_wd = g.Sum( s => s.Qev_wd ),
                    Qev_we = g.Sum( s => s.Qev_we ),
                    Qg = g.Sum( s => s.Qg ),
                    Qg_wd = g.Sum( s => s.Qg_wd ),
                    Qg_we = g.Sum( s => s.Qg_we ),
                    Qgain = g.Sum( s => s.Qgain ),
                    Qgain_wd = g.Sum( s => s.Qgain_wd ),
                    Qgain_we = g.Sum( s => s.Qgain_we ),
                    Qh = g.Sum( s => s.Qh ),
                    Qh_wd = g.Sum( s => s.Qh_wd ),
                    Qh_we = g.Sum( s => s.Qh_we ),
                    Qc = g.Sum( s => s.Qc ),
                    Qc_wd = g.Sum( s => s.Qc_wd ),
                    Qc_we = g.Sum( s => s.Qc_we ),
                    Qhw = g.Sum( s => s.Qhw ),
                    Qhw_wd = g.Sum( s => s.Qhw_wd ),
                    Qhw_we = g.Sum( s => s.Qhw_we ),
                    Qin = g.Sum( s => s.Qin ),
                    Qin_wd = g.Sum( s => s.Qin_wd ),
                    Qin_we = g.Sum( s => s.Qin_we ),
                    Qnv = g.Sum( s => s.Qnv ),
                    Qnv_wd = g.Sum( s => s.Qnv_wd ),
                    Qnv_we = g.Sum( s => s.Qnv_we ),
                    Qoc = g.Sum( s => s.Qoc ),
                    Qoc_wd = g.Sum( s => s.Qoc_wd ),
                    Qoc_we = g.Sum( s => s.Qoc_we ),
                    Qint = g.Sum( s => s.Qint ),
                    Qint_wd = g.Sum( s => s.Qint_wd ),
                    Qint_we = g.Sum( s => s.Qint_we ),
                    Qpsi = g.Sum( s => s.Qpsi ),
                    Qpsi_wd = g.Sum( s => s.Qpsi_wd ),
                    Qpsi_we = g.Sum( s => s.Qpsi_we ),
                    Qso = g.Sum( s => s.Qso ),
                    Qso_wd = g.Sum( s => s.Qso_wd ),
                    Qso_we = g.Sum( s => s.Qso_we ),
                    Qsop = g.Sum( s => s.Qsop ),
                    Qsop_wd = g.Sum( s => s.Qsop_wd ),
                    Qsop_we = g.Sum( s => s.Qsop_we ),
                    Qsol = g.Sum( s => s.Qsol ),
                    Qsol_wd = g.Sum( s => s.Qsol_wd ),
                    Qsol_we = g.Sum( s => s.Qsol_we ),
                    Qve = g.Sum( s => s.Qve ),
                    Qve_wd = g.Sum( s => s.Qve_wd ),
                    Qve_we = g.Sum( s => s.Qve_we ),
                    Qtr = g.Sum( s => s.Qtr ),
                    Qtr_wd = g.Sum( s => s.Qtr_wd ),
                    Qtr_we = g.Sum( s => s.Qtr_we )
                } ))
            {
                // The check runs once per department, before any of that department's values are
                // passed on. rowIndex is not reset between departments, so its value after one
                // department's calls decides the branch for the next.
                if (rowIndex < 0)
                {
                    // NewRow gives a row that already has the table's columns. It only becomes
                    // part of the table once Rows.Add runs below.
                    DataRow dataRow = _calculationResults.NewRow();
                    // Number holds the grouping key, which is the department string, not a space
                    // number. That string is what goes into the ElementNumber column.
                    dataRow["ElementNumber"] = item.Number;
                    // The row is added before the value calls, so it is already in
                    // _calculationResults.Rows when this department's totals are passed on.
                    _calculationResults.Rows.Add(dataRow);
                }
                else rowIndex++;
                // The calls run in a fixed sequence, each passing a sum, its matching parameter
                // name, the unchanged field and rowIndex by reference. Reordering them changes the
                // rowIndex each call sees. Within every triple the plain total comes first,
                // followed by its _wd and _we sums.
                AddCalculationResultsData(item.Q, Common.EnergyParametersConstantsBE.Q_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Q_wd,Common.EnergyParametersConstantsBE.Q_wd_ParameterName, field, ref rowIndex);
                // The _wd and _we values are each summed on their own over the same spaces. No
                // relation between them and the plain total is computed or enforced here.
                AddCalculationResultsData(item.Q_we,Common.EnergyParametersConstantsBE.Q_we_ParameterName, field, ref rowIndex);

                // Adding a quantity needs both a Sum in the projection above and a matching triple
                // of calls here. A property left out of either place is not written for
                // departments.
                AddCalculationResultsData(item.Qap,Common.EnergyParametersConstantsBE.Qap_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qap_wd,Common.EnergyParametersConstantsBE.Qap_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qap_we, Common.EnergyParametersConstantsBE.Qap_we_ParameterName,field, ref rowIndex);

                AddCalculationResultsData(item.Qde,Common.EnergyParametersConstantsBE.Qde_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qde_wd,Common.EnergyParametersConstantsBE.Qde_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qde_we,Common.EnergyParametersConstantsBE.Qde_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qel,Common.EnergyParametersConstantsBE.Qel_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qel_wd,Common.EnergyParametersConstantsBE.Qel_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qel_we,Common.EnergyParametersConstantsBE.Qel_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qem, Common.EnergyParametersConstantsBE.Qem_ParameterName,field, ref rowIndex);
                AddCalculationResultsData(item.Qem_wd,Common.EnergyParametersConstantsBE.Qem_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qem_we,Common.EnergyParametersConstantsBE.Qem_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qeq,Common.EnergyParametersConstantsBE.Qeq_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qeq_wd,Common.EnergyParametersConstantsBE.Qeq_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qeq_we,Common.EnergyParametersConstantsBE.Qeq_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qev,Common.EnergyParametersConstantsBE.Qev_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qev_wd,Common.EnergyParametersConstantsBE.Qev_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qev_we,Common.EnergyParametersConstantsBE.Qev_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qg,Common.EnergyParametersConstantsBE.Qg_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qg_wd,Common.EnergyParametersConstantsBE.Qg_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qg_we,Common.EnergyParametersConstantsBE.Qg_we_ParameterName, field, ref rowIndex);

                // Every total here, including Qgain, is the sum of each space's own property. None
                // is recomputed from the other department totals.
                AddCalculationResultsData(item.Qgain,Common.EnergyParametersConstantsBE.Qgain_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qgain_wd,Common.EnergyParametersConstantsBE.Qgain_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qgain_we,Common.EnergyParametersConstantsBE.Qgain_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qh,Common.EnergyParametersConstantsBE.Qh_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qh_wd,Common.EnergyParametersConstantsBE.Qh_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qh_we,Common.EnergyParametersConstantsBE.Qh_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qc,Common.EnergyParametersConstantsBE.Qc_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qc_wd,Common.EnergyParametersConstantsBE.Qc_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qc_we,Common.EnergyParametersConstantsBE.Qc_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qhw,Common.EnergyParametersConstantsBE.Qhw_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qhw_wd,Common.EnergyParametersConstantsBE.Qhw_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qhw_we,Common.EnergyParametersConstantsBE.Qhw_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qin,Common.EnergyParametersConstantsBE.Qin_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qin_wd,Common.EnergyParametersConstantsBE.Qin_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qin_we,Common.EnergyParametersConstantsBE.Qin_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qnv,Common.EnergyParametersConstantsBE.Qnv_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qnv_wd,Common.EnergyParametersConstantsBE.Qnv_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qnv_we,Common.EnergyParametersConstantsBE.Qnv_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qoc,Common.EnergyParametersConstantsBE.Qoc_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qoc_wd,Common.EnergyParametersConstantsBE.Qoc_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qoc_we,Common.EnergyParametersConstantsBE.Qoc_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qint,Common.EnergyParametersConstantsBE.Qint_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qint_wd,Common.EnergyParametersConstantsBE.Qint_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qint_we,Common.EnergyParametersConstantsBE.Qint_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qpsi,Common.EnergyParametersConstantsBE.Qpsi_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qpsi_wd,Common.EnergyParametersConstantsBE.Qpsi_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qpsi_we,Common.EnergyParametersConstantsBE.Qpsi_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qso,Common.EnergyParametersConstantsBE.Qso_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qso_wd,Common.EnergyParametersConstantsBE.Qso_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qso_we,Common.EnergyParametersConstantsBE.Qso_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qsop,Common.EnergyParametersConstantsBE.Qsop_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qsop_wd,Common.EnergyParametersConstantsBE.Qsop_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qsop_we,Common.EnergyParametersConstantsBE.Qsop_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qsol,Common.EnergyParametersConstantsBE.Qsol_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qsol_wd,Common.EnergyParametersConstantsBE.Qsol_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qsol_we,Common.EnergyParametersConstantsBE.Qsol_we_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Qve,Common.EnergyParametersConstantsBE.Qve_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qve_wd,Common.EnergyParametersConstantsBE.Qve_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qve_we,Common.EnergyParametersConstantsBE.Qve_we_ParameterName, field, ref rowIndex);

                // Qtr is the last of 22 triples. After its _we value is passed, the loop moves on
                // to the next department, so N departments give 66 times N calls; for example, 3
                // departments give 198.
                AddCalculationResultsData(item.Qtr,Common.EnergyParametersConstantsBE.Qtr_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qtr_wd,Common.EnergyParametersConstantsBE.Qtr_wd_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Qtr_we,Common.EnergyParametersConstantsBE.Qtr_we_ParameterName, field, ref rowIndex);
            }
        }

    }
}
