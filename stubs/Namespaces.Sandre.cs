// Stand-in for the platform: namespaces the Sandre files import without using a type of them. Each holds a marker so
// that the import resolves.
namespace FendaVia.Em2s.Core.Common.Aquadvanced.Infrastructure.Sandre { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Alarms { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Entities.TimeSeries { internal static partial class NamespaceMarker { } }
