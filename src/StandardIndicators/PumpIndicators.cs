using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring;
using FendaVia.Influx.Monitoring.StandardIndicators;

namespace FendaVia.Influx.Monitoring.StandardIndicators
{
    /// <summary>
    /// Registers the daily pump indicators, each read from an hourly measurement series summed
    /// over the period.
    /// </summary>
    public class PumpIndicators : IIndicatorFactory
    {
        /// <summary>
        /// These names match the pumping station indicators, so the same name can resolve against
        /// either entity type.
        /// </summary>
        public static readonly string PumpingFunctioningTimeIndicator = "PumpingFunctioningTime";
        public static readonly string PumpingNumberStartsIndicator = "PumpingNumberStarts";
        public static readonly string PumpedVolumeIndicator = "PumpedVolume";

        /// <summary>
        /// Registers the indicators in the <paramref name="indicatorManager"/>.
        /// </summary>
        public void Build(IIndicatorManager indicatorManager, Em2s.IServiceProvider serviceProvider)
        {
            ValidationHelper.IsNotNull(indicatorManager, null);
            ValidationHelper.IsNotNull(serviceProvider, null);

            ScalarIndicator functioningTime = ScalarIndicator.Create<Pump>(PumpingFunctioningTimeIndicator, 
                LocalizableString.FromResource(() => IndicatorsResources.PumpingFunctioningTime),
                StandardQuantities.Time, (instance, context) =>
                {
                    return ComputePumpFunctioningTime(instance, context);
                });
            functioningTime.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(functioningTime);

            // No quantity is passed, since a number of starts is a plain count.
            ScalarIndicator numberStarts = ScalarIndicator.Create<Pump>(PumpingNumberStartsIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.PumpingNumberStarts),
                (instance, context) =>
                {
                    return ComputeNumberOfStarts(instance, context);
                });
            numberStarts.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(numberStarts);

            ScalarIndicator pumpedVolume = ScalarIndicator.Create<Pump>(PumpedVolumeIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.PumpedVolume),
                StandardQuantities.Volume, (instance, context) =>
                {
                    return ComputePumpedVolume(instance, context);
                });
            pumpedVolume.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(pumpedVolume);
        }

        internal static async Task<IEnumerable<DataSample<double>>> ComputePumpFunctioningTime(Pump instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            // The period is fixed at one day whatever the caller asks for. The hourly series holds
            // the functioning time of each hour, so Sum gives the total over the day; periods with
            // no data give 0.
            return await context.GetAggregatedData(instance, "FunctioningTime1h", AggregationFunction.Sum, TimeSpan.FromDays(1), defaultValue: 0);
        }

        internal static async Task<IEnumerable<DataSample<double>>> ComputeNumberOfStarts(Pump instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            // The period is also fixed at one day here, so a request with a different period still
            // gets daily counts.
            return await context.GetAggregatedData(instance, "NumberOfStart1h", AggregationFunction.Sum, TimeSpan.FromDays(1), defaultValue: 0);
        }

        internal static async Task<IEnumerable<DataSample<double>>> ComputePumpedVolume(Pump instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            // Unlike the other two, this follows context.AggregationPeriod, so the volume can be
            // computed over a period other than a day. With a 7-day period, Sum gives the
            // weekly total of the hourly volumes.
            return await context.GetAggregatedData(instance, "PumpedVolume1h", AggregationFunction.Sum, context.AggregationPeriod, defaultValue: 0);
        }
    }
}
