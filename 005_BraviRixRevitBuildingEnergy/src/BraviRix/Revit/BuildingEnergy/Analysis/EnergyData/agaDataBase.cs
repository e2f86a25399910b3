using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;

namespace BraviRix.Revit.BuildingEnergy.Analysis.EnergyData
{
    /// <summary>
    /// An element of the calculated energy model: a surface, an opening or an additional object
    /// (a corner) of a space. Fields, since the calculation passes them by reference. Lengths and
    /// areas are in internal units; H are heat transfer coefficients [W/K], P heat flows [W],
    /// Fi heat flows of gains [W] and Q monthly energies [kWh], each also for working days (_wd)
    /// and weekends (_we).
    /// </summary>
    public abstract class agaDataBase
    {
        public string Name;
        public string Description;
        /// <summary>
        /// Orientation code from the analytic name: N, NE, E... for walls, T top, B bottom.
        /// </summary>
        public string Orientation;
        /// <summary>
        /// E exterior, U underground, I interior.
        /// </summary>
        public string Exposure;
        /// <summary>
        /// W wall, F floor, R roof, C corner, or the opening's code.
        /// </summary>
        public string Type;
        public string Material;
        /// <summary>
        /// Number of the room on the other side, from the analytic name; empty for outside.
        /// </summary>
        public string ToRoom;
        public SpatialElement ToRoomSpatialElement;
        /// <summary>
        /// The model element the analytic element was made from.
        /// </summary>
        public Element OriginatingElement;

        public double Height, Width, AreaBrutto, AreaNetto, Perimeter;
        public double U, dt, dw, P, k, ka, Is, Cm, Am;
        public double Hel, Hpsi, Hg, Hge, Hgi, Pel, Ppsi, Pg;
        public double Fi_sol, Fi_sop, Fi_gain;
        public double Qso, Qso_wd, Qso_we;
        public double Qgain, Qgain_wd, Qgain_we;
        public double Qel, Qel_wd, Qel_we;
        public double Qpsi, Qpsi_wd, Qpsi_we;
        public double Qg, Qg_wd, Qg_we;

        /// <summary>
        /// The element's gain flow: solar gains through glazing and opaque parts.
        /// </summary>
        public void SetFi_gain()
        {
            Fi_gain = Fi_sol + Fi_sop;
        }

        /// <summary>
        /// The element's gains: its solar energy.
        /// </summary>
        public void SetQgain()
        {
            Qgain = Qso;
            Qgain_wd = Qso_wd;
            Qgain_we = Qso_we;
        }
    }

    public class agaEnergyAnalysisSurface : agaDataBase
    {
        public EnergyAnalysisSurface EnergyElement;
        public agaEnergyAnalysisSpace EnergySpace;
        public List<agaEnergyAnalysisOpening> Openings = new List<agaEnergyAnalysisOpening>();
    }

    public class agaEnergyAnalysisOpening : agaDataBase
    {
        public EnergyAnalysisOpening EnergyElement;

        /// <summary>
        /// The surface the opening lies in.
        /// </summary>
        public agaEnergyAnalysisSurface EnergySurface;
    }

    public enum EnergyAnalysisAdditionalObjectTypeEnum
    {
        Corner
    }

    /// <summary>
    /// An object of a space that the analytic model has no element for; a corner is made of its
    /// edge and the two surfaces that meet there.
    /// </summary>
    public class agaEnergyAnalysisAdditionalObject : agaDataBase
    {
        public agaEnergyAnalysisAdditionalObject(SpatialElement room, List<object> objects, EnergyAnalysisAdditionalObjectTypeEnum type)
        {
            Room = room;
            Objects = objects;
            AdditionalObjectType = type;
            if (type == EnergyAnalysisAdditionalObjectTypeEnum.Corner)
                OriginatingElement = (objects[1] as agaEnergyAnalysisSurface)?.OriginatingElement;
        }

        public SpatialElement Room;
        public List<object> Objects;
        public EnergyAnalysisAdditionalObjectTypeEnum AdditionalObjectType;
    }
}
