/*
 * Persisted settings entity holding the scheduler for area spillover indicators. The constructor
 * presets it to enabled with a one-day period, and the area spillover auto-configurator copies it
 * into a new model when exactly one such entity exists.
 */
using Influx.Shared.Monitoring.SewageDischarge.Resources;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

[DataContract(Namespace = "http://schemas.fendavia.example/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.AreaSpilloverIndicatorsSettings))]
internal class AreaSpilloverIndicatorsSettings : InfluxSettingsEntity
{
	public AreaSpilloverIndicatorsSettings()
	{
		// Gives new instances a scheduler before any persisted value is applied, so the required
		// property starts non-null.
		InfluxScheduler = new InfluxSchedulerConfiguration
		{
			Enable = true,
			Period = new PeriodSpan(1, PeriodSpanUnit.Day),
		};
	}

	[ConfigurationPersistable]
	[LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.InfluxScheduler))]
	[DataMember]
	[Required]
	public InfluxSchedulerConfiguration InfluxScheduler
	{
		get;
		set;
	}
}
