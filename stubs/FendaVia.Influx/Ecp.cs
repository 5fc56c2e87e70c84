// Stand-in for the platform (FendaVia.Influx.Entities, FendaVia.Influx.Indicators, FendaVia.Influx.TimeSeries): what the
// ECP indicators read: collection-system network data, series and results computers, day intervals and sample checks.
using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Entities
{
    public partial class CollectionSystem
    {
        /// <summary>Length of the network.</summary>
        public double? NetworkLength { get; set; }

        /// <summary>Theoretical daily wastewater rejection per capita.</summary>
        public double TheoreticalRejectionPerCapita { get; set; }
    }

    public partial class CollectionSewageSystem
    {
        /// <summary>Length of the network.</summary>
        public double? NetworkLength { get; set; }

        /// <summary>Theoretical daily wastewater rejection per capita.</summary>
        public double TheoreticalRejectionPerCapita { get; set; }
    }
}

namespace FendaVia.Influx.Indicators
{
    /// <summary>What a series computer is given: each registered series' value for the interval.</summary>
    public interface IIndicatorSeriesComputationContext : IIndicatorComputationContext
    {
        /// <summary>The series' value for the interval (missing when it has none); null for a series not registered.</summary>
        DataSample<double> GetSample(ScalarTimeSeries series);
    }

    public partial class ScalarIndicatorContext
    {
        internal ISamplesComputer SeriesComputer { get; set; }

        /// <summary>Combines the series' values of an interval with the series computer, else with the series function.</summary>
        internal double? CombineSeries(InfluxPeriodInterval interval, List<DataSample<double>> values, Dictionary<ScalarTimeSeries, DataSample<double>> bySeries)
            => this.SeriesComputer is not null
                ? this.SeriesComputer.ComputeSamples(new SeriesContext(values, bySeries))
                : InfluxDataSampleHelper.Aggregate(Across(this.SeriesFunction), values, interval.StartTime, interval.EndTime);

        private sealed record SeriesContext(IReadOnlyList<DataSample<double>> Samples, Dictionary<ScalarTimeSeries, DataSample<double>> BySeries) : IIndicatorSeriesComputationContext
        {
            public DataSample<double> GetSample(ScalarTimeSeries series) => series is not null && this.BySeries.TryGetValue(series, out var sample) ? sample : null;
        }
    }

    public partial class InstantIndicatorContext
    {
        internal ISamplesComputer ResultsComputer { get; set; }

        /// <summary>
        /// Reduces the intervals' results to one value: with the results computer (given every interval's result, missing
        /// ones included), else with the results function.
        /// </summary>
        internal double? ComputeResults(List<DataSample<double>> intervals)
        {
            if (this.ResultsComputer is not null)
            {
                return this.ResultsComputer.ComputeSamples(new ResultsContext(this.Compute.StartTime, this.Compute.EndTime, intervals));
            }

            return InfluxDataSampleHelper.Aggregate(Across(this.ResultsFunction), intervals, this.Compute.StartTime, this.Compute.EndTime);
        }

        private sealed record ResultsContext(DateTime StartTime, DateTime EndTime, IReadOnlyList<DataSample<double>> Samples) : IIndicatorPeriodComputationContext;
    }

    public abstract partial class IndicatorContextBuilder<TBuilder, TContext>
    {
        public TBuilder UseSeriesComputer(ISamplesComputer computer)
        {
            this.Context.SeriesComputer = computer;
            return (TBuilder)this;
        }
    }

    public partial class InstantIndicatorContextBuilder
    {
        public InstantIndicatorContextBuilder UseResultsComputer(ISamplesComputer computer)
        {
            this.Context.ResultsComputer = computer;
            return this;
        }
    }

    public partial class InstantIndicator
    {
        public static InstantIndicator Create<T>(string name, LocalizableString description, Quantity quantity, Func<T, IIndicatorComputeContext, Task<IEnumerable<DoubleNamedValue>>> computationMethod)
            => Create(name, description, quantity?.StandardQuantity ?? StandardQuantities.None, computationMethod);
    }
}

namespace FendaVia.Influx.TimeSeries
{
    /// <summary>A sample with the series it comes from.</summary>
    public partial class TimeSeriesDataSample<T>
    {
        public TimeSeriesDataSample(ScalarTimeSeries series, DataSample<T> dataSample)
        {
            this.Series = series;
            this.DataSample = dataSample;
        }

        public ScalarTimeSeries Series { get; }

        public DataSample<T> DataSample { get; }
    }

    public static partial class DateTimeExtensions
    {
        /// <summary>The end of each step of [start, end) (the last one ends at end).</summary>
        public static IReadOnlyList<DateTime> GetIntervals(this DateTime start, DateTime end, TimeSpan step)
            => new ComputePeriod(start, end, step).Intervals.Select(i => i.EndTime).ToList();
    }

    public static partial class DataSampleExtensions
    {
        public static bool IsNotMissing<T>(this DataSample<T> sample) => !sample.IsMissing;

        public static bool IsValidAndNotMissing<T>(this DataSample<T> sample) => sample is not null && sample.IsValid && !sample.IsMissing;
    }
}
