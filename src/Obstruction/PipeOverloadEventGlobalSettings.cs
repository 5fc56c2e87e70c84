/*
 * Holds the global settings for pipe overload event detection. They are serialized as a data
 * contract and shown under a localized display name.
 */
using System;
using FendaVia.Influx.Monitoring;

namespace FendaVia.Influx.Monitoring.Obstruction
{
	/// <summary>
	/// Params de configuration de détection des Surverses 
	/// </summary>
	[FendaVia.Em2s.LocalizableDisplayName(typeof(ObstructionResourcesUI), nameof(ObstructionResourcesUI.PipeOverloadEventGlobalSettings))]
	[System.Runtime.Serialization.DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
	public class PipeOverloadEventGlobalSettings : FendaVia.Influx.Monitoring.EventGlobalSettingsBase
	{
        public PipeOverloadEventGlobalSettings()
        {
	        // Both durations default to three hours for new instances.
	        this.MinimalDetectionDuration = TimeSpan.FromHours(3);
	        this.AutoCloseDuration = TimeSpan.FromHours( 3 );
        }
    }
}
