// Stand-in for the platform: namespaces the Obstruction module imports without using a type of them here. Each holds
// a marker so that the import resolves.
namespace FendaVia.Em2s.Tagging { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.AutoConfigurators { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Application.TimeSeries { internal static partial class NamespaceMarker { } }
namespace Influx.Monitoring.Obstruction { internal static partial class NamespaceMarker { } }
