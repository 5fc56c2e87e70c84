/*
 * A pollutant-level regulatory entity attached to a FlowMeter. It takes its volume and weather
 * series from the RegulatoryFlowmeter mapped to its parent. Dependency initialization and
 * simulation initialization each look that flowmeter up through a mapping with the regulatory tag
 * and cache it in a field. The overridden series properties read that field, so one of those steps
 * must run first. Either step throws NotSupportedException when no mapping exists.
 */
namespace FendaVia.Influx.Monitoring.RegulatoryReport;

using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.RegulatoryPollutantOverflow))]
public class RegulatoryPollutantFlowmeter : RegulatoryPollutantAttachedEntity<FlowMeter>
{
    /// <summary>
    /// Null until an initialization step sets it. The properties below use !, so reading them
    /// earlier throws NullReferenceException.
    /// </summary>
    private RegulatoryFlowmeter? regulatoryFlowMeter;

    public override ScalarTimeSeries RegulatoryDryWeatherVolumeTimeSeries => this.regulatoryFlowMeter!.DryWeatherVolumeTimeSeries;

    public override ScalarTimeSeries RegulatoryWetWeatherVolumeTimeSeries => this.regulatoryFlowMeter!.WetWeatherVolumeTimeSeries;

    public override ScalarTimeSeries RegulatoryVolumeTimeSeries => this.regulatoryFlowMeter!.VolumeTimeSeries;

    public override ScalarTimeSeries WeatherSeries => this.regulatoryFlowMeter!.WeatherContextTimeSeries;

    /// <summary>
    /// The tag is compared with == to the tagRegex argument, as plain text. SingleOrDefault returns
    /// null when nothing matches and throws if two mappings share the tag and this Id.
    /// </summary>
    protected override AttachedEntityMapping? GetSpecificPollutantMapping(IEnumerable<IEntityBase> entities, string tagRegex, Guid id)
    {
        return entities
            .OfType<AttachedEntityMapping<RegulatoryPollutantFlowmeter>>()
            .SingleOrDefault(mapping => mapping.Tag == tagRegex && mapping.AttachedEntityId == this.Id);
    }

    protected override void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesDependencies dependencies)
    {
        var mapping = this.GetMapping(entities);

        if (mapping == null)
        {
            throw new NotSupportedException($"No attached entity was found for entity \"{this.Name}\" and tag \"{RegulatorEntityExtension.RegulatoryTag}\"");
        }

        // The field is assigned before the base call, so the series properties already resolve if
        // the base reads them.
        this.regulatoryFlowMeter = mapping.Entity;
        base.OnInitializeDependencies(entities, dependencies);
    }

    protected override void OnInitializeSimulation(SimulationInitializationContext context)
    {
        // Here the base runs first, and the lookup uses the simulation's entity store.
        base.OnInitializeSimulation(context);
        var mapping = this.GetMapping(context.EntityStore.Entities);

        if (mapping == null)
        {
            throw new NotSupportedException($"No attached entity was found for entity \"{this.Name}\" and tag \"{RegulatorEntityExtension.RegulatoryTag}\"");
        }

        this.regulatoryFlowMeter = mapping.Entity;
    }

    protected override void OnValidate(IObjectValidationContext context)
    {
        base.OnValidate(context);
    }

    /// <summary>
    /// Matches mappings owned by this entity's Parent, the flowmeter this pollutant is attached to,
    /// not by this entity. SingleOrDefault throws on duplicate tagged mappings.
    /// </summary>
    private AttachedEntityMapping<RegulatoryFlowmeter>? GetMapping(IEnumerable<EntityBase> entities)
    {
        return entities.OfType<AttachedEntityMapping<RegulatoryFlowmeter>>()
                    .SingleOrDefault(mapping => mapping.OwnerEntity == this.Parent && mapping.Tag == RegulatorEntityExtension.RegulatoryTag);
    }
}
