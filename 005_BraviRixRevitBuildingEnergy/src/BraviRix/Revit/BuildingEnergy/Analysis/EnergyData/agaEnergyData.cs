using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using BraviRix.ElementUtils;
using BraviRix.Geometry;
using BraviRix.Revit.BuildingEnergy.Analysis.StorageData;
using BraviRix.Revit.UnitUtilities;

namespace BraviRix.Revit.BuildingEnergy.Analysis.EnergyData
{
    /// <summary>
    /// The calculated energy model: the analysed spaces and the building's totals.
    /// </summary>
    public class agaEnergyData : AgregationData
    {
        public List<agaEnergyAnalysisSpace> Spaces = new List<agaEnergyAnalysisSpace>();

        /// <summary>
        /// Adds the room's analytic space with its surfaces and openings. Their names are read as
        /// orientation-room[-room]-exposure-type[-n], each room number holding minusCount dashes.
        /// </summary>
        public void AddSpace(SpatialElement room, EnergyAnalysisSpace eaSpace, int minusCount)
        {
            Document doc = room.Document;
            var space = new agaEnergyAnalysisSpace { SpatialElement = room, EnergyElement = eaSpace };
            foreach (EnergyAnalysisSurface es in eaSpace.GetAnalyticalSurfaces())
            {
                var surface = new agaEnergyAnalysisSurface { EnergyElement = es, EnergySpace = space };
                Fill(surface, doc, room, es.Name, es.CADObjectUniqueId, es.OriginatingElementDescription, es.Height, es.Width, es.GetPolyloop(), minusCount);
                foreach (EnergyAnalysisOpening eo in es.GetAnalyticalOpenings())
                {
                    var opening = new agaEnergyAnalysisOpening { EnergyElement = eo, EnergySurface = surface };
                    Fill(opening, doc, room, eo.Name, eo.CADObjectUniqueId, eo.OriginatingElementDescription, eo.Height, eo.Width, eo.GetPolyloop(), minusCount);
                    surface.Openings.Add(opening);
                }
                surface.AreaNetto = Math.Max(0, surface.AreaBrutto - surface.Openings.Sum(o => o.AreaBrutto));
                space.Surfaces.Add(surface);
            }
            Spaces.Add(space);
        }

        private static void Fill(agaDataBase item, Document doc, SpatialElement room, string name, string uniqueId, string description, double height, double width, Polyloop loop, int minusCount)
        {
            item.Name = name;
            item.Description = description;
            item.OriginatingElement = CollectorUtils.GetElement(doc, uniqueId);
            item.Material = ElementInfoUtils.GetObjectTypeAsElement(item.OriginatingElement)?.Name;
            item.Height = height;
            item.Width = width;
            item.AreaBrutto = loop.ComputeArea();
            item.AreaNetto = item.AreaBrutto;
            item.Perimeter = PolyLoopUtils.GetPerimeter(loop);
            ParseName(item, room.Number, name, minusCount);
        }

        /// <summary>
        /// Splits the name into orientation, the neighbouring room's number, exposure (E, I or U)
        /// and type. Of two room numbers the one other than this room's is the neighbour.
        /// </summary>
        public static void ParseName(agaDataBase item, string number, string name, int minusCount)
        {
            string[] s = (name ?? "").Split('-');
            int width = Math.Max(minusCount, 0) + 1;
            int i = 0;
            Func<string> roomNumber = () =>
            {
                string n = i + width <= s.Length ? string.Join("-", s, i, width) : "";
                i += width;
                return n;
            };
            item.Orientation = s[i++];
            string first = roomNumber();
            string second = "";
            if (i < s.Length && s[i] != "E" && s[i] != "I" && s[i] != "U")
                second = roomNumber();
            item.ToRoom = second == "" ? "" : first != number ? first : second != number ? second : "";
            item.Exposure = i < s.Length ? s[i++] : "";
            item.Type = i < s.Length ? s[i] : "";
        }

        /// <summary>
        /// The rooms and the elements the model was made from, by unique id.
        /// </summary>
        public Dictionary<string, Element> GetElements()
        {
            var elements = new Dictionary<string, Element>();
            foreach (var space in Spaces)
            {
                var items = space.Surfaces.Cast<agaDataBase>().Concat(space.Surfaces.SelectMany(s => s.Openings))
                    .Select(d => d.OriginatingElement).Concat(new Element[] { space.SpatialElement });
                foreach (Element e in items)
                    if (e != null && e.Category != null && !elements.ContainsKey(e.UniqueId))
                        elements.Add(e.UniqueId, e);
            }
            return elements;
        }

        /// <summary>
        /// Clears the results of every space before a run that writes them.
        /// </summary>
        public void SetNullValues()
        {
            foreach (var space in Spaces)
                foreach (var field in typeof(agaEnergyAnalysisSpace).GetFields().Where(f => f.FieldType == typeof(double)))
                    field.SetValue(space, 0.0);
        }

