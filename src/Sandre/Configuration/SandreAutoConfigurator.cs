/*
 * Finds every Weir among the context's entities, creates or refreshes its structure-events time
 * series, and reports each entity back to the context through UpdateEntity.
 */
using FendaVia.Influx.Entities;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Monitoring.General;

namespace FendaVia.Influx.Monitoring.Sandre.Configuration;

public sealed class SandreAutoConfigurator : IConfigurationVersionAutoConfigurator
{
    public void Configure(IAutoConfigurationVersionContext context)
    {
        IEnumerable<Weir> weirs = context.Entities.OfType<Weir>();
        RegisterAttachedSeries(context, weirs);
    }

    private void RegisterAttachedSeries(IAutoConfigurationVersionContext context, IEnumerable<SewerOverflowBase> entities)
    {
        foreach (var entity in entities)
        {
            entity.CreateOrUpdateStructureEventsTimeSeries();
            // Called after the series change so the context records the modified entity.
            context.UpdateEntity(entity);
        }
    }
}
