/*
 * Declares the serializable settings type for the flooding event; it adds no members to its base
 * class.
 */
namespace FendaVia.Influx.Monitoring.Events;

using Em2s;
using System.Runtime.Serialization;

[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.FloodingEventSettings))]
[DataContract(Namespace = "http://schemas.fendavia.example/influx/1.0.0/monitoring")]
public class FloodingEventSettings : EventGlobalSettingsBase
{
}
