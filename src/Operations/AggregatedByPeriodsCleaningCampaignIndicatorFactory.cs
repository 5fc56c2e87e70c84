/*
 * Registers three area-keyed table indicators for cleaning campaigns: the number of cleaning
 * operations, their total length and the number of cleaning interventions. Each indicator pairs an
 * identifier, a display name and a computation delegate from AreaIndicatorsComputation, and the
 * indicator manager is the only state the method touches. The first two take their display names
 * from OperationResources, while the third uses its identifier string as its display name.
 */
using System;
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
    /// Agregador por áreas de las operaciones de limpieza
    /// </summary>
    internal class AggregatedByPeriodsCleaningCampaignIndicatorFactory : AggregatedByPeriodsOperationIndicatorFactory, IIndicatorFactory
    {
        /// <summary>
        /// Both arguments are checked before anything is registered, so a null argument is caught
        /// before the manager holds any of the three indicators; the service provider is only
        /// checked here, never read.
        /// </summary>
        public override void Build(IIndicatorManager indicatorManager, IServiceProvider serviceProvider)
        {
            // This check comes first because every later step calls Register on this manager.
            ValidationHelper.IsNotNull(indicatorManager);
            ValidationHelper.IsNotNull(serviceProvider);

            // Indicador de número de limpiezas realizadas por áreas
            indicatorManager.Register(TableIndicator.Create<IArea>(
                    "CleaningCampaign",
                    LocalizableString.FromResource(() => OperationResources.CleaningCampaign),
                    AreaIndicatorsComputation.ComputeCleanSumAggregationOperationsByArea));

            // Total longitud de limpiezas por áreas
            indicatorManager.Register(TableIndicator.Create<IArea>(
                    "CleaningCampaignLength",
                    LocalizableString.FromResource(() => OperationResources.CleaningCampaignLength),
                    AreaIndicatorsComputation.ComputeCleanSumAggregationOperationsLengthByArea));

            // Indicador número de intervenciones de limpieza realizadas por áreas
            indicatorManager.Register(TableIndicator.Create<IArea>(
                    "InterventionCleaningCampaign",
                    LocalizableString.FromString("InterventionCleaningCampaign"),
                    AreaIndicatorsComputation.ComputeCleanSumAggregationInterventionsByArea));
        }
    }
}
