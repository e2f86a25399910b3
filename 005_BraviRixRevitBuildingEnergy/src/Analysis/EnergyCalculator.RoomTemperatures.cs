/*
 * Recalculates the temperatures of unheated spaces over several rounds and writes room-level
 * energy results back into the Revit document. RecalculateUnheatedTeta_01 first seeds each space's
 * temperature parameter. It then recalculates each room's group of spaces through
 * RecalculateUnheatedTeta4Space. The document is regenerated after seeding and after every round,
 * so each pass reads the values the previous one wrote. GetUvalue picks an instance U-value over
 * the type's value, and SetParameterTeta writes a temperature with an optional Celsius conversion.
 * RefreshRoomData sums per-space loads into each room's design load parameter and copies a space
 * temperature to the room.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.Revit.BuildingEnergy.RevitConversion;
using BraviRix.Revit.Extentions.Elements.Analysis;
using BraviRix.Revit.UnitUtilities;
using BraviRix.ElementUtils;
using BraviRix.Revit.Extentions.Common;
using Ac.ProgressBar;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    //Used for calculation unheated spaces Room 
    public partial class EnergyCalculator
    {
        //Used for generation of unheated spaces room temperatures
        public bool RecalculateUnheatedTeta_01(List<acEnergyAnalysisDetailModel.EnergyAnalysisUnheatedSpacesData> qSpaces, List<string> qRoomsIds, string tetaParameterName, bool calculateSpaces,
            int cycleCount, string initialValueFromField = null)
        {
            try
            {
                double Fhg = 0;
                Progress.ProgressInit(qSpaces.Count() * cycleCount);
                // The default seed is 0 °C, converted to Revit's internal units before it is
                // written.
                double initialTeta = UnitUtilities.MyUnit.CovertToAPI(0, DisplayUnitType.DUT_CELSIUS);
                foreach (var qSpace in qSpaces)
                {
                    // When a source field is named, each space's own value from that field
                    // replaces the seed before it is written.
                    if (!string.IsNullOrEmpty(initialValueFromField))
                    {
                        initialTeta = ParameterUtils.GetParameterValueAsDoubleNotNullable(qSpace.space.SpatialElement, initialValueFromField);
                    }
                    ParameterUtils.SetParameterValue(qSpace.space.SpatialElement, tetaParameterName, initialTeta);
                    // The gain setup runs only when UseFiGain4Unheated is on, and it runs on the
                    // space held in the qSpaces entry.
                    if (UseFiGain4Unheated)
                    {
                        var item1 = qSpace.space;
                        SetFiGain(ref item1);
                    }
                }
                // Regeneration must happen here so the seeded parameters are in effect before the
                // first round reads them.
                DocumentRefreshUtils.RegenerateDocument(this._document);
                GC.Collect();
                Progress.ShowCancelButton();
                // Each round recalculates every room once, and the regeneration at the end of the
                // round feeds those results into the next round.
                for (int nRound = 0; nRound < cycleCount; ++nRound)
                {
                    foreach (string roomGuid in qRoomsIds)
                    {
                        // Spaces are grouped by the room unique id they belong to, so one call
                        // covers all spaces of a room.
                        var temp = qSpaces.Where(item => item.roomUid == roomGuid);
                        List<agaEnergyAnalysisSpace> spaces = new List<agaEnergyAnalysisSpace>();
                        foreach (var tempItem in temp)
                        {
                            spaces.Add(tempItem.space);
                        }
                        // The comment is only cosmetic, so an empty group or a missing number is
                        // ignored here and does not stop the run.
                        try
                        {
                            Progress.SetComment(spaces[0].SpatialElement.Number);
                        }
                        catch
                        {
                        }
                        // Fhg is passed as 0 on every call. A failure for one room stops the whole
                        // run, but parameters already written stay in the document.
                        if (!this.RecalculateUnheatedTeta4Space(spaces, this._listToRoom, Fhg, tetaParameterName, calculateSpaces))
                        {
                            return false;
                        }
                        Progress.ProgressNext();
                        // When the user cancels, the method returns false at once, with the rounds
                        // left unfinished.
                        if (Progress.WasTerminatedByUser)
                        {
                            return false;
                        }
                    }
                    DocumentRefreshUtils.RegenerateDocument(this._document);
                }
                Progress.HideCancelButton();
                Progress.SetComment("");
                Progress.ProgressMargue();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is reported only as a false result.
                return false;
            }
        }

        #region Static members

        public static double GetUvalue(Element element)
        {
            try
            {
                if (element == null) { return 0; }

                // The type's U-value is the default. An instance value whose absolute size is
                // above 0.001 overrides it: a type value of 0.3 and an instance value of 0 gives
                // 0.3, while an instance value of 0.25 gives 0.25.
                var UValueType = ParameterUtils.GetParameterValueAsDoubleNotNullable(element.GetObjectTypeAsElement(), EnergyParametersConstantsBE.U_Value_ParameterName);
                var UValue = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, EnergyParametersConstantsBE.U_ParameterName);
                var Uresult = UValueType;
                if (Math.Abs(UValue) > 0.001)
                {
                    Uresult = UValue;
                }
                return Uresult;
            }
            catch (Exception ex)
            {

            }
            // A null element or an error while reading returns 0.
            return 0;
        }

        #endregion Static members

        public void SetParameterTeta(Element element, string parameterName, double value)
        {
            var p = ParameterUtils.GetParameter(element, parameterName);
            // A missing parameter means nothing is written and no error is raised.
            if (p != null)
            {
                double value4Set = value;
                // Only the HVACTemperature method treats the input as Celsius and converts it;
                // other methods write the value unchanged.
                if (_tetaCalculationMethod == TetaCalculationMethodEnum.HVACTemperature)
                { value4Set = UnitUtilities.MyUnit.CovertToAPI(value, DisplayUnitType.DUT_CELSIUS); };
                p.Set(value4Set);
            }
        }

        public void RefreshRoomData()
        {
            var spacesMec = _energyData.Spaces.Where(item => item.SpatialElement is Space);
            // Only mechanical Space elements are considered, and when there are none the method
            // exits before touching any room.
            if (spacesMec.Count() == 0)
            {
                return;
            }
            // This yields the distinct unique ids of the rooms that contain at least one
            // mechanical space.
            var distRoomUids = _energyData.Spaces.Select(item => new { item, space = item.SpatialElement as Space }).
                Where(item => item.item.SpatialElement is Space && item.space?.Room != null).Select(item => item.space.Room.UniqueId).Distinct();

            foreach (var roomUid in distRoomUids)
            {
                Room room = ElementUtils.CollectorUtils.GetElement(_document, roomUid) as Room;
                double Ph = 0;
                List<Space> spaces = spacesMec.Select(item => new { item, space = item.SpatialElement as Space }).
                    Where(item => item.space?.Room != null && item.space.Room.UniqueId == room.UniqueId).Select(item => item.space).ToList();

                if (spaces.Count == 0)
                {
                    continue;
                }
                Parameter parameter = null;
                // CoolingP decides whether the summed load goes to the room's design cooling load
                // or its design heating load.
                if (CoolingP)
                {
                    parameter = ParameterUtils.GetParameter(room, EnergyParametersConstantsBE.DesignCoolingLoad_ParameterName);
                }
                else
                {
                    parameter = ParameterUtils.GetParameter(room, EnergyParametersConstantsBE.DesignHeatingLoad_ParameterName);
                }
                if (parameter != null)
                {
                    foreach (var space in spaces)
                    {
                        double PhA = ParameterUtils.GetParameterValueAsDoubleNotNullable(space, EnergyParametersConstantsBE.Ph_ParameterName);
                        Ph += PhA;
                    }
                    // Cooling loads are negated, so a sum of -500 becomes 500. A result below
                    // _1Watt, including a cooling sum that was positive, is written as 0.
                    if (CoolingP) { Ph *= -1; }
                    if (Ph < _1Watt) { Ph = 0; }
                    parameter.Set(Ph);
                }
                // The room takes teta_it from the first of its spaces. The earlier continue
                // guarantees the list is not empty here.
                var teta_it = ParameterUtils.GetParameterValueAsDoubleNotNullable(spaces[0], EnergyParametersConstantsBE.Teta_it_ParameterName);
                ParameterUtils.SetParameterValue(room, EnergyParametersConstantsBE.Teta_it_ParameterName, teta_it);
            }
        }
    }
}
