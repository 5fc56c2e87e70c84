// Stand-in for the platform: namespaces the modules import without using a type of them here. Each holds a marker
// so that the import resolves.
namespace FendaVia.Influx.Configuration { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Extensions.Structures { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Instrumentation { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Module { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Sewerage.Entities { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Core { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Configuration { internal static partial class NamespaceMarker { } }
namespace Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared { internal static partial class NamespaceMarker { } }
namespace Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Water.Entities { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Application.Configurator { internal static partial class NamespaceMarker { } }
