using System;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Monitoring.Events;

namespace FendaVia.Influx.Monitoring;

/// <summary>
/// Base of the alarm settings: whether the alarms are computed, how long a detection must last before an event
/// opens, and how long without detection closes it. Usable as a global setting and as a setting attached to areas
/// or sensors; by default the alarms are off (a setting turns them on), open on the first detection and close at once.
/// </summary>
[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
public abstract class EventGlobalSettingsBase : InfluxSettingItem
{
    protected EventGlobalSettingsBase()
    {
        this.EnableEventComputation = false;
        this.MinimalDetectionDuration = TimeSpan.Zero;
        this.AutoCloseDuration = TimeSpan.Zero;
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.EnableEventComputation))]
    public bool EnableEventComputation { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [PositiveTimeSpan(AllowZero = true)]
    [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.MinimalDetectionDuration))]
    public TimeSpan MinimalDetectionDuration { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [PositiveTimeSpan(AllowZero = true)]
    [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.AutoCloseDuration))]
    public TimeSpan AutoCloseDuration { get; set; }
}
