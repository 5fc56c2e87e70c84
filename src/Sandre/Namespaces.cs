// Namespaces of the project that Sandre files import: they hold no type the Sandre files use.
namespace FendaVia.Influx.Monitoring.Dto.Load { }
namespace FendaVia.Influx.Monitoring.AlarmRulesCompute { }
