// Namespaces the calculation's files import whose types this plug-in does not ship.
namespace BraviRix.Extentions { }
namespace BraviRix.Global { }
namespace BraviRix.GlobalConstants { }
namespace BraviRix.GlobalConstants.Common { }
namespace BraviRix.GlobalConstants.EnergyAnalysisSettings { }
namespace BraviRix.UI { }
namespace BraviRix.Xl { }
namespace BraviRix.Revit.BuildingEnergy.Resources { }
namespace BraviRix.Revit.BuildingEnergy.RevitConversion { }
namespace BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.EnergyModel { }
namespace BraviRix.Revit.BuildingEnergy.Analysis.EnergyData.EnergyModelConstruction { }
