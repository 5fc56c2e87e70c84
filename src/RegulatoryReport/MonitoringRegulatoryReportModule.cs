/*
 * Plugs the regulatory report feature into the Influx host. At start it registers composers for
 * treatment plants and sewer overflows on the client service. At initialization it registers the
 * regulatory entity types, attached mappings and configurator builders, then adds a publication
 * configurator. That configurator adds nine time series properties to the published "Weirs" type.
 * Each property is resolved when read, from the regulatory entity attached to the weir.
 */
namespace FendaVia.Influx.Monitoring.RegulatoryReport;

using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.ServiceModel.Publication.Fluent;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Module;
using FendaVia.Influx.PublicationService;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Application.Publication;
using System.Diagnostics.CodeAnalysis;
using static FendaVia.Influx.Client.ClientServiceExtensions;

[ModuleDependency(typeof(InfluxCoreModule))]
[ExcludeFromCodeCoverage]
public class MonitoringRegulatoryReportModule : InfluxModule
{
    public override void Starting(IExecutionApplicationModuleStartingContext context)
    {
        base.Starting(context);
        // The client service is resolved from the start context and both composers are registered
        // in one chained call: WasteWaterTreatmentPlantEntityExtensions for plants and
        // OverflowEntityExtensions for SewerOverflowBase.
        context.GetService<Client.IClientService>()
            .RegisterComposer<WasteWaterTreatmentPlant>(new WasteWaterTreatmentPlantEntityExtensions())
            .RegisterComposer<SewerOverflowBase>(new OverflowEntityExtensions());
    }

    protected override void OnInitialize(RuntimeInitializationContext context)
    {
        base.OnInitialize(context);

        context.Features.Configurator(
            options =>
            {
                // Every object entity type in the assembly holding SewageSystem is registered in
                // one step, so new entity types there need no line of their own.
                options.RegisterObjectEntitiesFromAssembly(typeof(SewageSystem).Assembly);

                // Adds the regulatory properties as an attached property of CollectionSewageSystem
                // instead of a separate entity.
                options.RegisterAttachedProperty<CollectionSewageSystem, Entities.CollectionSewageSystemRegulatoryProperties>();


                /////////////////ENTITES
                //register attached entity mapping to regulatory entities
                options.RegisterObject(typeof(AttachedEntityMapping<RegulatoryPollutantWasteWaterTreatmentPlant>));
                options.RegisterObject(typeof(AttachedEntityMapping<RegulatoryPollutantEfficiencyWasteWaterTreatmentPlant>));
                options.RegisterObject(typeof(AttachedEntityMapping<RegulatoryWasteWaterTreatmentPlant>));
                options.RegisterObject(typeof(AttachedEntityMapping<RegulatoryOverflow>));
                options.RegisterObject(typeof(AttachedEntityMapping<RegulatoryPollutantOverflow>));
                // Both flowmeter mapping types are needed by RegulatoryPollutantFlowmeter. It
                // finds its parent's flowmeter through AttachedEntityMapping<RegulatoryFlowmeter>
                // and its pollutant-specific mapping through
                // AttachedEntityMapping<RegulatoryPollutantFlowmeter>.
                options.RegisterObject(typeof(AttachedEntityMapping<RegulatoryFlowmeter>));
                options.RegisterObject(typeof(AttachedEntityMapping<RegulatoryPollutantFlowmeter>));

                // The form metadata builder and tree builder give the configurator the forms and
                // tree for the regulatory report settings.
                options.RegisterConfiguratorFormMetadataBuilder<RegulatoryReportConfigurationFormBuilder>();
                options.RegisterConfiguratorTreeBuilder<RegulatoryReportConfigurationTreeBuilder>();
            })
            .Publication(options =>
            {
                // Hooks in the configurator class below, whose Configure runs when the publication
                // web service is built.
                options.AddPublicationServiceConfigurator<MonitoringRegulatoryEntitiesApiConfigurator>();
            });
    }
}

