/*
 * Registers three area-keyed table indicators for inspections: the number of inspection
 * operations, their total length and the number of inspection interventions. Each indicator joins
 * an identifier, a display name and a computation delegate from AreaIndicatorsComputation, and the
 * indicator manager is the only state the method touches. The first two names come from
 * OperationResources, while the third uses its identifier string as its display name.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using FendaVia.Em2s;
using FendaVia.Em2s.ServiceModel.Publication;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.Operation;
using IServiceProvider = FendaVia.Em2s.IServiceProvider;

namespace FendaVia.Influx.Monitoring.Operations
{
    /// <summary>
    /// Agregador por áreas de las operaciones de inspección
    /// </summary>
    internal class AggregatedByPeriodsInspectionIndicatorFactory : AggregatedByPeriodsOperationIndicatorFactory, IIndicatorFactory
    {
        /// <summary>
        /// The arguments are checked before any registration, so no indicator is added when either
        /// argument is null; the service provider is checked but never used afterwards.
        /// </summary>
        public override void Build(IIndicatorManager indicatorManager, IServiceProvider serviceProvider)
        {
            // This check must come first because all three Register calls go through this manager.
            ValidationHelper.IsNotNull(indicatorManager);
            ValidationHelper.IsNotNull(serviceProvider);

            // Indicador de número de inspecciones realizadas por áreas
            indicatorManager.Register(TableIndicator.Create<IArea>(
                    "Inspection",
                    LocalizableString.FromResource(()=>OperationResources.Inspection),
                    AreaIndicatorsComputation.ComputeInspectSumAggregationOperationsByArea));

            // Total longitud de inspecciones por áreas
            indicatorManager.Register(TableIndicator.Create<IArea>(
                    "InspectionnLength",
                    LocalizableString.FromResource(() => OperationResources.InspectionLength),
                    AreaIndicatorsComputation.ComputeInspectSumAggregationOperationsLengthByArea));

            // Indicador número de intervenciones de inspección realizadas por áreas
            indicatorManager.Register(TableIndicator.Create<IArea>(
                    "InterventionInspection",
                    LocalizableString.FromString("InterventionInspection"),
                    AreaIndicatorsComputation.ComputeInspectSumAggregationInterventionsByArea));
        }
    }
}
