using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.WasteWaterTreatmentPlant;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static FendaVia.Influx.Indicators.IndicatorBuilder;

namespace FendaVia.Influx.Monitoring.WasteWaterTreatmentPlant
{
    /// <summary>
    /// Gathers the wastewater treatment plant indicators for the CollectionSewageSystem entity.
    /// </summary>
    public class CollectionSewageSystemIndicators : IIndicatorFactory
    {
        /// <summary>
        /// Compute to get the incoming volume.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantIncomingVolumeName = "ComputeWasteWaterTreatmentPlantIncomingVolume";
        /// <summary>
        /// Compute to get the treated volume.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantTreatedVolumeName = "ComputeWasteWaterTreatmentPlantTreatedVolume";
        /// <summary>
        /// Compute to get the bypass volume.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantBypassVolumeName = "ComputeWasteWaterTreatmentPlantBypassVolume";
        /// <summary>
        /// Compute to get the spilled volume.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantSpilledVolumeName = "ComputeWasteWaterTreatmentPlantSpilledVolume";
        /// <summary>
        /// Compute to get the external inflow volume.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantExternalIncomeVolumeName = "ComputeWasteWaterTreatmentPlantExternalIncomeVolume";

        /// <summary>
        /// Compute to get the incoming volume over a period.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantIncomingVolumeOverPeriodName = "ComputeWasteWaterTreatmentPlantIncomingVolumeOverPeriod";
        /// <summary>
        /// Compute to get the treated volume over a period.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantTreatedVolumeOverPeriodName = "ComputeWasteWaterTreatmentPlantTreatedVolumeOverPeriod";
        /// <summary>
        /// Compute to get the bypass volume over a period.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantBypassVolumeOverPeriodName = "ComputeWasteWaterTreatmentPlantBypassVolumeOverPeriod";
        /// <summary>
        /// Compute to get the spilled volume over a period.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantSpilledVolumeOverPeriodName = "ComputeWasteWaterTreatmentPlantSpilledVolumeOverPeriod";
        /// <summary>
        /// Compute to get the external inflow volume over a period.
        /// </summary>
        public const string ComputeWasteWaterTreatmentPlantExternalIncomeVolumeOverPeriodName = "ComputeWasteWaterTreatmentPlantExternalIncomeVolumeOverPeriod";


