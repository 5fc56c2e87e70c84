// Stand-in for the platform: namespaces the regulatory report module imports without using a type of them here. Each
// holds a marker so that the import resolves.
namespace FendaVia.Em2s.Aop { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.TimeSeries.Abstractions { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.DataLogger.Configuration { internal static partial class NamespaceMarker { } }
namespace Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared.WasteWaterTreatmentPlant { internal static partial class NamespaceMarker { } }