/// <summary>
/// Adds the regulatory overflow series to the published web service as extra properties on the
/// existing Weir type.
/// </summary>
[ExcludeFromCodeCoverage]
public class MonitoringRegulatoryEntitiesApiConfigurator : IPublicationWebServiceConfigurator
{
    //sewer overflow base properties
    private const string DryWeatherOverflowDurationPropertyName = "DryWeatherOverflowDuration";
    /// <summary>
    /// These strings become property names on the published Weirs type, so renaming one changes
    /// what clients must request.
    /// </summary>
    private const string DryWeatherOverflowVolumePropertyName = "DryWeatherOverflowVolume";
    private const string IsDryWeatherOverflowDayPropertyName = "IsDryWeatherOverflowDay";
    private const string IsOverflowDayPropertyName = "IsOverflowDay";
    private const string IsWetWeatherOverflowDayPropertyName = "IsWetWeatherOverflowDay";
    private const string WetWeatherOverflowDurationPropertyName = "WetWeatherOverflowDuration";
    private const string WetWeatherOverflowVolumePropertyName = "WetWeatherOverflowVolume";
    private const string OverflowVolumePropertyName = "OverflowVolume";
    private const string OverflowDurationPropertyName = "OverflowDuration";

    public void Configure(IPublicationWebServiceBuilderContext context)
    {
        this.ConfigureSewerOverflowBase(context);
    }

    private void ConfigureSewerOverflowBase(IPublicationWebServiceBuilderContext context)
    {
        // Only the store is captured. Each lambda reads entityStore.Entities when it runs, so it
        // sees the current entities rather than a copy taken here.
        var entityStore = context.GetService<IEntityStore>();

        // The published type is built from Weir under the name "Weirs", so these properties appear
        // only on weirs.
        var entitySewerOverflowBase = context.WebService.TypeFrom<Weir>("Weirs");

        // GetRegulatoryEntity looks up the regulatory entity attached to the weir. With ?. a weir
        // without one yields a null series instead of throwing.
        entitySewerOverflowBase
            .Property(OverflowVolumePropertyName)
            .BindToTimeSeries(al => al.GetRegulatoryEntity(entityStore.Entities)?.OverflowVolumeTimeSeries);

        entitySewerOverflowBase
            .Property(OverflowDurationPropertyName)
            .BindToTimeSeries(al => al.GetRegulatoryEntity(entityStore.Entities)?.OverflowDurationTimeSeries);

        entitySewerOverflowBase
            .Property(DryWeatherOverflowDurationPropertyName)
            .BindToTimeSeries(al => al.GetRegulatoryEntity(entityStore.Entities)?.DryWeatherOverflowDurationTimeSeries);

        entitySewerOverflowBase
            .Property(DryWeatherOverflowVolumePropertyName)
            .BindToTimeSeries(al => al.GetRegulatoryEntity(entityStore.Entities)?.DryWeatherOverflowVolumeTimeSeries);

        entitySewerOverflowBase
            .Property(WetWeatherOverflowDurationPropertyName)
            .BindToTimeSeries(al => al.GetRegulatoryEntity(entityStore.Entities)?.WetWeatherOverflowDurationTimeSeries);

        entitySewerOverflowBase
            .Property(WetWeatherOverflowVolumePropertyName)
            .BindToTimeSeries(al => al.GetRegulatoryEntity(entityStore.Entities)?.WetWeatherOverflowVolumeTimeSeries);

        // The three day-flag series are bound the same way as the volume and duration series
        // above.
        entitySewerOverflowBase
            .Property(IsDryWeatherOverflowDayPropertyName)
            .BindToTimeSeries(al => al.GetRegulatoryEntity(entityStore.Entities)?.IsDryWeatherOverflowDayTimeSeries);

        entitySewerOverflowBase
            .Property(IsOverflowDayPropertyName)
            .BindToTimeSeries(al => al.GetRegulatoryEntity(entityStore.Entities)?.IsOverflowDayTimeSeries);

        entitySewerOverflowBase
            .Property(IsWetWeatherOverflowDayPropertyName)
            .BindToTimeSeries(al => al.GetRegulatoryEntity(entityStore.Entities)?.IsWetWeatherOverflowDayTimeSeries);
    }
}
