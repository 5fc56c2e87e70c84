/*
 * Computes area-level indicators for entities that carry a SteadyFlowAreaProperties attachment,
 * each public method picking one kind of time series from the attachment's SteadyFlowDiagModelAdd
 * and SteadyFlowDiagModelSub lists. Every computation first goes through
 * CheckContextAndGetAttachedProperty, which rejects an inverted interval or a missing attachment.
 * It then registers the chosen series on a scalar or instant indicator context builder, sets the
 * samples, series and, for instant variants, results computers, and passes the built context to a
 * computer resolved from context.ServiceProvider. Scalar variants return the computer's sample
 * sequence untouched, while instant variants await one result and wrap it in a DoubleNamedValue.
 * Shared volume wiring lives in the two RegisterVolumeComputation helpers and ratio wiring in
 * ComputeProducedVolumeRatio, while the valid-period ratio is counted locally from per-interval
 * validity flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using Lordetro.Em2s.ServiceModel.Publication;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.ECP
{
    /// <summary>
    /// Contains helpers for computation of common indicators on networks and networks group.
    /// </summary>
    public static class AreaIndicatorsComputation
    {
        /// <summary>
        /// Panel name of 'AreaMinimumFlow' indicator
        /// </summary>
        public const string AreaMinimumFlow = "AreaMinimumFlow";

        /// <summary>
        /// Panel name for 'AreaInstantMinimumFlow' indicator
        /// </summary>
        public const string AreaInstantMinimumFlow = "AreaInstantMinimumFlow";

        /// <summary>
        /// Panel name of 'AreaTotalVolume' indicator
        /// </summary>
        public const string AreaTotalVolume = "AreaTotalVolume";

        /// <summary>
        /// Panel name of 'AreaInstantTotalVolume' indicator
        /// </summary>
        public const string AreaInstantTotalVolume = "AreaInstantTotalVolume";

        /// <summary>
        /// Panel name for 'AreaProducedVolume' indicator
        /// </summary>
        public const string AreaProducedVolume = "AreaProducedVolume";

        /// <summary>
        /// Panel name of 'AreaInstantProducedVolume' indicator
        /// </summary>
        public const string AreaInstantProducedVolume = "AreaInstantProducedVolume";

        /// <summary>
        /// Panel name of 'AreaECPVolume' indicator
        /// </summary>
        public const string AreaECPVolume = "AreaECPVolume";

        /// <summary>
        /// Panel name of 'AreaECPVolumesValidationStatus' indicator.
        /// </summary>
        public const string AreaECPVolumesValidationStatus = "AreaECPVolumesValidationStatus";

        /// <summary>
        /// Panel name of 'AreaInstantECPVolume' indicator
        /// </summary>
        public const string AreaInstantECPVolume = "AreaInstantECPVolume";

        /// <summary>
        /// Panel name for 'AreaWasteWaterVolume' indicator
        /// </summary>
        public const string AreaWasteWaterVolume = "AreaWasteWaterVolume";

        /// <summary>
        /// Panel name of 'AreaInstantWasteWaterVolume' indicator
        /// </summary>
        public const string AreaInstantWasteWaterVolume = "AreaInstantWasteWaterVolume";

        /// <summary>
        /// Panel name of 'AreaECPMVolume' indicator
        /// </summary>
        public const string AreaECPMVolume = "AreaECPMVolume";

        /// <summary>
        /// Panel name of 'AreaInstantECPMVolume' indicator
        /// </summary>
        public const string AreaInstantECPMVolume = "AreaInstantECPMVolume";

        /// <summary>
        /// Panel name of 'ValidTotalVolumeRatio' indicator
        /// </summary>
        public const string ValidTotalVolumeRatio = "ValidTotalVolumeRatio";

        /// <summary>
        /// Panel name of 'ParasiticClearWaterVolumeRatio' indicator
        /// </summary>
        public const string ParasiticClearWaterVolumeRatio = "ParasiticClearWaterVolumeRatio";

        /// <summary>
        /// Panel name of 'WasteWaterVolumeRatio' indicator
        /// </summary>
        public const string WasteWaterVolumeRatio = "WasteWaterVolumeRatio";

        /// <summary>
        /// Panel name of 'MeteoricClearWaterVolumeRatio' indicator
        /// </summary>
        public const string MeteoricClearWaterVolumeRatio = "MeteoricClearWaterVolumeRatio";

        /// <summary>
        /// Panel name of 'TheoreticalPopulationEquivalent' indicator
        /// </summary>
        public const string TheoreticalPopulationEquivalent = "TheoreticalPopulationEquivalent";

        /// <summary>
        /// Panel name of 'CollectionSystemLinearInfiltrationFactor' indicator
        /// </summary>
        public const string LinearInfiltrationFactor = "CollectionSystemLinearInfiltrationFactor";

        /// <summary>
        /// Panel name of 'CollectionSewageSystemHourlyRainOverVolume' indicator.
        /// </summary>
        public const string CollectionSewageSystemHourlyRainOverVolume = nameof(CollectionSewageSystemHourlyRainOverVolume);

        /// <summary>
        /// Scalar minimum-flow indicator built from the nightly flow series of both model lists.
        /// Unlike the volume indicators, it builds its context inline and does not call
        /// ShouldBePositive. It sets Minimum as the samples computer and
        /// AreaIndicatorsComputeFlowMethods as the series computer. The computer's task is returned
        /// without being awaited, so a failure inside ComputeAsync reaches the caller only when the
        /// caller awaits.
        /// </summary>
        public static Task<IEnumerable<DataSample<double>>> ComputeAreaMinimumFlow<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            // Arguments are checked before CheckContextAndGetAttachedProperty, which reads
            // context.StartTime and the instance's attachments without null checks of its own.
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            // Throws InvalidOperationException when StartTime is later than EndTime or the entity
            // has no SteadyFlowAreaProperties attached; an equal start and end passes.
            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            // One nightly flow series per add model, projected in list order; the sub models get
            // the same projection below.
            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.NightlyFlowTimeSeries;  //Expected Nightly flow
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.NightlyFlowTimeSeries;  //Expected Nightly flow

            // The registered list holds every add series followed by every sub series, so the
            // computer sees all of them as inputs.
            var timeSeriesList = new List<ScalarTimeSeries>();
            timeSeriesList.AddRange(addprs);
            timeSeriesList.AddRange(subprs);

            // The series computer receives the add and sub sets as separate arguments, so it, not
            // the merged list, knows which series belongs to which side.
            var computeFlowMethods = new AreaIndicatorsComputeFlowMethods(addprs, subprs);

            // The builder steps set, in order, the input series, the samples computer (Minimum)
            // and the series computer; nothing is computed until ComputeAsync.
            var indicatorContext = ScalarIndicatorContextBuilder.Create(context)
                                                                .RegisterTimeSeries(timeSeriesList.ToArray())
                                                                .UseSamplesComputer(AggregationFunction.Minimum)
                                                                .UseSeriesComputer(computeFlowMethods)
                                                                .BuildIndicatorContext();

            // The computer is resolved on every call from the context's service provider, so the
            // host's registration decides which implementation runs.
            var computer = context.ServiceProvider
                                  .GetService<IScalarIndicatorComputer>();

            return computer.ComputeAsync(indicatorContext);
        }

        /// <summary>
        /// Instant variant of the minimum flow. It uses the same nightly flow series and series
        /// computer and also sets Minimum as the results computer, which reduces the per-period
        /// values to one. With that computer, per-period values of 3.2, 2.8 and 4.0 give 2.8, which
        /// is wrapped as a flow value.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaInstantMinimumFlow<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.NightlyFlowTimeSeries;  //Expected Nightly flow
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.NightlyFlowTimeSeries;  //Expected Nightly flow

            var timeSeriesList = new List<ScalarTimeSeries>();
            timeSeriesList.AddRange(addprs);
            timeSeriesList.AddRange(subprs);

            var computeFlowMethods = new AreaIndicatorsComputeFlowMethods(addprs, subprs);

            // Here the results computer is added after the series computer; the scalar variant
            // above has no results step, which is why it returns per-period samples instead of one
            // value.
            var indicatorContext = InstantIndicatorContextBuilder.Create(context)
                                                                 .RegisterTimeSeries(timeSeriesList.ToArray())
                                                                 .UseSamplesComputer(AggregationFunction.Minimum)
                                                                 .UseSeriesComputer(computeFlowMethods)
                                                                 .UseResultsComputer(AggregationFunction.Minimum)
                                                                 .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IInstantIndicatorComputer>();

            // Awaited here because the raw result still has to be wrapped in a named value before
            // it is returned.
            var result = await computer.ComputeAsync(indicatorContext);

            // The single named value is turned into a one-item sequence to match the return type
            // that all instant indicators share.
            return DoubleNamedValue.Create(IndicatorResources.MinimumFlow, result, StandardQuantities.Flow).AsEnumerable();
        }

        /// <summary>
        /// Scalar produced volume, computed from the TotalVolumeTimeSeries of both model lists. It
        /// goes through the shared scalar volume builder, which calls ShouldBePositive, sets Sum as
        /// the samples computer and sets the add/sub flow-methods series computer. The builder is
        /// built directly, since scalar results need no results computer.
        /// </summary>
        public static Task<IEnumerable<DataSample<double>>> ComputeAreaProducedVolume<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.TotalVolumeTimeSeries;  //Produced volume
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.TotalVolumeTimeSeries;  //Produced volume

            // The helper returns an unbuilt builder, so BuildIndicatorContext must still be called
            // here before the context can be computed.
            var indicatorContext = RegisterVolumeComputationScalarIndicatorContext(context, addprs, subprs)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IScalarIndicatorComputer>();

            return computer.ComputeAsync(indicatorContext);
        }

        /// <summary>
        /// Instant produced volume. It uses the same series and shared volume wiring as the scalar
        /// variant, with Sum as the results computer. For example, per-period values of 120, 80 and
        /// 100 would give one value of 300, reported as a volume.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaInstantProducedVolume<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.TotalVolumeTimeSeries;  //Produced volume
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.TotalVolumeTimeSeries;  //Produced volume

            // The results computer has to be added before BuildIndicatorContext; the instant
            // helper leaves it unset so that each caller can choose its own.
            var indicatorContext = RegisterVolumeComputationInstantIndicatorContext(context, addprs, subprs)
                                                                .UseResultsComputer(AggregationFunction.Sum)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IInstantIndicatorComputer>();

            var result = await computer.ComputeAsync(indicatorContext);

            return DoubleNamedValue.Create(IndicatorResources.ProducedVolume, result, StandardQuantities.Volume).AsEnumerable();
        }

        /// <summary>
        /// Scalar ECP volume, computed from the SteadyVolumeTimeSeries of both model lists through
        /// the same shared scalar volume wiring as the produced volume.
        /// </summary>
        public static Task<IEnumerable<DataSample<double>>> ComputeAreaECPVolume<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.SteadyVolumeTimeSeries;  //ECP volume
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.SteadyVolumeTimeSeries;  //ECP volume

            var indicatorContext = RegisterVolumeComputationScalarIndicatorContext(context, addprs, subprs)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IScalarIndicatorComputer>();

            return computer.ComputeAsync(indicatorContext);
        }

        /// <summary>
        /// Scalar validation status of ECP volumes. An AreaIndicatorComputeECPVolumesValidity built
        /// over the attachment supplies both the registered series, through GetAllSeries, and the
        /// series computer. The builder calls ShouldBePositive and sets Sum as the samples
        /// computer. The computed samples are then rewritten by DuplicateWithValidState before they
        /// reach the caller.
        /// </summary>
        public static Task<IEnumerable<DataSample<double>>> ComputeAreaECPVolumesValidationStatusAsync<T>(T instance, IIndicatorComputeContext context) where T : class, IEntityBase, IArea
        {
            // One validity object serves as both the series source and the series computer, so the
            // registered series and the series it combines come from the same attachment.
            var securityValidity = new AreaIndicatorComputeECPVolumesValidity(CheckContextAndGetAttachedProperty(instance, context));

            // Are ECP volumes computation of ahead AND subtract elements, check: values should be positive.
            var indicatorContext = ScalarIndicatorContextBuilder.Create(context)
                                                                .RegisterTimeSeries(securityValidity.GetAllSeries().ToArray())
                                                                .ShouldBePositive()
                                                                .UseSamplesComputer(AggregationFunction.Sum)
                                                                .UseSeriesComputer(securityValidity)
                                                                .BuildIndicatorContext();

            // Resolved the same way as in every other scalar indicator here.
            var computer = context.ServiceProvider.GetService<IScalarIndicatorComputer>();

            // ContinueWith runs once the compute task ends in any state; when it has failed,
            // task.Result rethrows the failure wrapped in an AggregateException.
            // DuplicateWithValidState is an iterator, so the samples are copied only when the
            // caller enumerates the result.
            return computer.ComputeAsync(indicatorContext).ContinueWith(task => DuplicateWithValidState(task.Result));
        }

        /// <summary>
        /// Instant validation status. It uses the same validity object, positivity check and Sum
        /// samples computer as the scalar variant, with Minimum as the results computer so that the
        /// lowest per-period value is kept. The result is reported with the State quantity, unlike
        /// the volume indicators.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaInstantECPVolumesValidationStatusAsync<T>(T instance, IIndicatorComputeContext context) where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            // The attachment check runs here after the explicit argument checks, in the same order
            // as the other instant indicators.
            var securityValidity = new AreaIndicatorComputeECPVolumesValidity(CheckContextAndGetAttachedProperty(instance, context));

            var indicatorContext = InstantIndicatorContextBuilder.Create(context)
                                        .RegisterTimeSeries(securityValidity.GetAllSeries().ToArray())
                                        .ShouldBePositive()
                                        .UseSamplesComputer(AggregationFunction.Sum)
                                        .UseSeriesComputer(securityValidity)
                                        .UseResultsComputer(AggregationFunction.Minimum)
                                        .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IInstantIndicatorComputer>();

            var result = await computer.ComputeAsync(indicatorContext);

            return DoubleNamedValue.Create(IndicatorResources.ECPVolumesValidationStatus, result, StandardQuantities.State).AsEnumerable();
        }

        /// <summary>
        /// Instant ECP volume: SteadyVolumeTimeSeries of both model lists through the shared
        /// instant volume wiring, with the per-period values totalled by a Sum results computer.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaInstantECPVolume<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.SteadyVolumeTimeSeries;  //ECP volume
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.SteadyVolumeTimeSeries;  //ECP volume

            // Unlike the ratio indicators that also read SteadyVolumeTimeSeries, this sums the
            // volumes themselves and does not divide by the produced volume.
            var indicatorContext = RegisterVolumeComputationInstantIndicatorContext(context, addprs, subprs)
                                                                .UseResultsComputer(AggregationFunction.Sum)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IInstantIndicatorComputer>();

            var result = await computer.ComputeAsync(indicatorContext);

            return DoubleNamedValue.Create(IndicatorResources.ECPVolume, result, StandardQuantities.Volume).AsEnumerable();
        }

        /// <summary>
        /// Scalar waste-water volume: WasteWaterVolumeTimeSeries of both model lists through the
        /// shared scalar volume wiring.
        /// </summary>
        public static Task<IEnumerable<DataSample<double>>> ComputeAreaWasteWaterVolume<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.WasteWaterVolumeTimeSeries;  //Waste water volume
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.WasteWaterVolumeTimeSeries;  //Waste water volume

            var indicatorContext = RegisterVolumeComputationScalarIndicatorContext(context, addprs, subprs)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IScalarIndicatorComputer>();

            return computer.ComputeAsync(indicatorContext);
        }

        /// <summary>
        /// Instant waste-water volume: the same series totalled across periods by a Sum results
        /// computer and reported as a volume.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaInstantWasteWaterVolume<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.WasteWaterVolumeTimeSeries;  //Waste water volume
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.WasteWaterVolumeTimeSeries;  //Waste water volume

            var indicatorContext = RegisterVolumeComputationInstantIndicatorContext(context, addprs, subprs)
                                                                .UseResultsComputer(AggregationFunction.Sum)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IInstantIndicatorComputer>();

            var result = await computer.ComputeAsync(indicatorContext);

            return DoubleNamedValue.Create(IndicatorResources.WasteWaterVolume, result, StandardQuantities.Volume).AsEnumerable();
        }

        /// <summary>
        /// Scalar ECPM volume, computed from the RainVolumeTimeSeries of both model lists; the same
        /// rain series feed the meteoric clear water ratio.
        /// </summary>
        public static Task<IEnumerable<DataSample<double>>> ComputeAreaECPMVolume<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.RainVolumeTimeSeries;  //ECPM volume
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.RainVolumeTimeSeries;  //ECPM volume

            var indicatorContext = RegisterVolumeComputationScalarIndicatorContext(context, addprs, subprs)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IScalarIndicatorComputer>();

            return computer.ComputeAsync(indicatorContext);
        }

        /// <summary>
        /// Instant ECPM volume: the rain volume series summed over periods and reported as a
        /// volume.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaInstantECPMVolume<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.RainVolumeTimeSeries;  //ECPM volume
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.RainVolumeTimeSeries;  //ECPM volume

            var indicatorContext = RegisterVolumeComputationInstantIndicatorContext(context, addprs, subprs)
                                                                .UseResultsComputer(AggregationFunction.Sum)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IInstantIndicatorComputer>();

            var result = await computer.ComputeAsync(indicatorContext);

            return DoubleNamedValue.Create(IndicatorResources.ECPMVolume, result, StandardQuantities.Volume).AsEnumerable();
        }

        /// <summary>
        /// Parasitic clear water ratio, computed from the ECP volume series
        /// (SteadyVolumeTimeSeries) as the part and the produced volume series
        /// (TotalVolumeTimeSeries) as the reference. Both come from the add and sub lists and are
        /// passed to ComputeProducedVolumeRatio, and the averaged result is reported as a ratio.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeParasiticClearWaterVolumeRatio<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> inputPrs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                     select m.SteadyVolumeTimeSeries;  //ECP volume
            IEnumerable<ScalarTimeSeries> outputPrs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                      select m.SteadyVolumeTimeSeries;  //ECP volume

            IEnumerable<ScalarTimeSeries> inputTotalVolumePrs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                                select m.TotalVolumeTimeSeries; //Produced volume
            IEnumerable<ScalarTimeSeries> outputTotalVolumePrs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                                 select m.TotalVolumeTimeSeries; //Produced volume

            // The arguments go in the helper's parameter order: part add, part sub, total add,
            // total sub; swapping any pair would change which volume is divided by which.
            var result = await ComputeProducedVolumeRatio(context, inputPrs, outputPrs, inputTotalVolumePrs, outputTotalVolumePrs);

            return DoubleNamedValue.Create(IndicatorResources.ParasiticClearWaterVolumeRatio, result, StandardQuantities.Ratio).AsEnumerable();
        }

        /// <summary>
        /// Waste-water ratio: the same ratio wiring with WasteWaterVolumeTimeSeries as the part
        /// volume and TotalVolumeTimeSeries as the reference.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeWasteWaterVolumeRatio<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> inputPrs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                     select m.WasteWaterVolumeTimeSeries;  //Waste water volume
            IEnumerable<ScalarTimeSeries> outputPrs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                      select m.WasteWaterVolumeTimeSeries;  //Waste water volume

            IEnumerable<ScalarTimeSeries> inputTotalVolumePrs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                                select m.TotalVolumeTimeSeries; //Produced volume
            IEnumerable<ScalarTimeSeries> outputTotalVolumePrs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                                 select m.TotalVolumeTimeSeries; //Produced volume

            // The call shape is identical to the parasitic ratio; only the part series differ.
            var result = await ComputeProducedVolumeRatio(context, inputPrs, outputPrs, inputTotalVolumePrs, outputTotalVolumePrs);

            return DoubleNamedValue.Create(IndicatorResources.WasteWaterVolumeRatio, result, StandardQuantities.Ratio).AsEnumerable();
        }

        /// <summary>
        /// Meteoric clear water ratio: the same ratio wiring with RainVolumeTimeSeries as the part
        /// volume and TotalVolumeTimeSeries as the reference.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeMeteoricClearWaterVolumeRatio<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> inputPrs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                     select m.RainVolumeTimeSeries;  //Meteoric clear water volume
            IEnumerable<ScalarTimeSeries> outputPrs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                      select m.RainVolumeTimeSeries;  //Meteoric clear water volume

            IEnumerable<ScalarTimeSeries> inputTotalVolumePrs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                                select m.TotalVolumeTimeSeries; //Produced volume
            IEnumerable<ScalarTimeSeries> outputTotalVolumePrs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                                 select m.TotalVolumeTimeSeries; //Produced volume

            var result = await ComputeProducedVolumeRatio(context, inputPrs, outputPrs, inputTotalVolumePrs, outputTotalVolumePrs);

            return DoubleNamedValue.Create(IndicatorResources.MeteoricClearWaterVolumeRatio, result, StandardQuantities.Ratio).AsEnumerable();
        }

        /// <summary>
        /// Linear infiltration factor. It reads the network length from the concrete entity and
        /// delegates to the private overload, which works on the ECP volume series.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaLinearInfiltrationFactor<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            double linearNetwork = 0.0;

            // The pattern match accepts CollectionSystem and any type derived from it; a
            // NetworkLength of null counts as 0.0.
            if (instance is CollectionSystem cs)
            {
                linearNetwork = cs.NetworkLength ?? 0.0;
            }
            else if (instance is CollectionSewageSystem)
            {
                // The cast goes through object because C# does not allow a direct cast from the
                // type parameter T to an unrelated class type. Any area type matching neither
                // branch keeps linearNetwork at 0.0 and is still computed.
                linearNetwork = ((CollectionSewageSystem)(object)instance).NetworkLength ?? 0.0;
            }

            // The attachment found above is passed on, so the overload does not check the context
            // or look up the attachment again.
            return await ComputeAreaLinearInfiltrationFactor(attachedProperty, linearNetwork, context);
        }

        /// <summary>
        /// Builds the instant context for the ECP volumes of both model lists, using the shared
        /// volume wiring. A custom results computer receives the day intervals of the window and
        /// the network length, and the result is reported without a quantity.
        /// </summary>
        private static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaLinearInfiltrationFactor(SteadyFlowAreaProperties attachedProperty, double linearNetwork, IIndicatorComputeContext context)
        {
            // The window from StartTime to EndTime is split into one-day steps for the results
            // computer.
            var dayIntervals = DateTimeExtensions.GetIntervals(context.StartTime, context.EndTime, TimeSpan.FromDays(1));

            IEnumerable<ScalarTimeSeries> inputPrs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                     select m.SteadyVolumeTimeSeries;  //ECP volume
            IEnumerable<ScalarTimeSeries> outputPrs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                      select m.SteadyVolumeTimeSeries;  //ECP volume

            // This results computer takes the place of a plain aggregation function; the
            // per-period ECP volumes it receives come from the shared flow-methods series
            // computer.
            var computer = new AreaIndicatorComputeAreaLinearInfiltrationFactor(dayIntervals, linearNetwork);
            var context2 = RegisterVolumeComputationInstantIndicatorContext(context, inputPrs, outputPrs)
                                            .UseResultsComputer(computer)
                                            .BuildIndicatorContext();

            var result = await context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(context2);

            // No quantity argument is passed here, unlike the volume and ratio indicators.
            return DoubleNamedValue.Create(IndicatorResources.LinearInfiltrationFactor, result).AsEnumerable();
        }

        /// <summary>
        /// Theoretical population equivalent. It reads TheoreticalRejectionPerCapita from the
        /// concrete entity and then runs the waste-water volumes of both model lists through the
        /// shared instant volume wiring. A custom results computer receives the day intervals and
        /// that per-capita value.
        /// </summary>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaInstantTheoreticalPopulationEquivalent<T>(T instance, IIndicatorComputeContext context) where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            double theoreticalRejectionPerCapita = 0.0;

            // Exact type comparison: a type derived from either supported class falls to the
            // throwing branch, unlike the is-check in the linear infiltration factor.
            if (instance.GetType() == typeof(CollectionSystem))
            {
                theoreticalRejectionPerCapita = ((CollectionSystem)(object)instance).TheoreticalRejectionPerCapita;
            }
            else if (instance.GetType() == typeof(CollectionSewageSystem))
            {
                theoreticalRejectionPerCapita = ((CollectionSewageSystem)(object)instance).TheoreticalRejectionPerCapita;
            }
            else
            {
                // This check runs before CheckContextAndGetAttachedProperty, so an unsupported
                // type is reported even when the interval or the attachment is also wrong.
                throw new InvalidOperationException($"Not supported Area type {instance.GetType()}.");
            }

            // The one-day intervals of the window, used by the results computer with the
            // per-capita value.
            var dayIntervals = DateTimeExtensions.GetIntervals(context.StartTime, context.EndTime, TimeSpan.FromDays(1));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> inputPrs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                     select m.WasteWaterVolumeTimeSeries;  //Waste water volume
            IEnumerable<ScalarTimeSeries> outputPrs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                      select m.WasteWaterVolumeTimeSeries;  //Waste water volume

            // Takes the place of a plain results aggregation; it gets the per-period waste-water
            // volumes produced by the shared series computer.
            var computer = new AreaIndicatorComputeAreaInstantTheoreticalPopulationEquivalent(dayIntervals, theoreticalRejectionPerCapita);
            var context2 = RegisterVolumeComputationInstantIndicatorContext(context, inputPrs, outputPrs)
                                            .UseResultsComputer(computer)
                                            .BuildIndicatorContext();

            var result = await context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(context2);

            // Like the linear infiltration factor, this value is created without a quantity.
            return DoubleNamedValue.Create(IndicatorResources.TheoreticalPopulationEquivalent, result).AsEnumerable();
        }

        /// <summary>
        /// Computes the 'ValidTotalVolumeRatio' indicator value.
        /// </summary>
        /// <remarks>
        /// This indicator is defined as the ratio of valid periods over all periods of the networks volumes.
        /// </remarks>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeValidTotalVolumeRatio<T>(T instance, IIndicatorComputeContext context)
            where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            // Four groups are collected: waste-water volumes of add and sub, then ECP volumes of
            // add and sub. A period counts as valid only when every collected series is valid
            // there, so adding series can only keep or lower the ratio.
            List<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries>();
            timeSeries.AddRange(from m in attachedProperty.SteadyFlowDiagModelAdd
                                select m.WasteWaterVolumeTimeSeries);
            timeSeries.AddRange(from m in attachedProperty.SteadyFlowDiagModelSub
                                select m.WasteWaterVolumeTimeSeries);

            timeSeries.AddRange(from m in attachedProperty.SteadyFlowDiagModelAdd
                                select m.SteadyVolumeTimeSeries);
            timeSeries.AddRange(from m in attachedProperty.SteadyFlowDiagModelSub
                                select m.SteadyVolumeTimeSeries);

            // The ratio is counted locally from per-interval flags rather than by a resolved
            // indicator computer.
            var result = await BuildValidTotalVolumeRatio(context, timeSeries);

            return DoubleNamedValue.Create(IndicatorResources.ValidTotalVolumeRatio, result, StandardQuantities.Ratio).AsEnumerable();
        }

        /// <summary>
        /// Computes the 'AreaTotalVolume' indicator value.
        /// </summary>
        internal static Task<IEnumerable<DataSample<double>>> ComputeAreaTotalVolume<T>(T instance, IIndicatorComputeContext context) where T : class, IEntityBase, IArea
        {
            // Sums only the TotalVolumeTimeSeries of the add list, and the sub list is not read at
            // all. Sum is set as both the samples and the series computer, and unlike the shared
            // volume wiring no positivity check is set.
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            var timeSeries = from m in attachedProperty.SteadyFlowDiagModelAdd
                             select m.TotalVolumeTimeSeries;

            // Sum as the series computer adds the add series together, where the other volume
            // indicators use the add/sub flow-methods computer.
            var indicatorContext = ScalarIndicatorContextBuilder.Create(context)
                                                                .RegisterTimeSeries(timeSeries.ToArray())
                                                                .UseSamplesComputer(AggregationFunction.Sum)
                                                                .UseSeriesComputer(AggregationFunction.Sum)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IScalarIndicatorComputer>();

            return computer.ComputeAsync(indicatorContext);
        }

        /// <summary>
        /// Computes the 'AreaInstantTotalVolume' indicator value.
        /// </summary>
        /// <exception cref="InvalidOperationException">When there is no attached SteadyFlowProperty</exception>
        internal static async Task<IEnumerable<DoubleNamedValue>> ComputeAreaInstantTotalVolume<T>(T instance, IIndicatorComputeContext context) where T : class, IEntityBase, IArea
        {
            // Instant total volume: the same add-only series with Sum at every stage, including
            // the results computer, reported as a volume.
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            var timeSeries = from m in attachedProperty.SteadyFlowDiagModelAdd
                             select m.TotalVolumeTimeSeries;

            var indicatorContext = InstantIndicatorContextBuilder.Create(context)
                                                                 .RegisterTimeSeries(timeSeries.ToArray())
                                                                 .UseSamplesComputer(AggregationFunction.Sum)
                                                                 .UseSeriesComputer(AggregationFunction.Sum)
                                                                 .UseResultsComputer(AggregationFunction.Sum)
                                                                 .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IInstantIndicatorComputer>();

            var result = await computer.ComputeAsync(indicatorContext);

            return DoubleNamedValue.Create(IndicatorResources.TotalVolume, result, StandardQuantities.Volume).AsEnumerable();
        }

        /// <summary>
        /// Guard shared by every computation in this class. It checks the interval first, so an
        /// inverted window fails even on an entity without an attachment, and it returns the
        /// non-null SteadyFlowAreaProperties that callers read their series from.
        /// </summary>
        internal static SteadyFlowAreaProperties CheckContextAndGetAttachedProperty(IArea instance, IIndicatorComputeContext context)
        {
            if (context.StartTime > context.EndTime)
            {
                throw new InvalidOperationException($"Invalid interval [start: {context.StartTime}, end: {context.EndTime}].");
            }

            // Looks up the attachment by its type; the null check below is what callers rely on
            // when they read the model lists without checks.
            var attachedProperty = instance.GetAttachedProperty<SteadyFlowAreaProperties>();

            if (attachedProperty == null)
            {
                throw new InvalidOperationException($"No SteadyFlow property attached to the curent entity {instance.Id}.");
            }

            return attachedProperty;
        }

        /// <summary>
        /// Scalar hourly rain-over-volume, computed from the HourlyRainOverVolumeTimeSeries of both
        /// model lists. It builds its context inline, with the same steps as
        /// RegisterVolumeComputationScalarIndicatorContext: positivity check, Sum samples computer
        /// and the flow-methods series computer.
        /// </summary>
        internal static Task<IEnumerable<DataSample<double>>> ComputeHourlyRainOverVolume<T>(T instance, IIndicatorComputeContext context) where T : class, IEntityBase, IArea
        {
            ValidationHelper.IsNotNull(instance, nameof(instance));
            ValidationHelper.IsNotNull(context, nameof(context));

            var attachedProperty = CheckContextAndGetAttachedProperty(instance, context);

            IEnumerable<ScalarTimeSeries> addprs = from m in attachedProperty.SteadyFlowDiagModelAdd
                                                   select m.HourlyRainOverVolumeTimeSeries;  //Hourly rain over volume
            IEnumerable<ScalarTimeSeries> subprs = from m in attachedProperty.SteadyFlowDiagModelSub
                                                   select m.HourlyRainOverVolumeTimeSeries;  //Hourly rain over volume

            var timeSeriesList = new List<ScalarTimeSeries>();
            timeSeriesList.AddRange(addprs);
            timeSeriesList.AddRange(subprs);

            // As in the volume helpers, the add and sub sets are passed separately to the series
            // computer while the registered list merges them.
            var computeFlowMethods = new AreaIndicatorsComputeFlowMethods(addprs, subprs);

            var indicatorContext = ScalarIndicatorContextBuilder.Create(context)
                                                                .RegisterTimeSeries(timeSeriesList.ToArray())
                                                                .ShouldBePositive()
                                                                .UseSamplesComputer(AggregationFunction.Sum)
                                                                .UseSeriesComputer(computeFlowMethods)
                                                                .BuildIndicatorContext();

            var computer = context.ServiceProvider
                                  .GetService<IScalarIndicatorComputer>();

            return computer.ComputeAsync(indicatorContext);
        }

        /// <summary>
        /// Turns per-interval validity flags into one ratio. Each series is cut into the
        /// compute-period intervals, its flags are grouped by interval start time, and the share of
        /// times at which every series is flagged valid is returned. The result is one raw sample
        /// stamped at StartTime.
        /// </summary>
        internal static async Task<DataSample<double>> BuildValidTotalVolumeRatio(IIndicatorComputeContext context, List<ScalarTimeSeries> timeSeries)
        {
            // The samples are keyed by time; all series are cut on the same compute-period
            // intervals and clamped the same way, so flags for one interval from different series
            // share a key.
            var timeSamples = new Dictionary<DateTime, List<TimeSeriesDataSample<double>>>();

            // The series are processed one after another, each awaiting its own data query before
            // the next begins.
            foreach (var serie in timeSeries.ToArray())
            {
                foreach (var item in await AggregateTimeSeriesOnPeriod(context, serie))
                {
                    // The first series to produce a given time creates its list, and later series
                    // append to it.
                    if (!timeSamples.ContainsKey(item.Time))
                    {
                        timeSamples.Add(item.Time, new List<TimeSeriesDataSample<double>>());
                    }

                    timeSamples[item.Time].Add(new TimeSeriesDataSample<double>(serie, item));
                }
            }

            // For example, two series over four intervals where series B is invalid in the third
            // interval give three times with all flags valid, so validCount is 3.
            var validCount = timeSamples.Count(p => p.Value.All(e => e.DataSample.IsValidAndNotMissing()));

            // No keys remain when there are no series or the compute period has no intervals;
            // returning a missing sample here also keeps the division below from using a zero
            // count.
            if (!timeSamples.Any())
            {
                return InfluxDataSampleHelper.CreateMissing(context.StartTime);
            }

            // Continuing the example, 3 valid times out of 4 give 0.75; the value always falls
            // between 0 and 1.
            var value = (double)validCount / (double)timeSamples.Count;

            // The ratio itself is stamped at the window start and marked valid, whatever flags
            // went into it.
            return InfluxDataSampleHelper.CreateRaw(context.StartTime, value, true);
        }

        /// <summary>
        /// Reduces one series to one flag sample per compute-period interval: 1 when the interval
        /// has no samples or all of them are valid and not missing, and 0 when it has samples and
        /// at least one fails that test.
        /// </summary>
        private static async Task<DataSample<double>[]> AggregateTimeSeriesOnPeriod(IIndicatorComputeContext context, ScalarTimeSeries timeseries)
        {
            var results = new List<DataSample<double>>();

            var start = context.StartTime;
            var end = context.EndTime;

            // All samples of the whole window are fetched in one query, and each interval then
            // filters them in memory.
            var dataSamples = await timeseries.GetDataSamplesAsync(start, end, false, TimeSeriesExtensionQueryFlags.None, context.SnapshotTime);

            foreach (var interval in context.ComputePeriod.Intervals)
            {
                // Each interval is clamped to the window, so a first or last interval that sticks
                // out of [StartTime, EndTime] is cut to it and its flag is stamped at the clamped
                // start.
                var startDate = interval.StartTime < start ? start : interval.StartTime;
                var endDate = interval.EndTime > end ? end : interval.EndTime;

                // Half-open range: a sample exactly at an interval's end belongs to the next
                // interval, not this one.
                var intervalValues = dataSamples.Where(s => s.Time >= startDate && s.Time < endDate).ToList();
                // An interval with no samples counts as valid (1). For example, samples flagged
                // valid, missing and valid give 0, and three valid samples give 1.
                int value = intervalValues.Any() && !intervalValues.All(s => s.IsValidAndNotMissing()) ? 0 : 1;

                // Convert.ToBoolean maps 1 to true and 0 to false, so the third argument is true
                // exactly when the flag is 1.
                var aggregateSample = InfluxDataSampleHelper.CreateRaw(startDate, (double)value, Convert.ToBoolean(value));
                results.Add(aggregateSample);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Shared instant setup for the volume indicators. It merges the add and sub series for
        /// registration, calls ShouldBePositive, sets Sum as the samples computer and the add/sub
        /// flow-methods series computer, and returns the builder unbuilt so each caller can set its
        /// own results computer.
        /// </summary>
        private static InstantIndicatorContextBuilder RegisterVolumeComputationInstantIndicatorContext(IIndicatorComputeContext context, IEnumerable<ScalarTimeSeries> volumeTimeSeriesAdd, IEnumerable<ScalarTimeSeries> volumeTimeSeriesSub)
        {
            var timeSeriesList = new List<ScalarTimeSeries>();

            timeSeriesList.AddRange(volumeTimeSeriesAdd);
            timeSeriesList.AddRange(volumeTimeSeriesSub);

            // The same two enumerables are handed to the series computer separately, so it can
            // tell the add series from the sub series.
            var computeFlowMethods = new AreaIndicatorsComputeFlowMethods(volumeTimeSeriesAdd, volumeTimeSeriesSub);

            return InstantIndicatorContextBuilder.Create(context)
                                                 .RegisterTimeSeries(timeSeriesList.ToArray())
                                                 .ShouldBePositive()
                                                 .UseSamplesComputer(AggregationFunction.Sum)
                                                 .UseSeriesComputer(computeFlowMethods);
        }

        /// <summary>
        /// Scalar counterpart of the instant volume helper, with the same registration, positivity
        /// check, Sum samples computer and flow-methods series computer. Callers only need to call
        /// BuildIndicatorContext, because scalar contexts take no results computer.
        /// </summary>
        private static ScalarIndicatorContextBuilder RegisterVolumeComputationScalarIndicatorContext(IIndicatorComputeContext context, IEnumerable<ScalarTimeSeries> volumeTimeSeriesAdd, IEnumerable<ScalarTimeSeries> volumeTimeSeriesSub)
        {
            var timeSeriesList = new List<ScalarTimeSeries>();

            timeSeriesList.AddRange(volumeTimeSeriesAdd);
            timeSeriesList.AddRange(volumeTimeSeriesSub);

            var computeFlowMethods = new AreaIndicatorsComputeFlowMethods(volumeTimeSeriesAdd, volumeTimeSeriesSub);

            return ScalarIndicatorContextBuilder.Create(context)
                                                .RegisterTimeSeries(timeSeriesList.ToArray())
                                                .ShouldBePositive()
                                                .UseSamplesComputer(AggregationFunction.Sum)
                                                .UseSeriesComputer(computeFlowMethods);
        }

        /// <summary>
        /// The four series sets are registered together; the series computer gives each period's ratio of
        /// the net part volume to the net produced volume, and the periods' ratios are averaged.
        /// </summary>
        private static Task<DataSample<double>> ComputeProducedVolumeRatio(IIndicatorComputeContext context,
                                                                                                   IEnumerable<ScalarTimeSeries> inputVolumeTimeSeries,
                                                                                                   IEnumerable<ScalarTimeSeries> outputVolumeTimeSeries,
                                                                                                   IEnumerable<ScalarTimeSeries> inputTotalVolumeTimeSeries,
                                                                                                   IEnumerable<ScalarTimeSeries> outputTotalVolumeTimeSeries)
        {
            // All four sets are registered in one list so the computer loads part and produced
            // volumes over the same window.
            var timeSeriesList = new List<ScalarTimeSeries>();

            timeSeriesList.AddRange(inputVolumeTimeSeries);
            timeSeriesList.AddRange(outputVolumeTimeSeries);
            timeSeriesList.AddRange(inputTotalVolumeTimeSeries);
            timeSeriesList.AddRange(outputTotalVolumeTimeSeries);

            // The part volumes come first and the produced volumes second; the ratio computer depends
            // on this order to know which value is the numerator.
            var computeProducedVolumes = new AreaIndicatorComputeProducedVolumeRatio(inputVolumeTimeSeries, outputVolumeTimeSeries, inputTotalVolumeTimeSeries, outputTotalVolumeTimeSeries);

            // Average as the results computer averages the per-period ratios, so for example
            // ratios of 0.2, 0.4 and 0.3 give 0.3.
            var indicatorContext = InstantIndicatorContextBuilder.Create(context)
                                                                 .RegisterTimeSeries(timeSeriesList.ToArray())
                                                                 .ShouldBePositive()
                                                                 .UseSamplesComputer(AggregationFunction.Sum)
                                                                 .UseSeriesComputer(computeProducedVolumes)
                                                                 .UseResultsComputer(AggregationFunction.Average)
                                                                 .BuildIndicatorContext();

            // The task is returned without awaiting; the callers await it and wrap the sample as a
            // ratio.
            return context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(indicatorContext);
        }

        /// <summary>
        /// Lazily copies the samples: missing samples are passed through unchanged, and every other
        /// sample is duplicated with its validity set to true, whatever its value.
        /// </summary>
        private static IEnumerable<DataSample<double>> DuplicateWithValidState(IEnumerable<DataSample<double>> samples)
        {
            foreach (var item in samples)
            {
                // Missing samples keep their state, so a period that had no data does not turn
                // into a valid value.
                if (item.IsMissing)
                {
                    yield return item;
                }
                else
                {
                    yield return item.DuplicateWithValidity(true);
                }
            }
        }
    }
}
