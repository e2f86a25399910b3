// Stand-in for the host (Revit API 2021): the energy analysis model. It is not computed from
// geometry: Create returns the spaces, surfaces and openings that the loaded model file holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public enum EnergyAnalysisSurfaceType { Roof, ExteriorWall, InteriorWall, Underground, InteriorFloor, Shading, Air, SlabOnGrade, Ceiling }
    public enum gbXMLSurfaceType { InteriorWall, ExteriorWall, Roof, InteriorFloor, Shade, UndergroundWall, UndergroundSlab, Ceiling, Air, UndergroundCeiling, RaisedFloor, SlabOnGrade, FreestandingColumn, EmbeddedColumn }
    public enum EnergyAnalysisOpeningType { Door, Window, Skylight, Air }

    public class EnergyAnalysisDetailModelOptions
    {
        public bool SimplifyCurtainSystems { get; set; }
        public bool IncludeShadingSurfaces { get; set; }
    }

    public abstract class EnergyAnalysisElement : Element, IOwnedBy
    {
        public ElementId OwnerId { get; internal set; } = ElementId.InvalidElementId;
        internal XElement Source { get; set; }
    }

    public abstract class EnergyAnalysisBoundary : EnergyAnalysisElement
    {
        internal Polyloop Loop { get; set; }
        public string CADObjectUniqueId { get; internal set; } = "";
        public string OriginatingElementDescription { get; internal set; } = "";
        public double Height { get; internal set; }
        public double Width { get; internal set; }
        public Polyloop GetPolyloop() { return Loop; }
    }

    public class EnergyAnalysisOpening : EnergyAnalysisBoundary
    {
        public EnergyAnalysisOpeningType OpeningType { get; internal set; }
    }

    public class EnergyAnalysisSurface : EnergyAnalysisBoundary
    {
        internal List<EnergyAnalysisOpening> openings = new List<EnergyAnalysisOpening>();
        public EnergyAnalysisSurfaceType SurfaceType { get; internal set; }
        public gbXMLSurfaceType Type { get; internal set; }
        public IList<EnergyAnalysisOpening> GetAnalyticalOpenings() { return openings.ToList(); }
    }

    public class EnergyAnalysisSpace : EnergyAnalysisElement
    {
        internal List<EnergyAnalysisSurface> surfaces = new List<EnergyAnalysisSurface>();
        public string CADObjectUniqueId { get; internal set; } = "";
        public double AnalyticalVolume { get; internal set; }
        public double Area { get; internal set; }
        public IList<EnergyAnalysisSurface> GetAnalyticalSurfaces() { return surfaces.ToList(); }
    }

    public class EnergyAnalysisDetailModel : Element
    {
        private readonly List<EnergyAnalysisSpace> spaces = new List<EnergyAnalysisSpace>();

        public IList<EnergyAnalysisSpace> GetAnalyticalSpaces() { return spaces.ToList(); }

        public static EnergyAnalysisDetailModel GetMainEnergyAnalysisDetailModel(Document doc)
        {
            return doc.Elements.OfType<EnergyAnalysisDetailModel>().FirstOrDefault();
        }

        /// <summary>Builds the analytic model from the model file's energy model, inside a transaction.</summary>
        public static EnergyAnalysisDetailModel Create(Document doc, EnergyAnalysisDetailModelOptions options)
        {
            // This stub ignores the options argument, while Revit reads it when it builds the
            // model, for example to decide whether shading surfaces are included. Here the model
            // always holds just what the model file lists.
            doc.CheckModifiable();
            var existing = GetMainEnergyAnalysisDetailModel(doc);
            if (existing != null) doc.Delete(existing.Id);
            var model = doc.Add(new EnergyAnalysisDetailModel { Name = "Energy Analysis Model" });
            if (doc.EnergyModelSource == null) return model;
            foreach (XElement s in doc.EnergyModelSource.Elements("Space"))
            {
                var room = doc.GetElement(new ElementId((int)s.Attribute("room")));
                var space = doc.Add(new EnergyAnalysisSpace
                {
                    Name = (string)s.Attribute("name") ?? room?.Name,
                    OwnerId = model.Id,
                    CADObjectUniqueId = room?.UniqueId ?? "",
                    AnalyticalVolume = UnitUtils.ConvertToInternalUnits(ModelFile.Number(s, "volume"), DisplayUnitType.DUT_CUBIC_METERS),
                    Area = UnitUtils.ConvertToInternalUnits(ModelFile.Number(s, "area"), DisplayUnitType.DUT_SQUARE_METERS),
                });
                model.spaces.Add(space);
                foreach (XElement f in s.Elements("Surface"))
                {
                    var surface = Boundary(doc, new EnergyAnalysisSurface(), f, space.Id);
                    surface.SurfaceType = (EnergyAnalysisSurfaceType)Enum.Parse(typeof(EnergyAnalysisSurfaceType), (string)f.Attribute("type"));
                    surface.Type = (gbXMLSurfaceType)Enum.Parse(typeof(gbXMLSurfaceType), (string)f.Attribute("gbxml") ?? surface.SurfaceType.ToString());
                    space.surfaces.Add(surface);
                    foreach (XElement o in f.Elements("Opening"))
                    {
                        var opening = Boundary(doc, new EnergyAnalysisOpening(), o, surface.Id);
                        opening.OpeningType = (EnergyAnalysisOpeningType)Enum.Parse(typeof(EnergyAnalysisOpeningType), (string)o.Attribute("type"));
                        surface.openings.Add(opening);
                    }
                }
            }
            return model;
        }

        private static T Boundary<T>(Document doc, T boundary, XElement node, ElementId owner) where T : EnergyAnalysisBoundary
        {
            boundary.Name = (string)node.Attribute("name");
            boundary.OwnerId = owner;
            boundary.Source = node;
            var origin = node.Attribute("element") == null ? null : doc.GetElement(new ElementId((int)node.Attribute("element")));
            boundary.CADObjectUniqueId = origin?.UniqueId ?? "";
            boundary.OriginatingElementDescription = origin == null ? "" : origin.Category?.Name + " : " + origin.Name;
            boundary.Loop = new Polyloop(node.Elements("Point").Select(p => ModelFile.Point(p)));
            boundary.Height = UnitUtils.ConvertToInternalUnits(ModelFile.Number(node, "height"), DisplayUnitType.DUT_METERS);
            boundary.Width = UnitUtils.ConvertToInternalUnits(ModelFile.Number(node, "width"), DisplayUnitType.DUT_METERS);
            return doc.Add(boundary);
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        /// <summary>The energy model of the model file, from which the analytic model is created.</summary>
        internal XElement EnergyModelSource { get; set; }
    }

    public static partial class ModelFile
    {
        static partial void ReadEnergyModel(Document document, XElement node)
        {
            document.EnergyModelSource = node;
        }
    }
}
