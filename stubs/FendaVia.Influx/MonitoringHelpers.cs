// Stand-in for the platform (FendaVia.Influx.TimeSeries, FendaVia.Influx.Indicators, FendaVia.Influx.Execution,
// Influx.Contracts): the other spellings of the aggregation helpers the monitoring module calls, the services the
// entity store reaches, and the platform's described names.
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.TimeSeries
{
    public static partial class InfluxDataSampleHelper
    {
        /// <summary>Aggregates the samples of each interval of [start, end) cut by the step.</summary>
        public static DataSample<double>[] AggregateDataSamples(DateTime start, DateTime end, TimeSpan step, AggregationFunction function, IEnumerable<DataSample<double>> samples)
            => AggregateDataSamples(new ComputePeriod(start, end, step), function, samples).ToArray();
    }
}

namespace FendaVia.Influx.Indicators
{
    public static partial class IndicatorComputeContextExtensions
    {
        public static Task<IEnumerable<DataSample<double>>> GetAggregatedData(this IIndicatorComputeContext context, ScalarTimeSeries series, AggregationFunction function, TimeSpan period, double? fallbackDataValue)
            => context.GetAggregatedData(new[] { series }, function, AggregationFunction.Sum, period, fallbackDataValue);
    }
}

namespace FendaVia.Influx.Execution
{
    public partial class EntityStore
    {
        /// <summary>The platform's services (the host sets them).</summary>
        public FendaVia.Em2s.IServiceProvider Services { get; set; }

        public T GetService<T>() => this.Services is null ? default : this.Services.GetService<T>();
    }
}

namespace Influx.Contracts
{
    /// <summary>Names the platform describes (indicator names among them).</summary>
    public static partial class DescribedString
    {
        public static string DischargedVolume => nameof(DischargedVolume);
    }
}
