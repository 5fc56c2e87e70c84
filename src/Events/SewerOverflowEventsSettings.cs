using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Influx.Events;
using FendaVia.Em2s.Extensibility;
using FendaVia.Em2s.Utilities;

namespace FendaVia.Influx.Monitoring.Events
{
	/// <summary>
	/// Sewer overflow events settings
	/// </summary>
	[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
	[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.SewerOverflowEventsSettings))]
	public class SewerOverflowEventsSettings : EventGlobalSettingsBase
	{
	}
}
