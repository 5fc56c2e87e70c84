/*
 * Holds the per-entity switches for sensor threshold events that SensorEvent reads during
 * initialization; the constructor sets the detection and close durations used when a new instance
 * is built.
 */
using System;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Influx.Events;
using FendaVia.Em2s.Extensibility;
using FendaVia.Em2s.Utilities;

namespace FendaVia.Influx.Monitoring.Events
{
	/// <summary>
	/// Sensor events global settings
	/// </summary>
	[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
	[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.SensorEventGlobalSettings))]
	public class SensorEventGlobalSettings : EventGlobalSettingsBase
	{
		/// <inheritdoc />
		public SensorEventGlobalSettings()
		{
			MinimalDetectionDuration = TimeSpan.Zero;
			AutoCloseDuration = TimeSpan.FromHours(1);
		}
	}
}
