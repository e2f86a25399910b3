/*
 * Loads a table of monthly values from a normative text file chosen for the active document. For
 * an energy-analysis surface or opening, it then looks up the value for a given month by
 * orientation and inclination. Init must succeed first, because it fills the shared _dataTable
 * that every lookup filters. The public GetIs decides which elements qualify and tags the kind of
 * result. The private GetIs turns the element's facing vector into an inclination, then picks rows
 * or interpolates between them through GetValue and GetDataView4Orientation.
 */
namespace BraviRix.Revit.BuildingEnergy.Analysis
{
    using System;
    using Autodesk.Revit.DB;
    using System.Data;
    using BraviRix.Revit.BuildingEnergy.Analysis.EnergyData;
    using BraviRix.Revit.Extentions.Utilities;
    using BraviRix.Revit.UnitUtilities;
    using BraviRix.Utilities;
    using System.Windows.Forms;
    using BraviRix.Revit.Extentions.Common;
    using BraviRix.Revit.Extentions.Common.Controls;
    using BraviRix.Revit.Extentions.Common.Normatives;

    public class IsCalculator
    {

        /// <summary>
        /// Kind of value that GetIs reports through its ref argument; Undefined (0) remains when
        /// the element matches none of the handled cases.
        /// </summary>
        public enum ResultType
        {
            SOL = 1,
            SOP = 2,
            Undefined = 0
        }
        private string _libraryLocation;
        private string _fullFileName;
        private DataTable _dataTable;
        private Autodesk.Revit.UI.UIApplication _uiApp;
        private Document _document;
        /// <summary>
        /// Column names of the normative table: each row carries an orientation code and an
        /// inclination, which is compared with angles in degrees, plus one value column per month.
        /// </summary>
        private string _field_Orientation = "Orientation";
        private string _field_Inclination = "Inclination";
        /// <summary>
        /// Month columns are named by this prefix plus a two-digit month, so month 3 reads column
        /// I03.
        /// </summary>
        private string _monthFieldPrefix = "I";
        /// <summary>
        /// Orientation-column value of the row used as the horizontal reference; lookups filter on
        /// the Orientation column with it, not on Inclination.
        /// </summary>
        private string _horizontalInclination = "H";
        /// <summary>
        /// Orientation code of input elements that take the horizontal row's value directly, with
        /// no inclination computed.
        /// </summary>
        private string _horizontalOrientation = "T";
        private string _parameterName = EnergyParametersConstantsBE.Is_ParameterName;

        private string _searchPatern = "*.txt";
        /// <summary>
        /// Category ids compared with an opening's category, so that only doors and windows yield a
        /// value.
        /// </summary>
        private int _intCategoryWindows = (int)BuiltInCategory.OST_Windows;
        private int _intCategoryDoors = (int)BuiltInCategory.OST_Doors;
        private DataReaderData _dataReaderData;

        public IsCalculator()
        {
        }

