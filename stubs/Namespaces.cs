// Stand-in for the platform: namespaces the modules import without using a type of them here. Each holds a marker
// so that the import resolves.
namespace FendaVia.Influx.Configuration { internal static class NamespaceMarker { } }
namespace FendaVia.Influx.Extensions.Structures { internal static class NamespaceMarker { } }
namespace FendaVia.Influx.Instrumentation { internal static class NamespaceMarker { } }
namespace FendaVia.Influx.Module { internal static class NamespaceMarker { } }
namespace FendaVia.Influx.Sewerage.Entities { internal static class NamespaceMarker { } }
namespace FendaVia.Em2s.Core { internal static class NamespaceMarker { } }
namespace FendaVia.Em2s.Configuration { internal static class NamespaceMarker { } }
namespace Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared { internal static class NamespaceMarker { } }
namespace Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Water.Entities { internal static class NamespaceMarker { } }
namespace Lordetro.Em2s.Application.Configurator { internal static class NamespaceMarker { } }
