// Namespaces the calculation's files import whose types this plug-in does not ship.
namespace BraviRix.Revit.Extentions.BuildingEnergyEntities { }
namespace BraviRix.Revit.Extentions.Dialogs { }
namespace BraviRix.Revit.Extentions.Elements.Analysis { }
namespace BraviRix.Revit.Extentions.Energy { }
namespace BraviRix.Revit.Extentions.Wrappers { }
namespace BraviRix.Revit.SP_Updater { }
namespace BraviRix.Revit.Settings { }
