/*
 * Holds the settings object for blockage events, defaulting both the minimal detection duration
 * and the auto-close duration to three hours; ObstructionEvent reads them through the default
 * hierarchy.
 */
using System;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Influx.Monitoring.General;

namespace FendaVia.Influx.Monitoring.Obstruction
{
    [DataContract(Namespace = "http://schemas.fendavia.example/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(ObstructionResourcesUI), nameof(ObstructionResourcesUI.BlockageEventGlobalSettings))]
    public class ObstructionEventGlobalSettings : EventGlobalSettingsBase
    {
        public ObstructionEventGlobalSettings()
        {
            MinimalDetectionDuration = TimeSpan.FromHours(3);
            AutoCloseDuration = TimeSpan.FromHours(3);
        }
    }
}