        /// <summary>
        /// The building's totals: energies, area [m2], energies per area, and the same for the
        /// heated spaces.
        /// </summary>
        public void AgregateQ(Document doc)
        {
            Agregate_Qh = Spaces.Sum(s => s.Qh);
            Agregate_Qc = Spaces.Sum(s => s.Qc);
            Agregate_Area = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, Spaces.Sum(s => s.EnergyElement.Area));
            Agregate_Qha = Agregate_Qh / Agregate_Area;
            Agregate_Qca = Agregate_Qc / Agregate_Area;
            var warm = Spaces.Where(s => EnergyCalculator.Get_WarmSpace(s.SpatialElement)).ToList();
            Agregate_AreaU = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, warm.Sum(s => s.EnergyElement.Area));
            Agregate_Qhu = warm.Sum(s => s.Qh) / Agregate_AreaU;
            Agregate_Qcu = warm.Sum(s => s.Qc) / Agregate_AreaU;
        }
    }

    /// <summary>
    /// An analysed space with its surfaces, openings and corners, and its results. Fields, since
    /// the calculation passes them by reference and looks them up by name.
    /// </summary>
    public class agaEnergyAnalysisSpace
    {
        public SpatialElement SpatialElement;
        public EnergyAnalysisSpace EnergyElement;
        public List<agaEnergyAnalysisSurface> Surfaces = new List<agaEnergyAnalysisSurface>();
        public List<agaEnergyAnalysisAdditionalObject> AdditionalObjects;
        public bool IsUnheted;
        /// <summary>
        /// 1 when the space is kept at a constant temperature, so no intermittence reduction applies.
        /// </summary>
        public int aredCalc;

        public double Hel, Hg, Hge, Hgi, Hpsi, Hev, Hin, Hnv, Hde;
        public double P, Pel, Pg, Ppsi, Pev, Pin, Pnv, Pde, Ph, Prh;
        public double Cm, Am, tau, ared, alphaH;
        public double gama, gama_wd, gama_we;
        public double eta_gnH, eta_gnH_wd, eta_gnH_we, eta_gnC, eta_gnC_wd, eta_gnC_we;
        public double Fi_ap, Fi_oc, Fi_gain, Fi_sol, Fi_sop;
        public double Q, Q_wd, Q_we;
        public double Qap, Qap_wd, Qap_we;
        public double Qc, Qc_wd, Qc_we;
        public double Qde, Qde_wd, Qde_we;
        public double Qel, Qel_wd, Qel_we;
        public double Qem, Qem_wd, Qem_we;
        public double Qeq, Qeq_wd, Qeq_we;
        public double Qev, Qev_wd, Qev_we;
        public double Qg, Qg_wd, Qg_we;
        public double Qgain, Qgain_wd, Qgain_we;
        public double Qh, Qh_wd, Qh_we;
        public double Qhw, Qhw_wd, Qhw_we;
        public double Qin, Qin_wd, Qin_we;
        public double Qint, Qint_wd, Qint_we;
        public double Qnv, Qnv_wd, Qnv_we;
        public double Qoc, Qoc_wd, Qoc_we;
        public double Qpsi, Qpsi_wd, Qpsi_we;
        public double Qso, Qso_wd, Qso_we;
        public double Qsol, Qsol_wd, Qsol_we;
        public double Qsop, Qsop_wd, Qsop_we;
        public double Qtr, Qtr_wd, Qtr_we;
        public double Qve, Qve_wd, Qve_we;

        public void AddAdditionalObject(agaEnergyAnalysisAdditionalObject item)
        {
            if (AdditionalObjects == null)
                AdditionalObjects = new List<agaEnergyAnalysisAdditionalObject>();
            AdditionalObjects.Add(item);
        }

        /// <summary>
        /// Transmission heat transfer: through elements, thermal bridges and the ground.
        /// </summary>
        public double GetHtr()
        {
            return Hel + Hpsi + Hg;
        }

        /// <summary>
        /// Ventilation heat transfer: exhaust, infiltration, natural ventilation and ducts.
        /// </summary>
        public double GetHve()
        {
            return Hev + Hin + Hnv + Hde;
        }

        /// <summary>
        /// The air exchange heat transfer of the space in the balance of an unheated space.
        /// </summary>
        public double GetHv()
        {
            return GetHve();
        }

        public double GetFi_gain()
        {
            return Fi_sol + Fi_sop + Fi_ap + Fi_oc;
        }

        public void SetFi_gain()
        {
            Fi_gain = GetFi_gain();
        }

        public void SetQtr()
        {
            Qtr = Qel + Qpsi + Qg;
            Qtr_wd = Qel_wd + Qpsi_wd + Qg_wd;
            Qtr_we = Qel_we + Qpsi_we + Qg_we;
        }

        public void SetQve()
        {
            Qve = Qev + Qin + Qnv + Qde;
            Qve_wd = Qev_wd + Qin_wd + Qnv_wd + Qde_wd;
            Qve_we = Qev_we + Qin_we + Qnv_we + Qde_we;
        }

        public void SetQ()
        {
            Q = Qtr + Qve;
            Q_wd = Qtr_wd + Qve_wd;
            Q_we = Qtr_we + Qve_we;
        }

        public void SetQint()
        {
            Qint = Qap + Qoc;
            Qint_wd = Qap_wd + Qoc_wd;
            Qint_we = Qap_we + Qoc_we;
        }

        public void SetQsol()
        {
            Qsol = Qso + Qsop;
            Qsol_wd = Qso_wd + Qsop_wd;
            Qsol_we = Qso_we + Qsop_we;
        }

        public void SetQgain()
        {
            Qgain = Qint + Qsol;
            Qgain_wd = Qint_wd + Qsol_wd;
            Qgain_we = Qint_we + Qsol_we;
        }

        /// <summary>
        /// Heating need: the losses less the utilised gains, not below zero.
        /// </summary>
        public void SetQh()
        {
            Qh_wd = Math.Max(0, Q_wd - eta_gnH_wd * Qgain_wd);
            Qh_we = Math.Max(0, Q_we - eta_gnH_we * Qgain_we);
            Qh = Math.Max(0, Q - eta_gnH * Qgain);
        }

        /// <summary>
        /// Cooling need: the gains less the utilised losses, not below zero.
        /// </summary>
        public void SetQc()
        {
            Qc_wd = Math.Max(0, Qgain_wd - eta_gnC_wd * Q_wd);
            Qc_we = Math.Max(0, Qgain_we - eta_gnC_we * Q_we);
            Qc = Math.Max(0, Qgain - eta_gnC * Q);
        }
    }
}