        /// <summary>
        /// Procedi a inizializzare i dati preparandoti a cercare i valori necessari.
        /// Ritorna falso  se nela fase di inizializzazione non sono stati trovati i dati necessari
        /// </summary>
        /// <returns></returns>
        public bool Init(Autodesk.Revit.UI.UIApplication uiApp, string libraryLocation)
        {
            // A missing folder or file returns false with no message. An unreadable format, a null
            // table or an empty table shows the same localized warning naming the parameter, then
            // returns false. Any exception also gives false, with no message. Fields assigned
            // before an early exit keep their values.
            try
            {
                _uiApp = uiApp;
                _document = _uiApp.ActiveUIDocument.Document;

                // la posizione run time della directory costante della libreria dei normativi  
                string sLibraryLocation = CalculationStandard.GetNormativeLibraryPath(libraryLocation);

                // seleziona la cartella con il set di normativi IVKL
                string sDirectory = CalculationStandard.GetDirectory(_document, sLibraryLocation, true, true, true);

                // A null folder stops initialization before any file is searched.
                if (sDirectory == null)
                    return false;

                // aggiungi il nome della cartella del normativo locale alla directory costante normativi per avere
                // la directory run time  dei normativi correnti
                _libraryLocation = System.IO.Path.Combine(sLibraryLocation, sDirectory);

                //scegli il file * PV_A di interesse 
                _fullFileName = DataReaderData.FileNameInfoData.GetFileNameByCalculationParameterName(_libraryLocation, _searchPatern, NormativeData.PV_A_FileNamePrefix, _parameterName);

                if (_fullFileName == null)
                    return false;

                // leggi i dati
                _dataReaderData = new DataReaderData(_document, _fullFileName);

                // se il formato di lettura è corretto
                if (_dataReaderData.goodFormat)
                {
                    // allora crea gli dati
                    _dataTable = _dataReaderData.ToDataTable(_document);
                }
                else
                {
                    MessageBoxUtilities.ShowText(Ac.Mui.Localization.GetString("message007", _parameterName), MessageBoxIcon.Warning);
                    return false;
                }
                if (_dataTable == null)
                {
                    MessageBoxUtilities.ShowText(Ac.Mui.Localization.GetString("message007", _parameterName), MessageBoxIcon.Warning);
                    return false;
                }

                if (_dataTable.Rows.Count == 0)
                {
                    MessageBoxUtilities.ShowText(Ac.Mui.Localization.GetString("message007", _parameterName), MessageBoxIcon.Warning);
                    return false;
                }
                return true;

            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// Considers only surfaces typed exterior wall or roof, and openings whose host surface has
        /// one of those types. A wall gives SOL when its type is curtain and SOP otherwise, with
        /// wall.Orientation as the facing vector. A door or window opening gives SOL with
        /// FacingOrientation. Roofs and every other element return 0 with Undefined. Any exception
        /// also returns 0.
        /// </summary>
        public double GetIs(int month, agaDataBase baseElement, ref double inclination, ref ResultType resultType)
        {
            try
            {
                // Reset first, so a caller reusing the variable never keeps a kind from an earlier
                // call when no branch matches.
                resultType = ResultType.Undefined;

                Element element = baseElement.OriginatingElement;
                double is_val = 0;
                if (baseElement is agaEnergyAnalysisSurface)
                {

                    var SurfaceElementData = baseElement as agaEnergyAnalysisSurface;
                    if (SurfaceElementData.EnergyElement.Type == Autodesk.Revit.DB.Analysis.gbXMLSurfaceType.ExteriorWall || SurfaceElementData.EnergyElement.Type == Autodesk.Revit.DB.Analysis.gbXMLSurfaceType.Roof)
                    {
                        if (element is Autodesk.Revit.DB.Wall)
                        {
                            Wall wall = element as Wall;
                            if (wall.WallType.Kind == WallKind.Curtain)
                            {
                                is_val = GetIs(month, baseElement.Orientation, wall.Orientation, ref inclination);
                                resultType = ResultType.SOL;
                                return is_val;
                            }
                            else
                            {
                                is_val = GetIs(month, baseElement.Orientation, wall.Orientation, ref inclination);
                                resultType = ResultType.SOP;
                                return is_val;
                            }
                        }
                        else if (element is RoofBase)
                        {
                            return is_val;
                        }

                    }
                }
                else if (baseElement is agaEnergyAnalysisOpening)
                {
                    var OpeningElement = baseElement as agaEnergyAnalysisOpening;
                    if (OpeningElement.EnergySurface.EnergyElement.Type == Autodesk.Revit.DB.Analysis.gbXMLSurfaceType.ExteriorWall || OpeningElement.EnergySurface.EnergyElement.Type == Autodesk.Revit.DB.Analysis.gbXMLSurfaceType.Roof)
                    {
                        if (element is FamilyInstance)
                        {
                            FamilyInstance fi = element as FamilyInstance;
                            if (fi.Category.Id.IntegerValue == _intCategoryDoors || fi.Category.Id.IntegerValue == _intCategoryWindows)
                            {
                                is_val = GetIs(month, baseElement.Orientation, fi.FacingOrientation, ref inclination);
                                resultType = ResultType.SOL;
                                return is_val;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return 0;
        }


        /// <summary>
        /// Example with month 3 and rows for the orientation at inclinations 30, 60 and 90: a
        /// vertical wall gives inc 90, so the loop passes 60 and interpolates the I03 values
        /// between the rows at 60 and 90. An inc of 45 instead interpolates between the rows at 30
        /// and 60. Any exception returns 0.
        /// </summary>
        private double GetIs(int month, string orientation, Autodesk.Revit.DB.XYZ facingOrientation, ref double inclination)
        {
            try
            {
                double is_val = 0;

                string filterHorizontalInclination = "[" + _field_Orientation + "]='" + _horizontalInclination + "'";

                // 1 caso orientamento orizzontale
                if (orientation == _horizontalOrientation)
                {
                    is_val = GetValue(month, filterHorizontalInclination);
                    return is_val;
                }

                string fieldName = _monthFieldPrefix + string.Format("{0:00}", month);

                // angolo in radianti fra le normali delle superfici delle due facciate
                double rad = new Autodesk.Revit.DB.XYZ(0.0, 0.0, 1.0).AngleTo(facingOrientation);

                // converte da radianti a gradi su unita di riferimento
                double inc = MyUnit.CovertFromAPI(Autodesk.Revit.DB.DisplayUnitType.DUT_DEGREES_AND_MINUTES, rad);
                inclination = inc;
                DataView dataView = GetDataView4Orientation(month, orientation);

                // A single row at 90 is treated as vertical-only: elements whose angle from the up
                // axis is under 60 take the horizontal value, and the rest take that row's value.
                // A single row at any other inclination falls through to the general case.
                if (dataView.Count == 1)
                {
                    double incl_cur = (double)dataView[0][_field_Inclination];

                    if (Math.Abs(90 - incl_cur) < 0.001)
                    {
                        if (Math.Abs(inc) < 60)
                        {
                            is_val = GetValue(month, filterHorizontalInclination);
                            return is_val;
                        }
                        else
                        {
                            return (double)dataView[0][fieldName];
                        }
                    }
                }

                // Rows come sorted by ascending inclination. When inc is at or below the first
                // row's inclination, the first row's inclination and value, the point (0,
                // horizontal value) and inc are passed to InterpolateLinear. Otherwise the loop
                // carries the last row below inc as the lower point and interpolates with the
                // first row at or above inc.
                if (dataView.Count > 0)
                {
                    is_val = (double)dataView[0][fieldName];
                    double incl_pre = (double)dataView[0][_field_Inclination];
                    double is_pre = (double)dataView[0][fieldName];

                    if (inc <= incl_pre)
                    {
                        double is_oiz = GetValue(month, "[" + _field_Orientation + "]='" + _horizontalInclination + "'");
                        is_val = DoubleUtilities.InterpolateLinear(incl_pre, is_pre, 0, is_oiz, inc);
                        return is_val;
                    }
                    else
                    {
                        double incl_cur = (double)dataView[0][_field_Inclination];
                        // If inc exceeds every row's inclination, the loop ends and the last row's
                        // value is returned without interpolation. With a single row the loop does
                        // not run, and that row's value is returned.
                        for (int i = 1; i < dataView.Count; i++)
                        {
                            double incl_us = (double)dataView[i][_field_Inclination];
                            if (inc > incl_us)
                            {
                                is_val = (double)dataView[i][fieldName];
                                is_pre = (double)dataView[i][fieldName];
                                incl_pre = (double)dataView[i][_field_Inclination];
                            }
                            else
                            {
                                double is_us = (double)dataView[i][fieldName];
                                is_val = DoubleUtilities.InterpolateLinear(incl_pre, is_pre, incl_us, is_us, inc);
                                return is_val;
                            }
                        }
                    }

                }
                // When no rows match the orientation, is_val stays 0.
                return is_val;
            }
            catch (Exception e)
            {
            }
            return 0;

        }

        /// <summary>
        /// Returns the month column only when exactly one row matches the filter. No match, several
        /// matches or a cell that is not a double all give 0.
        /// </summary>
        private double GetValue(int month, string rowFilter)
        {
            try
            {
                string fieldName = _monthFieldPrefix + string.Format("{0:00}", month);
                DataView dataView = new DataView(_dataTable, rowFilter, "", DataViewRowState.CurrentRows);
                if (dataView.Count == 1)
                {
                    return (double)dataView[0][fieldName];
                }

            }
            catch (Exception e)
            {
            }
            return 0;
        }

        /// <summary>
        /// Rows are sorted by ascending Inclination, which the interpolation loop relies on. The
        /// orientation is spliced into the quoted filter text as given. If building the view
        /// throws, null is returned; the caller's Count access then throws, and that exception is
        /// caught there, giving 0.
        /// </summary>
        private DataView GetDataView4Orientation(int month, string orientation)
        {
            try
            {
                string rowFilterPrefix = "[" + _field_Orientation + "]='{orientation}'";
                string rowFilter = rowFilterPrefix.Replace("{orientation}", orientation);
                return new DataView(_dataTable, rowFilter, _field_Inclination, DataViewRowState.CurrentRows);
            }
            catch (System.Exception e)
            {
            }

            return null;
        }
    }
}
