/*
 * When a runnable equipment has a run signal series, its save hook attaches four statistics built
 * from it: functioning time and number of starts, each over the default and the daily aggregation
 * period. Functioning time uses a SignalDuration compute method and gets the Time standard
 * quantity. Start counts use SignalCount and get no standard quantity. All four share
 * RunTimeSeries as input and a ConditionValue of 1, so durations and counts refer to the same
 * signal value. Each setting is assigned only when not already configured.
 */
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.General
{
    internal static class RunableEquipementExtensions
    {
        public const string FunctioningTime1hTag = "FunctioningTime1h";
        public const string FunctioningTime24hTag = "FunctioningTime24h";
        public const string NumberOfStart1hTag = "NumberOfStart1h";
        public const string NumberOfStart24hTag = "NumberOfStart24h";

        public const string RunableEquipementExtensionsCreator = "MonitoringRunableEquipement";

        public static void OnSave(RunableEquipment entity, IInfluxEntitySaveChangesContext context)
        {
            // Without a run signal, none of the four series is created and existing ones are not
            // touched.
            if (entity.RunTimeSeries != null)
            {
                context.GetOrCreateAttachedSeries(entity, FunctioningTime1hTag, GeneralResources.FunctioningTime1hUTC)
                    .AssignStandardQuantityIfNotConfigured(() =>
                    {
                        return context.GetStandardQuantity(StandardQuantities.Time);
                    })
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        // Duration over Consts.DefaultAggregationPeriod; the 1h in the tag name is
                        // not checked against that constant here.
                        return new SignalDuration
                        {
                            Period = Consts.DefaultAggregationPeriod,
                            InputTimeSeries = entity.RunTimeSeries,
                            ConditionValue = 1,
                        };
                    });

                // Unlike the duration series, the start count is given no standard quantity, only
                // a compute method.
                context.GetOrCreateAttachedSeries(entity, NumberOfStart1hTag, GeneralResources.NumberOfStart1hUTC)
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        return new SignalCount
                        {
                            Period = Consts.DefaultAggregationPeriod,
                            InputTimeSeries = entity.RunTimeSeries,
                            ConditionValue = 1,
                        };
                    });

                // Daily counterpart of the count above; it differs only in period, tag and display
                // name.
                context.GetOrCreateAttachedSeries(entity, NumberOfStart24hTag, GeneralResources.NumberOfStart24hUTC)
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        return new SignalCount
                        {
                            Period = Consts.DailyAggregationPeriod,
                            InputTimeSeries = entity.RunTimeSeries,
                            ConditionValue = 1,
                        };
                    });

                // Created last, though it pairs with the 1h duration; each series is attached
                // independently, so the order has no effect on the result.
                context.GetOrCreateAttachedSeries(entity, FunctioningTime24hTag, GeneralResources.FunctioningTime24hUTC)
                    .AssignStandardQuantityIfNotConfigured(() =>
                    {
                        return context.GetStandardQuantity(StandardQuantities.Time);
                    })
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        return new SignalDuration
                        {
                            Period = Consts.DailyAggregationPeriod,
                            InputTimeSeries = entity.RunTimeSeries,
                            ConditionValue = 1,
                        };
                    });
            }
        }
    }
}
