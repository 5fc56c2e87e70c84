// Stand-in for the platform: namespaces the ECP files import without using a type of them here.
namespace FendaVia.Influx.Indicators.Components { internal static partial class NamespaceMarker { } }
namespace Lordetro.Em2s.ServiceModel.Publication { internal static partial class NamespaceMarker { } }