        /// <summary>
        /// Computational method to get the spilled volume.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DataSample<double>>> ComputeWasteWaterTreatmentPlantSpilledVolumeAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            // Both arguments are checked before the hierarchy lookup, because that lookup
            // dereferences the context's hierarchy service and the instance id.
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            // The plant is looked up from the hierarchy on every call rather than cached, so
            // hierarchy changes are reflected in the next computation. This lookup throws when the
            // system holds more than one plant.
            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            // Without a plant there is nothing to compute. An empty list is returned so the
            // indicator reports no data instead of raising an exception.
            if (wastewaterTreatmentPlant is not null)
            {
                // The actual volume calculation is delegated to the plant-level computation. This
                // method only maps the collection system to its single plant.
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeSpilledVolumeAsync(wastewaterTreatmentPlant, context);
            }
            return new List<DataSample<double>>();
        }
        /// <summary>
        /// Computational method to get the external inflow volume.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DataSample<double>>> ComputeWasteWaterTreatmentPlantExternalIncomeVolumeAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            // Uses the same single-plant rule as the other indicators in this class. A second
            // plant under the system makes this call throw.
            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            if (wastewaterTreatmentPlant is not null)
            {
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeExternalInflowVolumeAsync(wastewaterTreatmentPlant, context);
            }
            return new List<DataSample<double>>();
        }

        /// <summary>
        /// Computational method to get the spilled volume over a period.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeWasteWaterTreatmentPlantSpilledVolumeOverPeriodAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            // The over-period variants resolve the plant exactly like the hourly ones. Only the
            // delegated computation and the result type, named values instead of timed samples,
            // differ.
            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            if (wastewaterTreatmentPlant is not null)
            {
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeSpilledVolumeOverPeriodAsync(wastewaterTreatmentPlant, context);
            }
            // An empty list of named values signals "no plant" for the period total, mirroring the
            // empty sample list of the hourly series.
            return new List<DoubleNamedValue>();
        }
        /// <summary>
        /// Computational method to get the external inflow volume over a period.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeWasteWaterTreatmentPlantExternalIncomeVolumeOverPeriodAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            if (wastewaterTreatmentPlant is not null)
            {
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeExternalInflowVolumeOverPeriodAsync(wastewaterTreatmentPlant, context);
            }
            return new List<DoubleNamedValue>();
        }

        /// <summary>
        /// Computational method to get the incoming volume.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DataSample<double>>> ComputeWasteWaterTreatmentPlantIncomingVolumeAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            // The incoming, treated, bypassed, spilled and external volumes all share this lookup,
            // so a change to how the plant is found must be applied to all ten compute methods.
            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            if (wastewaterTreatmentPlant is not null)
            {
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeIncomingVolumeAsync(wastewaterTreatmentPlant, context);
            }
            return new List<DataSample<double>>();
        }
        /// <summary>
        /// Computational method to get the treated volume.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DataSample<double>>> ComputeWasteWaterTreatmentPlantTreatedVolumeAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            if (wastewaterTreatmentPlant is not null)
            {
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeTreatedVolumeAsync(wastewaterTreatmentPlant, context);
            }
            return new List<DataSample<double>>();
        }
        /// <summary>
        /// Computational method to get the bypasses volume.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DataSample<double>>> ComputeWasteWaterTreatmentPlantBypassesVolumeAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            // The bypass compute method is named with "Bypasses" while its indicator name constant
            // uses "Bypass". Registration pairs them explicitly in Build, so renaming either side
            // requires updating that pairing.
            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            if (wastewaterTreatmentPlant is not null)
            {
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeBypassesVolumeAsync(wastewaterTreatmentPlant, context);
            }
            return new List<DataSample<double>>();
        }

        /// <summary>
        /// Computational method to get the incoming volume over a period.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeWasteWaterTreatmentPlantIncomingVolumeOverPeriodAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            if (wastewaterTreatmentPlant is not null)
            {
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeIncomingVolumeOverPeriodAsync(wastewaterTreatmentPlant, context);
            }
            return new List<DoubleNamedValue>();
        }
        /// <summary>
        /// Computational method to get the treated volume over a period.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeWasteWaterTreatmentPlantTreatedVolumeOverPeriodAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            if (wastewaterTreatmentPlant is not null)
            {
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeTreatedVolumeOverPeriodAsync(wastewaterTreatmentPlant, context);
            }
            return new List<DoubleNamedValue>();
        }
        /// <summary>
        /// Computational method to get the bypasses volume over a period.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="context">Context of the computation.</param>
        /// <returns>The indicator value.</returns>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeWasteWaterTreatmentPlantBypassesVolumeOverPeriodAsync(CollectionSewageSystem instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            var wastewaterTreatmentPlant = GetSingleDescendant<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(context.HierarchyService, instance);
            if (wastewaterTreatmentPlant is not null)
            {
                return await WasteWaterTreatmentPlantIndicatorComputation.ComputeBypassesVolumeOverPeriodAsync(wastewaterTreatmentPlant, context);
            }
            return new List<DoubleNamedValue>();
        }

        /// <summary>
        /// Constructs the domain specific indicators related to <see cref="FendaVia.Influx.Entities.WasteWaterTreatmentPlant"/> and
        /// registers them into the specified indicator manager. It also defines the default values for
        /// aggregation period based on engineering time span.
        /// </summary>
        /// <param name="indicatorManager">The indicator manager to store the built indicators.</param>
        /// <param name="serviceProvider">The service provider.</param>
        public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
        {
            // Both arguments are validated before any indicator is built, so a null manager never
            // leaves a partial set of indicators registered.
            ValidationHelper.IsNotNull(indicatorManager);
            ValidationHelper.IsNotNull(serviceProvider);

            // TimeSpan is a value type, so sharing this one variable across all hourly builders
            // gives each one its own copy of one hour.
            var onePeriodByHour = TimeSpan.FromHours(1);
            // Scalar indicators produce time series. Each of the five series is registered with a
            // one-hour default aggregation period, so without an explicit period the samples are
            // grouped hourly.
            var incomingVolumeIndicator = ScalarIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantIncomingVolumeName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantIncomingVolume), StandardQuantities.Volume,
                ComputeWasteWaterTreatmentPlantIncomingVolumeAsync);
            // The default period must be set before Register, since the builder is handed to the
            // manager at that point.
            incomingVolumeIndicator.DefaultAggregationPeriod = onePeriodByHour;
            indicatorManager.Register(incomingVolumeIndicator);           

            var treatedVolumeIndicator = ScalarIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantTreatedVolumeName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantTreatedVolume), StandardQuantities.Volume,
                ComputeWasteWaterTreatmentPlantTreatedVolumeAsync);
            treatedVolumeIndicator.DefaultAggregationPeriod = onePeriodByHour;
            indicatorManager.Register(treatedVolumeIndicator);

            // Here the bypass indicator name is tied to the compute method spelled with
            // "Bypasses". Keep this pairing consistent if either is renamed.
            var bypassVolumeIndicator = ScalarIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantBypassVolumeName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantBypassVolume),
                StandardQuantities.Volume, ComputeWasteWaterTreatmentPlantBypassesVolumeAsync);
            bypassVolumeIndicator.DefaultAggregationPeriod = onePeriodByHour;
            indicatorManager.Register(bypassVolumeIndicator);

            var spilledVolumeIndicator = ScalarIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantSpilledVolumeName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantSpilledVolume),
                StandardQuantities.Volume, ComputeWasteWaterTreatmentPlantSpilledVolumeAsync);
            spilledVolumeIndicator.DefaultAggregationPeriod = onePeriodByHour;
            indicatorManager.Register(spilledVolumeIndicator);

            var externalIncomeVolumeIndicator = ScalarIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantExternalIncomeVolumeName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantExternalIncomeVolume),
                StandardQuantities.Volume, ComputeWasteWaterTreatmentPlantExternalIncomeVolumeAsync);
            externalIncomeVolumeIndicator.DefaultAggregationPeriod = onePeriodByHour;
            indicatorManager.Register(externalIncomeVolumeIndicator);

            // Instant indicators return one named value per period instead of a series. No default
            // aggregation period is set on these five, since each computes its own total over the
            // requested period.
            var incomingVolumeOverPeriodIndicator = InstantIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantIncomingVolumeOverPeriodName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantIncomingVolume), StandardQuantities.Volume,
                ComputeWasteWaterTreatmentPlantIncomingVolumeOverPeriodAsync);
            indicatorManager.Register(incomingVolumeOverPeriodIndicator);

            var treatedVolumeOverPeriodIndicator = InstantIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantTreatedVolumeOverPeriodName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantTreatedVolume), StandardQuantities.Volume,
                ComputeWasteWaterTreatmentPlantTreatedVolumeOverPeriodAsync);
            indicatorManager.Register(treatedVolumeOverPeriodIndicator);

            // This pairs the period bypass name with the "Bypasses" period compute method,
            // matching the spelling used for the hourly bypass indicator.
            var bypassVolumeOverPeriodIndicator = InstantIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantBypassVolumeOverPeriodName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantBypassVolume),
                StandardQuantities.Volume, ComputeWasteWaterTreatmentPlantBypassesVolumeOverPeriodAsync);
            indicatorManager.Register(bypassVolumeOverPeriodIndicator);

            var spilledVolumeOverPeriodIndicator = InstantIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantSpilledVolumeOverPeriodName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantSpilledVolume),
                StandardQuantities.Volume, ComputeWasteWaterTreatmentPlantSpilledVolumeOverPeriodAsync);
            indicatorManager.Register(spilledVolumeOverPeriodIndicator);

            var externalIncomeVolumeOverPeriodIndicator = InstantIndicator.Create<CollectionSewageSystem>(
                ComputeWasteWaterTreatmentPlantExternalIncomeVolumeOverPeriodName, LocalizableString.FromResource(() => IndicatorsResources.ComputeWasteWaterTreatmentPlantExternalIncomeVolume),
                StandardQuantities.Volume, ComputeWasteWaterTreatmentPlantExternalIncomeVolumeOverPeriodAsync);
            // All ten indicators are registered against CollectionSewageSystem, not against the
            // plant. The compute methods bridge from the system to its plant at evaluation time.
            indicatorManager.Register(externalIncomeVolumeOverPeriodIndicator);
        }


        /// <summary>
        /// Gets the single descendant of a given type.
        /// </summary>
        /// <typeparam name="T">The type of descendant.</typeparam>
        /// <param name="service">Hierarchy service.</param>
        /// <param name="parent">The parent entity.</param>
        /// <returns>The children or null.</returns>
        /// <exception cref="InvalidOperationException">If there are more than 1 descendant of this type.</exception>
        private static T GetSingleDescendant<T>(IHierarchyService service, EntityBase parent) where T : EntityBase
        {
            // Every descendant returned by the hierarchy service is filtered down to type T. The
            // filter is not limited to direct children, so a plant nested at any depth under the
            // parent counts.
            var descendants = service.GetDescendantsUsingDefaultHierarchyAndRightsFilter(parent.Id).OfType<T>();

            // A parent with more than one plant of this type is treated as a configuration error
            // rather than resolved by picking one. The exception message lists every matching id
            // so the duplicate can be found in the hierarchy. Exactly one match, or none, passes
            // this check.
            if (descendants.Count() > 1)
                throw new InvalidOperationException($"{parent.GetType().ToString()} of id {parent.Id} should not have more than one {typeof(T).ToString()} (here {string.Join(",", descendants.Select(x => x.Id))})");

            // Returns null when no descendant of type T is found. Callers treat null as "no plant"
            // and return an empty series instead of failing, so a system without a plant yields no
            // samples rather than an error.
            return descendants.FirstOrDefault();
        }
    }
}
