/*
 * Wires the operation indicators into module start-up. The ModuleDependency attribute names
 * InfluxCoreModule as a module this one depends on. On Starting, the module runs the base
 * start-up, takes the indicator manager from the context and registers five indicator factories
 * with it, CollectionSystemIndicators among them.
 */
using Monitoring.Influx;
using FendaVia.Em2s;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Quantities;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Operation;
using FendaVia.Influx.Queries.TimeSeries;
using FendaVia.Influx.Queries.TimeSeries.SubQueries;
using FendaVia.Influx.Spatial;
using FendaVia.Influx.TimeSeries.Descriptors.Business;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configuration.Abstractions;
using Lordetro.Em2s.Application.Configuration.Abstractions.Extensions;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Lordetro.Aquadvanced.Pumping.Server;
using Lordetro.Aquadvanced.Pumping.Server.Models;
using Lordetro.Aquadvanced.Pumping.Server.TimeSeries.Queries;
using Lordetro.Aquadvanced.Pumping.Server.Operations.Queries;
using ElementType = FendaVia.Influx.Operation.ElementType;
using FendaVia.Influx.Operation.InspectionMesures;

namespace FendaVia.Influx.Monitoring.Operations
{
    [ExcludeFromCodeCoverage]
    [ModuleDependency(typeof(InfluxCoreModule))]
    public class MonitoringOperationModule : InfluxModule
    {
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "EM2S set that and never be null")]
        public override void Starting(IExecutionApplicationModuleStartingContext context)
        {
            // The base start-up runs first, before the indicator manager is read from the context.
            base.Starting(context);

            IIndicatorManager indicatorManager = context.GetService<IIndicatorManager>();      
           
            // Each factory is registered as a fresh instance; the first three are the
            // aggregated-by-periods factories for operations, cleaning campaigns and inspections.
            indicatorManager.RegisterFactory(new AggregatedByPeriodsOperationIndicatorFactory());
            indicatorManager.RegisterFactory(new AggregatedByPeriodsCleaningCampaignIndicatorFactory());
            indicatorManager.RegisterFactory(new AggregatedByPeriodsInspectionIndicatorFactory());
            indicatorManager.RegisterFactory(new CollectionSystemIndicators());
            indicatorManager.RegisterFactory(new CollectionSewageSystemIndicators());
        }
    }
}
