// Namespaces the calculation's files import whose types this plug-in does not ship.
namespace BraviRix.Utilities.MessageViewer { }
