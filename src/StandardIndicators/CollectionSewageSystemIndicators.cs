/*
 * Registers one "Synthesis" instant indicator for both collection sewage systems and collection
 * systems, and computes it as a list of named rain and volume values for an area over the compute
 * period. The computation reads rain figures when the area is a rain area. It then walks the
 * default hierarchy below the area to find sewer overflows, treatment plants and retention tanks,
 * and sums hourly volume series attached to them. Each volume series is integrated on its own over
 * its valid samples, and the results are added together. A section appears in the output only when
 * its entities or series exist, so the number of values returned varies from area to area.
 */
namespace FendaVia.Influx.Monitoring.StandardIndicators
{
    using FendaVia.Em2s;
    using FendaVia.Em2s.TimeSeries;
    using FendaVia.Influx.Entities;
    using FendaVia.Influx.Indicators;
    using FendaVia.Influx.TimeSeries;

    /// <summary>
    /// Factory for collection sewage indicators.
    /// </summary>
    public class CollectionSewageSystemIndicators : IIndicatorFactory
    {
        /// <summary>Name of the synthesis indicator.</summary>
        public static readonly string SynthesisIndicator = "Synthesis";

        /// <inheritdoc/>
        public void Build(IIndicatorManager indicatorManager, IServiceProvider serviceProvider)
        {
            _ = ValidationHelper.IsNotNull(indicatorManager);
            _ = ValidationHelper.IsNotNull(serviceProvider);

            // Both registrations share the SynthesisIndicator name and the same compute routine
            // and differ only in the entity type they attach to, so a change to the routine
            // affects both.
            _ = indicatorManager.Register(InstantIndicator.Create<CollectionSewageSystem>(
                SynthesisIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.Synthesis),
                static async (instance, context) => await ComputeSynthesisInformation(instance, context)));

