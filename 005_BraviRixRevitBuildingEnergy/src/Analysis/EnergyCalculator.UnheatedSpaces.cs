/*
 * Computes the temperature parameter of unheated spaces in an energy model, treating a space as
 * unheated when Get_WarmSpace returns false. RecalculateUnheatedTeta first writes a starting value
 * onto each unheated space, then a fixed value chosen by _tetaCalculationMethod. It then builds
 * _listToRoom once, classifying each unheated space's surfaces and corner objects as bordering
 * heated, unheated or external zones. Finally it runs cycleCount passes that hand the spaces of
 * each room to RecalculateUnheatedTeta4Space. RecalculateUnheatedTetaInit performs the same
 * selection and _listToRoom setup without writing parameters, returning the unheated spaces and
 * their distinct room ids through ref arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Mui;
using Ac.ProgressBar;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using BraviRix.Revit.Extentions.Common;
using BraviRix.GlobalConstants;
using BraviRix.GlobalConstants.Common;
using BraviRix.GlobalConstants.EnergyAnalysisSettings;
using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
using BraviRix.ElementExtentions;
using BraviRix.Geometry;
using BraviRix.Utilities.MessageViewer;
using BraviRix.ElementUtils;
using BraviRix.Revit.UnitUtilities;
using static BraviRix.Revit.BuildingEnergy.Analysis.acEnergyAnalysisDetailModel;
using BraviRix.Revit.Extentions.Energy;

namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    public partial class EnergyCalculator
    {
        /// <summary>
        /// Returns false only when RecalculateUnheatedTeta4Space reports failure, and true when
        /// there are no unheated spaces or every pass finishes. A cycleCount of 0 skips the
        /// calculation loop but still leaves the reinitialized and fixed values written.
        /// </summary>
        public bool RecalculateUnheatedTeta(string tetaParameterName, int cycleCount, string initialValueFromField = null)
        {
            Progress.SetStatus(Localization.GetString("message003"));
            Progress.ProgressMargue();
            Progress.HideCancelButton();

            #region Beginning Setup

            // A null name selects the default teta parameter, and that choice is passed on so the
            // per-space calculation knows which parameter is in use.
            var isUsingDefaultParameterName = false;
            var tetaPN = tetaParameterName;
            if (tetaParameterName == null)
            {
                isUsingDefaultParameterName = true;
                tetaPN = EnergyParametersConstantsBE.Teta_it_ParameterName;
            }

            // Deferred query: every enumeration below (the foreach loops, Count(), the per-room
            // Where) re-runs Get_WarmSpace and builds new ElementInfoCS objects. roomUid is null
            // when a space has no Room, so all such spaces fall into one null group later.
            var unheatedRoomsData = _energyData.Spaces
                    .Select(space => new { space, heated = Get_WarmSpace(space.SpatialElement) })
                    .Select(d => new { d, ei = new ElementInfoCS(d.space.SpatialElement, true) })
                    .Select(d => new { d, room = d.ei?.Room })
                    .Select(d => new { d, roomUid = d.room?.UniqueId })
                    .Where(d => !d.d.d.d.heated)
                    .Select(d => new
                    {
                        roomUid = d.roomUid,
                        space = d.d.d.d.space
                    })
                ;

            // The default starting value is 0 °C converted to Revit internal units.
            var teta = MyUnit.CovertToAPI(0, DisplayUnitType.DUT_CELSIUS);

            #endregion

            #region  Reinitialization

            foreach (var ur in unheatedRoomsData)
            {
                // When a source field is given, each space takes its starting value from that
                // parameter. The variable is not reset between spaces.
                if (!string.IsNullOrEmpty(initialValueFromField))
                {
                    teta = ur.space.SpatialElement.GetParameterValueAsDoubleNotNullable(initialValueFromField);
                }

                ur.space.SpatialElement.SetParameterValue(tetaPN, teta);
            }

            // Regenerating makes the written values visible in the model before the following
            // steps read it.
            DocumentRefreshUtils.RegenerateDocument(_document);
            GC.Collect();
            #endregion

            if (unheatedRoomsData.Count() == 0) return true;

            // Distinct room ids drive the calculation loop, so several spaces in one room are
            // processed together as one group.
            var uids = unheatedRoomsData.Select(item => item.roomUid).Distinct().ToList();

            foreach (var ur in unheatedRoomsData)
            {
                var el = ur.space.SpatialElement;
                // Only the HVACTemperature and Numeric methods overwrite the starting value; any
                // other method leaves the reinitialized value in place.
                switch (_tetaCalculationMethod)
                {
                    case TetaCalculationMethodEnum.HVACTemperature:
                        el.SetParameterValue(tetaPN, _tetaE);
                        break;
                    case TetaCalculationMethodEnum.Numeric:
                        el.SetParameterValue(tetaPN, _teta_et_Celcius);
                        break;
                }
                if (UseFiGain4Unheated)
                {
                    // SetFiGain takes its argument by ref, and a foreach variable cannot be passed
                    // by ref, hence the local copy.
                    var s = ur.space;
                    SetFiGain(ref s);
                }
            }

            _document.Regenerate();

            #region to Room List setup

            // _listToRoom is built only when it is still null and is reused afterwards, so it
            // reflects the heated state at that moment. Corner additional objects count as
            // external, and each surface is classified by the space on its far side, with no
            // neighbour meaning external.
            if (_listToRoom == null)
            {
                _listToRoom = new List<EnergySurfacesData>();

                foreach (var ei in unheatedRoomsData)
                {
                    if (ei.space.AdditionalObjects != null)
                    {
                        foreach (var ad in ei.space.AdditionalObjects)
                        {
                            if (ad.AdditionalObjectType == EnergyAnalysisAdditionalObjectTypeEnum.Corner)
                            {
                                _listToRoom.Add(new EnergySurfacesData(ei.space, null, null, ad,
                                    ToRoomTypeEnum.External, EnergySurfacesDataTypeEnum.AdditionalObject));
                            }
                        }
                    }

                    foreach (var an in ei.space.Surfaces)
                    {
                        if (an.ToRoomSpatialElement != null)
                        {
                            if (Get_WarmSpace(an.ToRoomSpatialElement))
                            {
                                AddList2RoomItem(ref _listToRoom, ei.space, an, ToRoomTypeEnum.Heated);
                            }
                            else
                            {
                                AddList2RoomItem(ref _listToRoom, ei.space, an, ToRoomTypeEnum.UnHeated);
                            }
                        }
                        else
                        {
                            AddList2RoomItem(ref _listToRoom, ei.space, an, ToRoomTypeEnum.External);
                        }
                    }
                }
            }

            #endregion

            var Fhg = 0d;

            #region Calculation Section

            // Groups the unheated-to-unheated adjacencies per space. Here the groups only
            // contribute spaces to the progress total, so their ordering does not affect the loop
            // below.
            var results = _listToRoom
                    .Where(item => item.ToRoomType == ToRoomTypeEnum.UnHeated)
                    .GroupBy(item => item.Space)
                    .Select(g => new { g, count = g.Count() })
                    .OrderBy(d => d.count)
                    .Select(d => new { Space = d.g.Key, d.count })
            ;
            var spaceHS = new HashSet<agaEnergyAnalysisSpace>();

            foreach (var item in results)
            {
                spaceHS.Add(item.Space);
            }
            foreach (var ur in unheatedRoomsData)
            {
                spaceHS.Add(ur.space);
            }

            // Example: 3 spaces in spaceHS and a cycleCount of 2 give 6 progress steps, while
            // ProgressNext is called once per room id per pass.
            Progress.ProgressInit(spaceHS.Count() * cycleCount);

            // Each pass visits every room id and regenerates the document afterwards, so a later
            // pass runs against a document holding the values written by the earlier one.
            for (var i = 0; i < cycleCount; i++)
            {
                foreach (var uid in uids)
                {
                    var unheatedRoom = unheatedRoomsData.Where(item => item.roomUid == uid);
                    var curRoom = new List<agaEnergyAnalysisSpace>();
                    foreach (var ur in unheatedRoom)
                    {
                        curRoom.Add(ur.space);
                    }
                    // A failure reading the number only skips the progress comment and does not
                    // stop the calculation.
                    try
                    {
                        Progress.SetComment(curRoom[0].SpatialElement.Number);
                    }
                    catch
                    {
                    }

                    // Fhg stays 0 in this method. A false result aborts the whole run without the
                    // final progress reset.
                    if (!RecalculateUnheatedTeta4Space(curRoom, _listToRoom, Fhg, tetaPN, isUsingDefaultParameterName)) return false;
                    Progress.ProgressNext();
                }
                DocumentRefreshUtils.RegenerateDocument(_document);
            }
            #endregion

            Progress.SetComment("");
            Progress.ProgressMargue();
            return true;

        }

        /// <summary>
        /// Preparation-only variant. It fills qSpaces with the unheated spaces and qRoomsIds with
        /// their distinct room ids, marks those spaces IsUnheted and ensures _listToRoom exists. It
        /// writes no parameters and runs no passes.
        /// </summary>
        public bool RecalculateUnheatedTetaInit(
            ref List<EnergyAnalysisUnheatedSpacesData> qSpaces, 
            ref List<string> qRoomsIds)
        {
            try
            {
                var unheatedRoomsData = _energyData.Spaces
                        .Select(space => new { space, heated = Get_WarmSpace(space.SpatialElement) })
                        .Select(d => new { d, ei = new ElementInfoCS(d.space.SpatialElement, true) })
                        .Select(d => new { d, room = d.ei?.Room })
                        .Select(d => new { d, roomUid = d.room?.UniqueId })
                        .Where(d => !d.d.d.d.heated)
                        .Select(d => new
                        {
                            roomUid = d.roomUid,
                            space = d.d.d.d.space
                        })
                    ;

                qSpaces = new List<EnergyAnalysisUnheatedSpacesData>();
                // Enumerating the query once into qSpaces means Get_WarmSpace is evaluated once
                // per space in this call.
                foreach(var t in unheatedRoomsData)
                {
                    var item = new EnergyAnalysisUnheatedSpacesData { roomUid = t.roomUid, space = t.space };
                    item.space.IsUnheted = true;
                    qSpaces.Add(item);
                }
                // Both ref lists are assigned before the empty check, so when no space is unheated
                // callers get empty lists rather than their previous contents.
                qRoomsIds = qSpaces.Select(item => item.roomUid).Distinct().ToList();
                if (qSpaces.Count() == 0) return true;

                #region to Room List setup

                // This is the same cached construction as in RecalculateUnheatedTeta, so whichever
                // method runs first builds _listToRoom.
                if (_listToRoom == null)
                {
                    _listToRoom = new List<EnergySurfacesData>();

                    foreach (var ei in qSpaces)
                    {
                        if (ei.space.AdditionalObjects != null)
                        {
                            foreach (var ad in ei.space.AdditionalObjects)
                            {
                                if (ad.AdditionalObjectType == EnergyAnalysisAdditionalObjectTypeEnum.Corner)
                                {
                                    _listToRoom.Add(new EnergySurfacesData(ei.space, null, null, ad,
                                        ToRoomTypeEnum.External, EnergySurfacesDataTypeEnum.AdditionalObject));
                                }
                            }
                        }

                        foreach (var an in ei.space.Surfaces)
                        {
                            if (an.ToRoomSpatialElement != null)
                            {
                                if (Get_WarmSpace(an.ToRoomSpatialElement))
                                {
                                    AddList2RoomItem(ref _listToRoom, ei.space, an, ToRoomTypeEnum.Heated);
                                }
                                else
                                {
                                    AddList2RoomItem(ref _listToRoom, ei.space, an, ToRoomTypeEnum.UnHeated);
                                }
                            }
                            else
                            {
                                AddList2RoomItem(ref _listToRoom, ei.space, an, ToRoomTypeEnum.External);
                            }
                        }
                    }
                }

                #endregion

                return true;
            }
            catch (Exception)
            {
            }
            // Any exception ends here and yields false; qSpaces and qRoomsIds may then hold
            // partially built content.
            return false;
        }

    }
}
