// Stand-in for the platform: namespaces the Operations module imports without using a type of them here. Each holds
// a marker so that the import resolves.
namespace FendaVia.Em2s.Core.Std { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Entities { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Extensions { internal static partial class NamespaceMarker { } }
namespace FendaVia.Em2s.Quantities { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Communication { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Dashboard { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Operation.InspectionMesures { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.Queries.TimeSeries.SubQueries { internal static partial class NamespaceMarker { } }
namespace FendaVia.Influx.TimeSeries.Descriptors.Business { internal static partial class NamespaceMarker { } }
namespace Lordetro.Aquadvanced.Pumping.Server.Models { internal static partial class NamespaceMarker { } }
namespace Lordetro.Aquadvanced.Pumping.Server.Operations.Queries { internal static partial class NamespaceMarker { } }
namespace Lordetro.Aquadvanced.Pumping.Server.TimeSeries.Queries { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Application.Configuration.Abstractions.Extensions { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.Application.Gis.Monitoring { internal static partial class NamespaceMarker { } }
namespace Monitoring.Influx { internal static partial class NamespaceMarker { } }
