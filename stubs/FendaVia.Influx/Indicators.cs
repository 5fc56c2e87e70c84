// Stand-in for the platform (FendaVia.Influx.Indicators): indicator definitions, the indicator manager, compute
// contexts and the default indicator computers.
using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Indicators
{
    public enum AggregationFunction
    {
        None,
        Sum,
        CumulativeSum,
        Average,
        Max,
        Maximum,
        Min,
        Minimum,
        Last,
        LastValue,
        Spread,
        Diff,
        Divide,
        Integral,
        IntegralHour,
        Integration,
        TemporalIntegral,
        WeightedMean,
    }

    /// <summary>Builds and registers indicators.</summary>
    public partial interface IIndicatorFactory
    {
        void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider);
    }

    public partial interface IIndicatorManager
    {
        Indicator Register(Indicator indicator);

        IIndicatorManager RegisterFactory(IIndicatorFactory factory);
    }

    /// <summary>An indicator: a named computation for the entities of one type.</summary>
    public abstract partial class Indicator
    {
        public string Name { get; protected init; }

        public LocalizableString Description { get; protected init; }

        public StandardQuantities NativeStandardQuantities { get; protected init; }

        public Type EntityType { get; protected init; }

        public TimeSpan DefaultAggregationPeriod { get; set; }

        /// <summary>Computes the indicator for the entity in the context; the result's shape depends on the kind.</summary>
        public abstract Task<object> ComputeAsync(object entity, IIndicatorComputeContext context);
    }

    /// <summary>An indicator giving one sample per aggregation interval.</summary>
    public partial class ScalarIndicator : Indicator
    {
        private Func<object, IIndicatorComputeContext, Task<IEnumerable<DataSample<double>>>> compute;

        public static ScalarIndicator Create<T>(string name, LocalizableString description, StandardQuantities nativeStandardQuantities, Func<T, IIndicatorComputeContext, Task<IEnumerable<DataSample<double>>>> computationMethod)
            => new() { Name = name, Description = description, NativeStandardQuantities = nativeStandardQuantities, EntityType = typeof(T), compute = (e, c) => computationMethod((T)e, c) };

        public static ScalarIndicator Create<T>(string name, LocalizableString description, Func<T, IIndicatorComputeContext, Task<IEnumerable<DataSample<double>>>> computationMethod)
            => Create(name, description, StandardQuantities.None, computationMethod);

        public override async Task<object> ComputeAsync(object entity, IIndicatorComputeContext context) => (await this.compute(entity, context))?.ToList();
    }

    /// <summary>An indicator giving named values over the whole period.</summary>
    public partial class InstantIndicator : Indicator
    {
        private Func<object, IIndicatorComputeContext, Task<IEnumerable<DoubleNamedValue>>> compute;

        public static InstantIndicator Create<T>(string name, LocalizableString description, StandardQuantities nativeStandardQuantities, Func<T, IIndicatorComputeContext, Task<IEnumerable<DoubleNamedValue>>> computationMethod)
            => new() { Name = name, Description = description, NativeStandardQuantities = nativeStandardQuantities, EntityType = typeof(T), compute = (e, c) => computationMethod((T)e, c) };

        public static InstantIndicator Create<T>(string name, LocalizableString description, Func<T, IIndicatorComputeContext, Task<IEnumerable<DoubleNamedValue>>> computationMethod)
            => Create(name, description, StandardQuantities.None, computationMethod);

        public override async Task<object> ComputeAsync(object entity, IIndicatorComputeContext context) => (await this.compute(entity, context))?.ToList();
    }

    /// <summary>An indicator giving a table.</summary>
    public partial class TableIndicator : Indicator
    {
        private Func<object, IIndicatorComputeContext, Task<FendaVia.Influx.Client.TableValues>> compute;

        public static TableIndicator Create<T>(string name, LocalizableString description, StandardQuantities nativeStandardQuantities, Func<T, IIndicatorComputeContext, Task<FendaVia.Influx.Client.TableValues>> computationMethod)
            => new() { Name = name, Description = description, NativeStandardQuantities = nativeStandardQuantities, EntityType = typeof(T), compute = (e, c) => computationMethod((T)e, c) };

        public static TableIndicator Create<T>(string name, LocalizableString description, Func<T, IIndicatorComputeContext, Task<FendaVia.Influx.Client.TableValues>> computationMethod)
            => Create(name, description, StandardQuantities.None, computationMethod);

        public override async Task<object> ComputeAsync(object entity, IIndicatorComputeContext context) => await this.compute(entity, context);
    }

    /// <summary>A named value of an instant indicator.</summary>
    public partial class DoubleNamedValue
    {
        public DoubleNamedValue(string name, double? value, StandardQuantities quantity = StandardQuantities.None)
        {
            this.Name = name;
            this.Value = value;
            this.Quantity = quantity;
        }

        public string Name { get; }

        public double? Value { get; }

        public StandardQuantities Quantity { get; }

        public static DoubleNamedValue Create(string name, double? value, StandardQuantities quantity = StandardQuantities.None) => new(name, value, quantity);

        public static DoubleNamedValue Create(string name, DataSample<double> sample, StandardQuantities quantity = StandardQuantities.None)
            => new(name, sample is null || sample.IsMissing ? null : sample.Value, quantity);

        public override string ToString() => $"{this.Name} = {(this.Value.HasValue ? this.Value.Value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) : "-")} {(this.Quantity == StandardQuantities.None ? string.Empty : this.Quantity.ToString())}".TrimEnd();
    }

    /// <summary>What an indicator computation is given.</summary>
    public partial interface IIndicatorComputeContext
    {
        DateTime StartTime { get; }

        DateTime EndTime { get; }

        DateTime? SnapshotTime { get; }

        TimeSpan AggregationPeriod { get; }

        ComputePeriod ComputePeriod { get; }

        IExecutionEntityStore EntityStore { get; }

        IHierarchyService HierarchyService { get; }

        FendaVia.Em2s.IServiceProvider ServiceProvider { get; }
    }

    /// <summary>The indicator manager: holds the registered indicators and computes them.</summary>
    public partial class IndicatorManager : IIndicatorManager
    {
        private readonly List<Indicator> indicators = new();
        private readonly FendaVia.Em2s.IServiceProvider services;

        public IndicatorManager(FendaVia.Em2s.IServiceProvider services) => this.services = services;

        public IReadOnlyList<Indicator> Indicators => this.indicators;

        public Indicator Register(Indicator indicator)
        {
            this.indicators.Add(ValidationHelper.IsNotNull(indicator));
            return indicator;
        }

        public IIndicatorManager RegisterFactory(IIndicatorFactory factory)
        {
            ValidationHelper.IsNotNull(factory).Build(this, this.services);
            return this;
        }

        /// <summary>The indicators that apply to the entity, optionally of one name.</summary>
        public IEnumerable<Indicator> For(object entity, string name = null)
            => this.indicators.Where(i => i.EntityType.IsInstanceOfType(entity) && (name is null || i.Name == name));

        /// <summary>Computes an indicator for an entity over [start, end) with its default aggregation period unless one is given.</summary>
        public Task<object> ComputeAsync(Indicator indicator, object entity, DateTime start, DateTime end, TimeSpan? aggregationPeriod = null, DateTime? snapshotTime = null)
        {
            var period = aggregationPeriod ?? (indicator.DefaultAggregationPeriod > TimeSpan.Zero ? indicator.DefaultAggregationPeriod : end - start);
            var context = new IndicatorComputeContext(start, end, period, snapshotTime, this.services.GetService<IExecutionEntityStore>(), this.services.GetService<IHierarchyService>(), this.services);
            return indicator.ComputeAsync(entity, context);
        }
    }

    /// <summary>The compute context the indicator manager hands to a computation.</summary>
    public partial class IndicatorComputeContext : IIndicatorComputeContext
    {
        public IndicatorComputeContext(DateTime start, DateTime end, TimeSpan aggregationPeriod, DateTime? snapshotTime, IExecutionEntityStore store, IHierarchyService hierarchy, FendaVia.Em2s.IServiceProvider services)
        {
            this.StartTime = start;
            this.EndTime = end;
            this.AggregationPeriod = aggregationPeriod;
            this.SnapshotTime = snapshotTime;
            this.EntityStore = store;
            this.HierarchyService = hierarchy;
            this.ServiceProvider = services;
            this.ComputePeriod = new ComputePeriod(start, end, aggregationPeriod);
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        public DateTime? SnapshotTime { get; }

        public TimeSpan AggregationPeriod { get; }

        public ComputePeriod ComputePeriod { get; }

        public IExecutionEntityStore EntityStore { get; }

        public IHierarchyService HierarchyService { get; }

        public FendaVia.Em2s.IServiceProvider ServiceProvider { get; }
    }

    /// <summary>Context extensions: hierarchy look-ups and aggregations of attached series.</summary>
    public static partial class IndicatorComputeContextExtensions
    {
        public static IEnumerable<T> GetDescendantsUsingDefaultHierarchy<T>(this IIndicatorComputeContext context, IEntityBase entity)
            => context.HierarchyService.GetDescendantsUsingDefaultHierarchy<T>(entity);

        public static Task<IEnumerable<DataSample<double>>> GetAggregatedData(this IIndicatorComputeContext context, IInfluxEntity entity, string tag, AggregationFunction function, TimeSpan period, double? defaultValue = null)
            => context.GetAggregatedData(new[] { entity }, tag, function, AggregationFunction.Sum, period, defaultValue);

        public static Task<IEnumerable<DataSample<double>>> GetAggregatedData(this IIndicatorComputeContext context, IEnumerable<IInfluxEntity> entities, string tag, AggregationFunction samplesFunction, AggregationFunction seriesFunction, TimeSpan period, double? fallbackDataValue = null)
            => context.GetAggregatedData(entities.Select(e => e?.GetAttachedScalarTimeSeries(tag)), samplesFunction, seriesFunction, period, fallbackDataValue);

        public static Task<IEnumerable<DataSample<double>>> GetAggregatedData(this IIndicatorComputeContext context, IEnumerable<IInfluxEntity> entities, string tag, AggregationFunction samplesFunction, AggregationFunction seriesFunction, double? fallbackDataValue = null)
            => context.GetAggregatedData(entities, tag, samplesFunction, seriesFunction, context.AggregationPeriod, fallbackDataValue);

        public static Task<IEnumerable<DataSample<double>>> GetAggregatedData(this IIndicatorComputeContext context, ScalarTimeSeries series, AggregationFunction function, double? fallbackDataValue = null)
            => context.GetAggregatedData(new[] { series }, function, AggregationFunction.Sum, context.AggregationPeriod, fallbackDataValue);

        /// <summary>
        /// For each interval of [start, end) cut by <paramref name="period"/>: each series' samples are aggregated with
        /// <paramref name="samplesFunction"/> (an interval without samples takes the fallback value), then the series'
        /// values are combined with <paramref name="seriesFunction"/>. Null series are skipped.
        /// </summary>
        public static Task<IEnumerable<DataSample<double>>> GetAggregatedData(this IIndicatorComputeContext context, IEnumerable<ScalarTimeSeries> series, AggregationFunction samplesFunction, AggregationFunction seriesFunction, TimeSpan period, double? fallbackDataValue = null)
        {
            var seriesList = series.Where(s => s is not null).ToList();
            var result = new List<DataSample<double>>();
            foreach (var interval in new ComputePeriod(context.StartTime, context.EndTime, period).Intervals)
            {
                var values = new List<DataSample<double>>();
                foreach (var s in seriesList)
                {
                    var samples = InfluxDataSampleHelper.InInterval(s.GetDataSamples(interval.StartTime, interval.EndTime, true, TimeSeriesExtensionQueryFlags.None, context.SnapshotTime), interval.StartTime, interval.EndTime, InfluxDataSampleHelper.IsIntegral(samplesFunction));
                    double? value = InfluxDataSampleHelper.Aggregate(samplesFunction, samples, interval.StartTime, interval.EndTime) ?? fallbackDataValue;
                    if (value.HasValue)
                    {
                        values.Add(InfluxDataSampleHelper.CreateRaw(interval.StartTime, value.Value));
                    }
                }

                double? combined = InfluxDataSampleHelper.Aggregate(seriesFunction, values, interval.StartTime, interval.EndTime) ?? fallbackDataValue;
                result.Add(combined.HasValue ? InfluxDataSampleHelper.CreateRaw(interval.StartTime, combined.Value) : InfluxDataSampleHelper.CreateMissing(interval.StartTime));
            }

            return Task.FromResult<IEnumerable<DataSample<double>>>(result);
        }
    }
}