            _ = indicatorManager.Register(InstantIndicator.Create<CollectionSystem>(
                SynthesisIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.Synthesis),
                static async (instance, context) => await ComputeSynthesisInformation(instance, context)));
        }

        /// <summary>
        /// Output order is fixed: rain values, overflow volume, the five plant volumes, drain and
        /// ECP volumes, then stored volume.
        /// </summary>
        internal static async Task<IEnumerable<DoubleNamedValue>> ComputeSynthesisInformation(IArea instance, IIndicatorComputeContext context)
        {
            _ = ValidationHelper.IsNotNull(instance);
            _ = ValidationHelper.IsNotNull(context);
            DateTime startTime = context.ComputePeriod.StartTime;
            DateTime endTime = context.ComputePeriod.EndTime;

            List<DoubleNamedValue> result = new();

            // GetRainInformation casts the instance to RainArea itself, so it must only be reached
            // after this type test.
            if (instance is RainArea rainArea)
            {
                IEnumerable<DoubleNamedValue> rainInformation = await GetRainInformation(instance, context.EntityStore, startTime, endTime, context.SnapshotTime);
                if (rainInformation.Any())
                {
                    result.AddRange(rainInformation);
                }
            }

            // Flattens the default hierarchy recursively, so descendants at every depth are
            // counted, not just direct children. Because the chain ends in a deferred Select, each
            // Any and each aggregation below enumerates it again.
            IEnumerable<IEntityBase> children = context.HierarchyService.GetChildren(FendaVia.Influx.Hierarchies.StandardHierarchies.Default, instance.Id).RecursiveSelect(e => e.Children).Select(e => e.Entity);

            IEnumerable<WasteWaterTreatmentPlant> wwtps = children.OfType<WasteWaterTreatmentPlant>();
            IEnumerable<RetentionTank> storages = children.OfType<RetentionTank>();

            IEnumerable<SewerOverflowBase> overflows = children.OfType<SewerOverflowBase>();
            if (overflows.Any())
            {
                // An overflow whose Flow is not a FlowAndVolumesBase yields a null series, which
                // AggregateVolumes skips, so that overflow adds zero.
                double overflowVolume = await AggregateVolumes(overflows.Select(o => (o.Flow as FlowAndVolumesBase)?.HourlyVolumeTimeSeries), startTime, endTime, context.SnapshotTime);

                result.Add(DoubleNamedValue.Create(IndicatorsResources.OverflowVolume, overflowVolume, StandardQuantities.Volume));
            }

            if (wwtps.Any())
            {
                // Each total sums one tagged series across all plants. A plant without a series
                // under that tag is dropped by SelectNonNull and contributes nothing.
                double treatedVolume = await AggregateVolumes(wwtps, nameof(WasteWaterTreatmentPlant.TreatedVolume1h), startTime, endTime, context.SnapshotTime);
                double byPassVolume = await AggregateVolumes(wwtps, nameof(WasteWaterTreatmentPlant.BypassVolume1h), startTime, endTime, context.SnapshotTime);
                double externalVolume = await AggregateVolumes(wwtps, nameof(WasteWaterTreatmentPlant.ExternalVolume1h), startTime, endTime, context.SnapshotTime);
                // These two tags are literal strings rather than nameof. If the property names
                // change they will no longer match, and the totals will quietly come out as zero.
                double incomingVolume = await AggregateVolumes(wwtps, "IncomingVolume1h", startTime, endTime, context.SnapshotTime);
                double upstreamVolume = await AggregateVolumes(wwtps, "UpStreamVolume1h", startTime, endTime, context.SnapshotTime);

                // Values are added in a different order from the one in which they were computed:
                // bypass, treated, external, incoming, then upstream.
                result.Add(DoubleNamedValue.Create(IndicatorsResources.BypassVolume, byPassVolume, StandardQuantities.Volume));
                result.Add(DoubleNamedValue.Create(IndicatorsResources.TreatedVolume, treatedVolume, StandardQuantities.Volume));
                result.Add(DoubleNamedValue.Create(IndicatorsResources.ExternalVolume, externalVolume, StandardQuantities.Volume));
                result.Add(DoubleNamedValue.Create(IndicatorsResources.IncomingVolume, incomingVolume, StandardQuantities.Volume));
                result.Add(DoubleNamedValue.Create(IndicatorsResources.UpStreamVolume, upstreamVolume, StandardQuantities.Volume));
            }

            //// Don't compute drain volume if the entity is the root of the hierarchy...
            if (instance.Parent is not null && instance is Catchment or CatchmentCollection)
            {
                // The Parent check keeps the hierarchy root out of this section. The drain volume
                // comes from the instance's own series, passed as a one-element sequence.
                double drainVolume = await AggregateVolumes(instance.AsEnumerable(), nameof(Catchment.DrainVolume1h), startTime, endTime, context.SnapshotTime);
                result.Add(DoubleNamedValue.Create(IndicatorsResources.DrainVolume, drainVolume, StandardQuantities.Volume));

                ScalarTimeSeries? steadyVolumeTimeSeries = instance.GetAttachedScalarTimeSeries(nameof(Catchment.SteadyVolumeTimeSeries));
                // ECP volume is added only when the steady volume series exists and is not
                // disabled. The aggregation then looks up the same series again by its tag.
                if (steadyVolumeTimeSeries is not null && !steadyVolumeTimeSeries.IsDisabled)
                {
                    double overFlowVolume = await AggregateVolumes(instance.AsEnumerable(), nameof(Catchment.SteadyVolumeTimeSeries), startTime, endTime, context.SnapshotTime);
                    result.Add(DoubleNamedValue.Create(IndicatorsResources.ECPVolume, overFlowVolume, StandardQuantities.Volume));
                }
            }

            if (storages.Any())
            {
                // Integrates the pumped volume of every retention tank found anywhere below the
                // area.
                double storageVolume = await AggregateVolumes(storages, nameof(RetentionTank.PumpedVolume1h), startTime, endTime, context.SnapshotTime);
                result.Add(DoubleNamedValue.Create(IndicatorsResources.StoredVolume, storageVolume, StandardQuantities.Volume));
            }

            // An area that is not a rain area and has none of the matching descendants returns an
            // empty list.
            return result;
        }

        /// <summary>
        /// Sums, over every non-null series, the integral of its valid samples in the period. For
        /// example, with hourly samples at 00:00, 01:00 and 02:00 and an end time of 02:00, the
        /// 02:00 sample is dropped and the two remaining samples are integrated over one interval.
        /// </summary>
        private static async Task<double> AggregateVolumes(IEnumerable<ScalarTimeSeries?> series, DateTime startTime, DateTime endTime, DateTime? snapshotTime)
        {
            double totalVolume = 0;
            foreach (ScalarTimeSeries? ts in series)
            {
                if (ts is { })
                {
                    List<DataSample<double>> datasamples = (await ts.GetValidDataSamplesAsync(startTime, endTime, true, flags: default, storeTime: snapshotTime)).ToList();
                    // SingleOrDefault throws if a series holds more than one sample stamped
                    // exactly at endTime.
                    DataSample<double>? lastDataSample = datasamples.SingleOrDefault(s => s.Time == endTime);
                    if (lastDataSample is not null)
                    {
                        datasamples.Remove(lastDataSample);
                    }

                    // One sample cannot span an interval, so a series left with fewer than two
                    // samples adds zero. A null integral also adds nothing.
                    if (datasamples.Count > 1)
                    {
                        double? diff = InfluxDataSampleHelper.AggregateDataSamples(AggregationFunction.Integral, datasamples);
                        if (diff.HasValue)
                        {
                            totalVolume += diff.Value;
                        }
                    }
                }
            }

            return totalVolume;
        }

        private static async Task<double> AggregateVolumes(IEnumerable<IInfluxEntity> entities, string scalarTimeSeriesTag, DateTime startTime, DateTime endTime, DateTime? snapshotTime)
        {
            // Entities lacking a series under the tag are filtered out first; with none left, the
            // result is 0.
            return await AggregateVolumes(entities.SelectNonNull(e => e.GetAttachedScalarTimeSeries(scalarTimeSeriesTag)), startTime, endTime, snapshotTime);
        }

        private static async Task<IEnumerable<DoubleNamedValue>> GetRainInformation(IArea instance, FendaVia.Influx.Execution.IExecutionEntityStore store, DateTime startTime, DateTime endTime, DateTime? snapshotTime)
        {
            PluviometerSetting? pluviometerSettings = store.GetSingleton<PluviometerSetting>();
            ScalarTimeSeries? rainContributionWithDownStreamRainTimeSeries = ((RainArea)instance).GetRawRainTimeSeries();

            List<DoubleNamedValue> results = new();
            if (rainContributionWithDownStreamRainTimeSeries is { })
            {
                DataSample<double>[] rainSamples = await rainContributionWithDownStreamRainTimeSeries.GetValidDataSamplesAsync(startTime, endTime, false, flags: default, storeTime: snapshotTime);
                // Rain accumulation is a plain sum of sample values. Unlike the volume totals, it
                // is not integrated and the sample at the end time is kept.
                double rainAccumulation = rainSamples.Sum(e => e.Value);

                results.Add(DoubleNamedValue.Create(IndicatorsResources.RainAccumulation, rainAccumulation, StandardQuantities.Rainfall));

                // Intensity samples are derived over the compute window taken from the pluviometer
                // setting singleton.
                DataSample<double>[] rainIntensityDataSamples = RainHelper.RainIntensity(startTime, endTime, pluviometerSettings!.ComputeWindow, rainSamples);

                // Max throws on an empty sequence, so the intensity value is added only when at
                // least one intensity sample exists.
                if (rainIntensityDataSamples.Length > 0)
                {
                    double maxIntensity = rainIntensityDataSamples.Max(e => e.Value);
                    results.Add(DoubleNamedValue.Create(IndicatorsResources.RainIntensity, maxIntensity, StandardQuantities.RainfallIntensity));
                }
            }

            return results;
        }
    }
}
