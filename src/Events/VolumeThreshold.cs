namespace FendaVia.Influx.Monitoring.Events;

using Em2s;
using FendaVia.Influx.Entities;
using System.Runtime.Serialization;

/// <summary>
/// A threshold on the volume of a retention or storage tank. It is a sensor threshold, so in a
/// tank's volume thresholds the volume alarm checks it like any other: its level rates the event.
/// </summary>
[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.VolumeThreshold))]
[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
public class VolumeThreshold : SensorThreshold
{
}
