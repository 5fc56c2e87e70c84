/*
 * Registers editor form metadata for three sewage discharge entity types, deciding which
 * properties appear, which are read-only and how the model's computation switches are grouped.
 * Configure rejects a null metadata service, then describes each type through its own fluent chain
 * started by ForType. The chains are independent of each other, but inside the area spillover
 * model chain every BeginGroup must be closed by a matching EndGroup.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.Editor;
using Lordetro.Em2s.Configuration.Services.Rendering;
using FendaVia.Influx.Monitoring.SewageDischarge.Entities;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    public class SewageDischargeConfigurationFormBuilder : IFormMetadataBuilder
    {
        public void Configure(IFormMetadataService metadataService)
        {
            metadataService.IsNotNull();

            // Both settings types keep their name read-only, so only the flag or scheduler beside
            // it can be edited.
            metadataService.ForType<SpilloverIndicatorsSettings>()
                .ShowReadOnly(e => e.Name)
                .Show(e => e.UseVirtualWeirForAreaIndicators);

            metadataService.ForType<AreaSpilloverIndicatorsSettings>()
                .ShowReadOnly(e => e.Name)
                .Show(e => e.InfluxScheduler);
            
            // The outer group holds three inner groups, one each for sewer network, storm water
            // and water resource. Each pairs a flow-and-volume switch with its model-only variant,
            // and the last EndGroup closes the outer group.
            metadataService.ForType<AreaSpilloverModel>()
                .Show(e => e.InfluxScheduler)
                .Show(e => e.ForecastHorizon)
                .BeginGroup(LocalizableString.FromFormatCurrentCulture(SewageDischargeResources.AreaSpilloverModelComputationSettings))
                    .BeginGroup(LocalizableString.FromFormatCurrentCulture(SewageDischargeResources.AreaSpilloverModelSewerNetworkComputationSettings))
                        .Show(e => e.SewerNetworkFlowAndVolumeComputationEnabled)
                        .Show(e => e.SewerNetworkModelOnlyFlowAndVolumeComputationEnabled)
                    .EndGroup()
                    .BeginGroup(LocalizableString.FromFormatCurrentCulture(SewageDischargeResources.AreaSpilloverModelStormWaterComputationSettings))
                        .Show(e => e.StormWaterFlowAndVolumeComputationEnabled)
                        .Show(e => e.StormWaterModelOnlyFlowAndVolumeComputationEnabled)
                    .EndGroup()
                    .BeginGroup(LocalizableString.FromFormatCurrentCulture(SewageDischargeResources.AreaSpilloverModelWaterResourceComputationSettings))
                        .Show(e => e.WaterResourceFlowAndVolumeComputationEnabled)
                        .Show(e => e.WaterResourceModelOnlyFlowAndVolumeComputationEnabled)
                    .EndGroup()
                    .EndGroup();
        }
    }
}
