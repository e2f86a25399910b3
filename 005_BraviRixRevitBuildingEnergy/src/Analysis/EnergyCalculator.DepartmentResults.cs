/*
 * Builds department-level energy totals from the analysed spaces and writes them into the
 * calculation results table. Spaces are grouped by the text of their department parameter. For
 * each group the code sums Qh, Qc and area, then derives per-area values. A second pass repeats
 * this for warm spaces only and copies the warm-area figures onto the matching department entry.
 * The merged list is then written out in department order, through AddCalculationResultsData,
 * sharing one row index across all calls.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BraviRix.Revit.Extentions;
using BraviRix.Revit.Extentions.BuildingEnergyEntities;
using BraviRix.ElementUtils;
using BraviRix.Geometry;
using BraviRix.Revit.BuildingEnergy;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BraviRix.Revit.UnitUtilities;
using Autodesk.Revit.DB.Plumbing;
using BraviRix.ElementExtentions;
using Autodesk.Revit.DB.Analysis;
using System.Data;
using BraviRix.Revit.SP_Updater;
using BraviRix.Xl;
using Ac.Mui;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    public partial class EnergyCalculator
    {
        /// <summary>
        /// The field argument names the results column to fill. A rowIndex below zero makes the
        /// method append one new row per department; otherwise it steps through existing rows.
        /// rowIndex is passed by reference, so the caller sees its final value.
        /// </summary>
        private void AddCalculationResultsData4DepartmentAnalysis(string  field, ref int rowIndex)
        {

            // Each department key appears once, sorted by its string value. Area is summed in API
            // units and converted to square meters before dividing, so Qh 5000 over 250 m² gives a
            // Qha of 20. The warm-area fields start at zero and keep that value for departments
            // that have no warm spaces.
            List<StorageData.AgregationData> agregationData = _energyData.Spaces
                .Select(item => new { item, dep = ParameterUtils.GetParameterValueString(item.SpatialElement, EnergyParametersConstantsBE.Department_ParameterName) })
                .GroupBy(d => d.dep, d => d.item)
                .OrderBy(d => d.Key)
                .Select(g => new { g, Agregate_Qh = g.Sum(item => item.Qh) })
                .Select(d => new { d, Agregate_Qc = d.g.Sum(item => item.Qc) })
                .Select(d => new { d, Agregate_Area1 = d.d.g.Sum(item => item.EnergyElement.Area) })
                .Select(d => new { d, Agregate_Area = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, d.Agregate_Area1) })
                .Select(d => new { d, Agregate_Qha = d.d.d.d.Agregate_Qh / d.Agregate_Area })
                .Select(d => new { d, Agregate_Qca = d.d.d.d.Agregate_Qc / d.d.Agregate_Area })
                .Select(d =>
                    new StorageData.AgregationData()
                    {
                        Number = d.d.d.d.d.d.g.Key,
                        Agregate_Qh = d.d.d.d.d.d.Agregate_Qh,
                        Agregate_Qc = d.d.d.d.d.Agregate_Qc,
                        Agregate_Area = d.d.d.Agregate_Area,
                        Agregate_Qha = d.d.Agregate_Qha,
                        Agregate_Qca = d.Agregate_Qca,
                        Agregate_AreaU = 0,
                        Agregate_Qhu = 0,
                        Agregate_Qcu = 0
                    }).ToList();
            // Same aggregation, but limited to spaces that Get_WarmSpace accepts, so totals and
            // per-area values cover the warm area only. The Qh and Qc sums computed here are used
            // only for the per-warm-area values and are not copied onto the entry.
            foreach (var itm1 in
            _energyData.Spaces
                .Select(item => new
                {
                    item,
                    warm = Get_WarmSpace(item.SpatialElement)
                })
                .Where(d => d.warm)
                .Select(d => new
                { d, dep = ParameterUtils.GetParameterValueString(d.item.SpatialElement, EnergyParametersConstantsBE.Department_ParameterName) })
                .GroupBy(d => d.dep, d => d.d.item)
                .OrderBy(d => d.Key)
                .Select(g => new { g, Agregate_Qh = g.Sum(item => item.Qh) })
                .Select(d => new { d, Agregate_Qc = d.g.Sum(item => item.Qc) })
                .Select(d => new { d, Agregate_AreaU1 = d.d.g.Sum(item => item.EnergyElement.Area) })
                .Select(d => new { d, Agregate_AreaU = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, d.Agregate_AreaU1) })
                .Select(d => new { d, Agregate_Qhu = d.d.d.d.Agregate_Qh / d.Agregate_AreaU })
                .Select(d => new { d, Agregate_Qcu = d.d.d.d.Agregate_Qc / d.d.Agregate_AreaU })
                .Select(d => new
                {
                    g = d.d.d.d.d.d.g.Key,
                    Agregate_Qh = d.d.d.d.d.d.Agregate_Qh,
                    Agregate_Qc = d.d.d.d.d.Agregate_Qc,
                    Agregate_AreaU = d.d.d.Agregate_AreaU,
                    Agregate_Qhu = d.d.Agregate_Qhu,
                    Agregate_Qcu = d.Agregate_Qcu
            }))
            {
                // Both passes group on the same department parameter value, so each warm
                // department's key is looked up among the entries built from all spaces.
                var items = agregationData.Where(d => d.Number == itm1.g);
                // Warm figures are copied only when exactly one entry matches; in any other case
                // that entry keeps its zero warm-area values.
                if(items.Count() == 1)
                {
                    var item = items.FirstOrDefault();
                    item.Agregate_AreaU = itm1.Agregate_AreaU;
                    item.Agregate_Qcu = itm1.Agregate_Qcu;
                    item.Agregate_Qhu = itm1.Agregate_Qhu;
                }
            }

            foreach (var item in agregationData)
            {
                // With a negative index, a new row carrying the department name as ElementNumber
                // is added before its values are written; otherwise the index moves on to the next
                // existing row.
                if (rowIndex < 0)
                {
                    var row = _calculationResults.NewRow();
                    row["ElementNumber"] = item.Number;
                    _calculationResults.Rows.Add(row);
                }
                else
                {
                    rowIndex++;
                }
                // Eight values go out in a fixed order, each paired with its parameter name, and
                // the same rowIndex is threaded through every call.
                AddCalculationResultsData(item.Agregate_Qh, EnergyParametersConstantsBE.Qh_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Agregate_Qc, EnergyParametersConstantsBE.Qc_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Agregate_Area, EnergyParametersConstantsBE.Area_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Agregate_Qha, EnergyParametersConstantsBE.Qha_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Agregate_Qca, EnergyParametersConstantsBE.Qca_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Agregate_AreaU, EnergyParametersConstantsBE.AreaU_ParameterName, field, ref rowIndex);

                AddCalculationResultsData(item.Agregate_Qhu, EnergyParametersConstantsBE.Qhu_ParameterName, field, ref rowIndex);
                AddCalculationResultsData(item.Agregate_Qcu, EnergyParametersConstantsBE.Qcu_ParameterName, field, ref rowIndex);
            }
        }
    }
}
