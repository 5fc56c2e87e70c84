// Stand-in for the platform: namespaces the monitoring module's alarms, composers and compute methods import without
// using a type of them. Each holds a marker so that the import resolves.
namespace FendaVia.Em2s.Communications { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Core.Common { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Extensibility { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Utilities { internal static partial class NamespaceMarker { } }
namespace FendaVia.TimeSeries { internal static partial class NamespaceMarker { } }
namespace Influx.AspNetCore { internal static partial class NamespaceMarker { } }
namespace Influx.AspNetCore.Core.HelpersClient { internal static partial class NamespaceMarker { } }
namespace Influx.AspNetCore.Runtime { internal static partial class NamespaceMarker { } }
