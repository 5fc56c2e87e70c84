/*
 * Turns raw double samples into one value per interval of a ComputePeriod, or into a running
 * total. AggregateDataSamples first drops null or missing samples. None returns the samples as
 * they are, and CumulativeSum sums across the whole period. Every other function walks the
 * intervals with one forward cursor over the sample array and reduces each interval's samples to
 * one output stamped at the interval start.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.Sandre.Entities
{
    public class SandreDataSampleHelper
    {
        public static DataSample<double>[] AggregateDataSamples(ComputePeriod computePeriod, IEnumerable<DataSample<double>> dataSamples, AggregationFunction aggregationFunction, double? replaceValueMissing = default, CancellationToken cancellationToken = default)
        {
            ValidationHelper.IsNotNull(computePeriod);
            ValidationHelper.IsNotNull(dataSamples);
            ValidationHelper.AllItemsAreNotNull(dataSamples);
            dataSamples = dataSamples.RemoveNullOrMissing();
            if (aggregationFunction == AggregationFunction.None)
            {
                return [.. dataSamples];
            }
            // Running total over the closed range from StartTime to EndTime; intervals are
            // ignored. Example: a period starting at 00:00 with samples 01:00=2, 02:00=0 and
            // 03:00=3 gives (00:00,0), (01:00,2), (03:00,5). The zero anchor is added at the
            // start, and zero-valued samples produce no point. No samples in range gives an empty
            // array with no anchor.
            if (aggregationFunction == AggregationFunction.CumulativeSum)
            {
                List<DataSample<double>> samples = [];

                List<DataSample<double>> realizedDataSamples = (from d in dataSamples
                                                                where d.Time >= computePeriod.StartTime && d.Time <= computePeriod.EndTime && d.IsNotMissing()
                                                                select d).ToList();
                if (realizedDataSamples.Count > 0)
                {
                    if (realizedDataSamples.First().Time != computePeriod.StartTime)
                    {
                        samples.Add(InfluxDataSampleHelper.CreateRaw(computePeriod.StartTime, 0d));
                    }
                }
                double cumulativeSum = 0;

                foreach (DataSample<double> sample in realizedDataSamples)
                {
                    if (sample.Value != 0)
                    {
                        cumulativeSum += sample.Value;
                        samples.Add(InfluxDataSampleHelper.CreateRaw(sample.Time, cumulativeSum, sample.IsValid, DataSampleQuality.Good));
                    }
                }
                return [.. samples];
            }
            DataSample<double>[] dataSamplesArray = [.. dataSamples];

            List<DataSample<double>> aggregatedSamples = [];
            DateTime lastEndtime = DateTime.MinValue;

            int cursor = 0;

            int fromIndex;

            foreach (InfluxPeriodInterval interval in computePeriod.Intervals)
            {
                cancellationToken.ThrowIfCancellationRequested();

                DateTime startTime = interval.StartTime;
                DateTime endTime = interval.EndTime;

                // Intervals must not overlap or go backwards, because the shared cursor cannot
                // revisit samples.
                if (startTime < lastEndtime)
                {
                    throw new InvalidOperationException($"Interval of compute period is not correctly ordered {lastEndtime}>{startTime}");
                }

                lastEndtime = endTime;

                // The cursor only moves forward across intervals, which relies on samples being in
                // time order; samples before this interval's start are skipped for good.
                for (; cursor < dataSamplesArray.Length && dataSamplesArray[cursor].Time < startTime; cursor++)
                {
                }

                List<DataSample<double>> datas = [];

                fromIndex = cursor;

                // Collects samples with start <= Time < end. Example: intervals [00:00,01:00) and
                // [01:00,02:00) with samples at 00:30, 01:00 and 01:45 give {00:30} and {01:00,
                // 01:45}.
                for (; cursor < dataSamplesArray.Length && dataSamplesArray[cursor].Time < endTime; cursor++)
                {
                    datas.Add(dataSamplesArray[cursor]);
                }
                if (aggregationFunction == AggregationFunction.WeightedMean || aggregationFunction == AggregationFunction.IntegralHour)
                {
                    // The time-weighted functions also take the sample just before the interval
                    // and the first one at or after its end, so values can be weighted or
                    // integrated across the boundaries. Both are added only when some sample lies
                    // before the interval, and the trailing one only if it exists.
                    if (fromIndex > 0)
                    {
                        datas.Insert(0, dataSamplesArray[fromIndex - 1]);
                        if (cursor < dataSamplesArray.Length)
                        {
                            datas.Add(dataSamplesArray[cursor]);
                        }
                    }
                }
                List<DataSample<double>> finalDatas = (from x in datas
                                                       where x.IsNotMissing()
                                                       select x).ToList();
                double? value = null;

                // An empty interval yields no value and skips the switch, so an unsupported
                // function throws NotSupportedException only for intervals that hold samples.
                if (finalDatas.Count > 0)
                {
                    switch (aggregationFunction)
                    {
                        case AggregationFunction.LastValue:
                            value = finalDatas.Last().Value;
                            break;

                        case AggregationFunction.Sum:
                            value = finalDatas.Sum(d => d.Value);
                            break;

                        case AggregationFunction.Average:
                            value = finalDatas.Average(d => d.Value);
                            break;

                        case AggregationFunction.Min:
                            value = finalDatas.Min(d => d.Value);
                            break;

                        case AggregationFunction.Max:
                            value = finalDatas.Max(d => d.Value);
                            break;

                        case AggregationFunction.WeightedMean:
                            value = ScalarMathMethods.WeightedMean(startTime, endTime, finalDatas);
                            break;

                        case AggregationFunction.IntegralHour:
                            value = ScalarMathMethods.Integral(startTime, endTime, finalDatas);
                            break;

                        default:
                            throw new NotSupportedException();
                    }
                }

                if (value != null)
                {
                    // Validity is taken over all collected samples, including boundary neighbours
                    // and any filtered out as missing above.
                    aggregatedSamples.Add(InfluxDataSampleHelper.CreateRaw(startTime, (double)value, datas.All(x => x.IsValid)));
                }
                else
                {
                    // Every interval produces one output sample, so the result has as many entries
                    // as there are intervals.
                    aggregatedSamples.Add(InfluxDataSampleHelper.CreateMissing<double>(startTime));
                }
            }

            if (replaceValueMissing != null)
            {
                InfluxDataSampleHelper.ReplaceMissing(aggregatedSamples, (double)replaceValueMissing);
            }

            return [.. aggregatedSamples];
        }
    }
}
