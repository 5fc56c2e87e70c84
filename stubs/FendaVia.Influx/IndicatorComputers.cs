// Stand-in for the platform (FendaVia.Influx.Indicators): the indicator context builders and the default scalar and
// instant indicator computers.
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Indicators
{
    /// <summary>What a samples computer is given.</summary>
    public partial interface IIndicatorComputationContext
    {
        IReadOnlyList<DataSample<double>> Samples { get; }
    }

    /// <summary>The samples of one series over one interval.</summary>
    public partial interface IIndicatorPeriodComputationContext : IIndicatorComputationContext
    {
        DateTime StartTime { get; }

        DateTime EndTime { get; }
    }

    /// <summary>Reduces the samples of one series over one interval to a value.</summary>
    public partial interface ISamplesComputer
    {
        double? ComputeSamples(IIndicatorComputationContext context);
    }

    public partial interface IScalarIndicatorComputer
    {
        Task<IEnumerable<DataSample<double>>> ComputeAsync(ScalarIndicatorContext context, CancellationToken cancellationToken = default);
    }

    public partial interface IInstantIndicatorComputer
    {
        Task<DataSample<double>> ComputeAsync(InstantIndicatorContext context, CancellationToken cancellationToken = default);
    }

    /// <summary>What the computers need: the series and how each step reduces.</summary>
    public partial class ScalarIndicatorContext
    {
        internal IIndicatorComputeContext Compute { get; init; }

        internal List<ScalarTimeSeries> Series { get; } = new();

        internal bool PositiveOnly { get; set; }

        internal bool PreviousSample { get; set; }

        internal ISamplesComputer SamplesComputer { get; set; }

        internal AggregationFunction SamplesFunction { get; set; } = AggregationFunction.Sum;

        internal AggregationFunction SeriesFunction { get; set; } = AggregationFunction.Sum;

        /// <summary>One value a non-null series per interval of the compute period, combined across series.</summary>
        internal List<DataSample<double>> ComputeIntervals()
        {
            var result = new List<DataSample<double>>();
            var series = this.Series.Where(s => s is not null).ToList();
            foreach (var interval in this.Compute.ComputePeriod.Intervals)
            {
                var values = new List<DataSample<double>>();
                var bySeries = new Dictionary<ScalarTimeSeries, DataSample<double>>();
                foreach (var s in series)
                {
                    // A samples computer or an integral also gets the sample that closes the interval.
                    var valid = s.GetDataSamples(interval.StartTime, interval.EndTime, true, TimeSeriesExtensionQueryFlags.None, this.Compute.SnapshotTime).Where(x => x.IsValid && !x.IsMissing).ToList();
                    var samples = InfluxDataSampleHelper.InInterval(valid, interval.StartTime, interval.EndTime, this.SamplesComputer is not null || InfluxDataSampleHelper.IsIntegral(this.SamplesFunction));
                    // The previous sample gives the value at the interval's start: it serves integrals, not sums.
                    if (this.PreviousSample && (this.SamplesComputer is not null || InfluxDataSampleHelper.IsIntegral(this.SamplesFunction)))
                    {
                        var previous = s.GetDataSamples(DateTime.MinValue, interval.StartTime, false, TimeSeriesExtensionQueryFlags.None, this.Compute.SnapshotTime).LastOrDefault(x => x.IsValid && !x.IsMissing);
                        if (previous is not null)
                        {
                            samples.Insert(0, previous);
                        }
                    }

                    if (this.PositiveOnly)
                    {
                        samples = samples.Select(x => x.Value < 0 ? InfluxDataSampleHelper.CreateRaw(x.Time, 0d) : x).ToList();
                    }

                    double? value = this.SamplesComputer is not null
                        ? this.SamplesComputer.ComputeSamples(new PeriodContext(interval.StartTime, interval.EndTime, samples))
                        : InfluxDataSampleHelper.Aggregate(this.SamplesFunction, samples, interval.StartTime, interval.EndTime);
                    if (value.HasValue)
                    {
                        values.Add(InfluxDataSampleHelper.CreateRaw(interval.StartTime, value.Value));
                    }

                    bySeries[s] = value.HasValue ? values[^1] : InfluxDataSampleHelper.CreateMissing(interval.StartTime);
                }

                double? combined = this.CombineSeries(interval, values, bySeries);
                result.Add(combined.HasValue ? InfluxDataSampleHelper.CreateRaw(interval.StartTime, combined.Value) : InfluxDataSampleHelper.CreateMissing(interval.StartTime));
            }

            return result;
        }

        /// <summary>Values already integrated over their interval add up when they are combined across series or intervals.</summary>
        internal static AggregationFunction Across(AggregationFunction function) => InfluxDataSampleHelper.IsIntegral(function) ? AggregationFunction.Sum : function;

        private sealed record PeriodContext(DateTime StartTime, DateTime EndTime, IReadOnlyList<DataSample<double>> Samples) : IIndicatorPeriodComputationContext;
    }

    public partial class InstantIndicatorContext : ScalarIndicatorContext
    {
        internal AggregationFunction ResultsFunction { get; set; } = AggregationFunction.Sum;
    }

    /// <summary>Builds the context of a scalar indicator computation.</summary>
    public partial class ScalarIndicatorContextBuilder : IndicatorContextBuilder<ScalarIndicatorContextBuilder, ScalarIndicatorContext>
    {
        public static ScalarIndicatorContextBuilder Create(IIndicatorComputeContext context) => new() { Context = new ScalarIndicatorContext { Compute = context } };
    }

    /// <summary>Builds the context of an instant indicator computation.</summary>
    public partial class InstantIndicatorContextBuilder : IndicatorContextBuilder<InstantIndicatorContextBuilder, InstantIndicatorContext>
    {
        public static InstantIndicatorContextBuilder Create(IIndicatorComputeContext context) => new() { Context = new InstantIndicatorContext { Compute = context } };

        public InstantIndicatorContextBuilder UseResultsComputer(AggregationFunction function)
        {
            this.Context.ResultsFunction = function;
            return this;
        }
    }

    public abstract partial class IndicatorContextBuilder<TBuilder, TContext>
        where TBuilder : IndicatorContextBuilder<TBuilder, TContext>
        where TContext : ScalarIndicatorContext
    {
        protected TContext Context { get; init; }

        public TBuilder RegisterTimeSeries(params ScalarTimeSeries[] series)
        {
            this.Context.Series.AddRange(series ?? Array.Empty<ScalarTimeSeries>());
            return (TBuilder)this;
        }

        public TBuilder ShouldBePositive()
        {
            this.Context.PositiveOnly = true;
            return (TBuilder)this;
        }

        public TBuilder IncludePreviousSample()
        {
            this.Context.PreviousSample = true;
            return (TBuilder)this;
        }

        public TBuilder UseSamplesComputer(AggregationFunction function)
        {
            this.Context.SamplesFunction = function;
            return (TBuilder)this;
        }

        public TBuilder UseSamplesComputer(ISamplesComputer computer)
        {
            this.Context.SamplesComputer = computer;
            return (TBuilder)this;
        }

        public TBuilder UseSeriesComputer(AggregationFunction function)
        {
            this.Context.SeriesFunction = function;
            return (TBuilder)this;
        }

        public TContext BuildIndicatorContext() => this.Context;
    }

    /// <summary>The default scalar computer: one sample per interval.</summary>
    public partial class ScalarIndicatorComputer : IScalarIndicatorComputer
    {
        public Task<IEnumerable<DataSample<double>>> ComputeAsync(ScalarIndicatorContext context, CancellationToken cancellationToken = default)
            => Task.FromResult<IEnumerable<DataSample<double>>>(context.ComputeIntervals());
    }

    /// <summary>The default instant computer: the interval values reduced to one sample at the end of the period.</summary>
    public partial class InstantIndicatorComputer : IInstantIndicatorComputer
    {
        public Task<DataSample<double>> ComputeAsync(InstantIndicatorContext context, CancellationToken cancellationToken = default)
        {
            var intervals = context.ComputeIntervals();
            double? value = context.ComputeResults(intervals);
            return Task.FromResult(value.HasValue ? InfluxDataSampleHelper.CreateRaw(context.Compute.EndTime, value.Value) : InfluxDataSampleHelper.CreateMissing(context.Compute.EndTime));
        }
    }
}
