// Stand-in for the platform (FendaVia.Influx.Entities, FendaVia.Influx.TimeSeries): what an OnSave composer is given,
// and the computed series it can attach.
using FendaVia.Em2s;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.Entities
{
    /// <summary>What an entity's save hands to its composers.</summary>
    public partial interface IInfluxEntitySaveChangesContext
    {
        ScalarTimeSeries GetOrCreateAttachedSeries(InfluxEntity entity, string tag, string name);

        Quantity GetStandardQuantity(StandardQuantities quantity);
    }

    /// <summary>The stand-in save context: attached series are created on the entity when missing.</summary>
    public partial class InfluxEntitySaveChangesContext : IInfluxEntitySaveChangesContext
    {
        public ScalarTimeSeries GetOrCreateAttachedSeries(InfluxEntity entity, string tag, string name)
        {
            var series = entity.GetAttachedScalarTimeSeries(tag);
            if (series is null)
            {
                series = new ScalarTimeSeries { Name = name, Parent = entity };
                entity.SetAttachedScalarTimeSeries(tag, series);
            }

            return series;
        }

        public Quantity GetStandardQuantity(StandardQuantities quantity) => new(quantity);
    }

    /// <summary>Defaults an OnSave composer gives an attached series, unless the configuration set them.</summary>
    public static partial class AttachedSeriesExtensions
    {
        public static ScalarTimeSeries AssignStandardQuantityIfNotConfigured(this ScalarTimeSeries series, Func<Quantity> quantity)
        {
            series.Quantity ??= quantity();
            return series;
        }

        public static ScalarTimeSeries AssignComputeMethodIfNotConfigured(this ScalarTimeSeries series, Func<object> computeMethod)
        {
            series.ComputeMethod ??= computeMethod();
            return series;
        }

        public static ScalarTimeSeries DisableTimeSeriesIfNotConfigured(this ScalarTimeSeries series)
        {
            if (!series.IsConfigured)
            {
                series.IsDisabled = true;
            }

            return series;
        }
    }
}

namespace FendaVia.Influx.TimeSeries
{
    public enum PeriodicAggregationFunction
    {
        Sum,
        Average,
        Max,
        Min,
        Diff,
        Integral,
        Last,
        Integration,
    }

    /// <summary>A computed series: the input series aggregated over each compute period.</summary>
    public partial class PeriodicAggregation : IComputedSeries
    {
        public PeriodicAggregationFunction AggregationFunction { get; set; }

        public TimeSpan ComputePeriod { get; set; }

        public ScalarTimeSeries InputTimeSeries { get; set; }

        public IEnumerable<DataSample<double>> Compute(DateTime start, DateTime end, DateTime? snapshotTime)
        {
            var function = this.AggregationFunction switch
            {
                PeriodicAggregationFunction.Sum => Indicators.AggregationFunction.Sum,
                PeriodicAggregationFunction.Average => Indicators.AggregationFunction.Average,
                PeriodicAggregationFunction.Max => Indicators.AggregationFunction.Max,
                PeriodicAggregationFunction.Min => Indicators.AggregationFunction.Min,
                PeriodicAggregationFunction.Integral => Indicators.AggregationFunction.Integral,
                PeriodicAggregationFunction.Last => Indicators.AggregationFunction.Last,
                PeriodicAggregationFunction.Integration => Indicators.AggregationFunction.Integration,
                _ => Indicators.AggregationFunction.Diff,
            };
            var from = new DateTime(start.Ticks - (start.Ticks % this.ComputePeriod.Ticks), start.Kind);
            foreach (var interval in new Entities.ComputePeriod(from, end, this.ComputePeriod).Intervals)
            {
                var samples = this.InputTimeSeries.GetDataSamples(interval.StartTime, interval.EndTime, function is Indicators.AggregationFunction.Diff || InfluxDataSampleHelper.IsIntegral(function), TimeSeriesExtensionQueryFlags.None, snapshotTime)
                    .Where(s => s.Time <= interval.EndTime || InfluxDataSampleHelper.IsIntegral(function)).ToList();
                double? value = InfluxDataSampleHelper.Aggregate(function, samples, interval.StartTime, interval.EndTime);
                if (value.HasValue)
                {
                    yield return InfluxDataSampleHelper.CreateRaw(interval.StartTime, (value.Value * this.DataScale) + this.DataOffset);
                }
            }
        }
    }
}
