// Stand-in for the platform: namespaces the sewage discharge and treatment plant modules import without using a type
// of them. Each holds a marker so that the import resolves.
namespace FendaVia.Em2s.Runtime.Abstractions { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.AutoConfigurators { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.CalculationDefinitions { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Web.Rpc.Indicators { internal static partial class NamespaceMarker { } }
namespace Influx.Shared.Monitoring.SewageDischarge.Resources { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Application.TimeSeries { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Configuration.Services.Editor { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Configuration.Services.Icons { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Configuration.Services.Rendering { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.EntityManagement { internal static partial class NamespaceMarker { } }
