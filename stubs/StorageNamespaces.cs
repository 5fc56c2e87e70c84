// Stand-in for the platform: namespaces the storage module imports without using a type of them here. Each holds a
// marker so that the import resolves.
namespace FendaVia.Molecules { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Core.Common { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Entities { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.UnitsOfMeasure { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.AutoConfigurators { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Application.Modules.Monitoring { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Application.TimeSeries { internal static partial class NamespaceMarker { } }
