// Namespaces the part analyzer imports whose types this plug-in does not ship.
namespace BraviRix.ElementUtils.ElementUtilityMethods { }
namespace BraviRix.GeometryAnalyzer.ValueObjects { }
