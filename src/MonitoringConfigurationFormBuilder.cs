/*
 * Declares which properties of six monitoring settings types appear on configuration forms,
 * through the fluent metadata service. The types are pump event settings, global event settings,
 * flow-and-volume time series, the external flow type, and the static and dynamic
 * between-conditions.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.Events;
using Lordetro.Em2s.Configuration.Services;

namespace FendaVia.Influx.Monitoring;

[ExcludeFromCodeCoverage]
public class MonitoringConfigurationFormBuilder : IFormMetadataBuilder
{
    public void Configure(IFormMetadataService metadataService)
    {
        // Rejects a null service before any type is registered.
        ValidationHelper.IsNotNull(metadataService);

        metadataService.ForType<PumpEventSettings>(AllFieldsBehavior.Required)
            .Show(e => e.EnableEventComputation)
            .Show(e => e.ExpectedDailyStart)
            .Show(e => e.ExpectedDailyFunctioningTimeInHours)
            .Show(e => e.NominalFlowRange);

        metadataService.ForType<EventGlobalSettingsBase>(AllFieldsBehavior.Required)
            .ShowReadOnly(e => e.Name)
            .Show(e => e.EnableEventComputation)
            .Show(e => e.MinimalDetectionDuration)
            .Show(e => e.AutoCloseDuration);

        metadataService.ForType<FlowAndVolumesBase>(AllFieldsBehavior.Required)
            .Show(e => e.FlowTimeSeries)
            .Show(e => e.HourlyVolumeTimeSeries)
            .Show(e => e.DailyVolumeTimeSeries);
        
        metadataService.ForType<ExternalFlowAndVolumes>(AllFieldsBehavior.Required)
            .Show(e => e.FlowAndVolumesType);

        // The two between-condition types are registered without AllFieldsBehavior.Required,
        // unlike the four types above.
        metadataService.ForType<PumpEventStaticConditionBetween>()
            .Show(e => e.Minimum)
            .Show(e => e.Maximum);
        
        metadataService.ForType<PumpEventDynamicConditionBetween>()
            .Show(e => e.MinimumTimeSeries)
            .Show(e => e.MaximumTimeSeries);
    }
}
