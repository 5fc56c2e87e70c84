/*
 * Raises daily and per-sample pump events by comparing pump series against configured conditions.
 * The starts and running-time detectors share one path. Each sums its input series into one value
 * per day over a window of whole days, reads the weather series over the same window, and sends
 * both to ComputeAbnormalPumpEventsPerDay. That method only differs in how the daily value is
 * rescaled. The flow detector instead checks each raw "Estimated Flow" sample against the
 * condition as a fraction of the pump's MaxFlowCapacity. Every detector returns one entry per
 * sample or day, either an event of value 1 or an empty entry.
 */
using Influx.AspNetCore.Runtime;

using FendaVia.Influx.Entities;
using FendaVia.Influx.Events;
using FendaVia.Influx.TimeSeries;

using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaVia.Influx.Monitoring.Events {

  public static class PumpEventDetectionHelper {

    public static IEnumerable<EventData> DetectAbnormalPumpNumberOfStartsEvents(EntityEventDataComputeContext context,
     Em2s.TimeSeries.ScalarTimeSeries inputTimeSerie, Em2s.TimeSeries.ScalarTimeSeries weatherSerie, PumpEventConditionBase condition, bool wetWeather) {
      // Both ends snap to a day start with RoundToBeginningOfDay. The end moves to the day after
      // the context's end day, then is capped at today's day start, so the current partial day is
      // never evaluated.
      var startTime = context.StartTime.ToLocalTime().RoundToBeginningOfDay().ToUniversalTime();
      var endTime = context.EndTime.ToLocalTime().RoundToBeginningOfDay().AddDays(1).ToUniversalTime();
      DateTime currentDateTime = DateTime.Now.RoundToBeginningOfDay().ToUniversalTime();
      if (endTime > currentDateTime) {
        endTime = currentDateTime;
      }

      // If the capped window is shorter than a day, it becomes the single previous day. For
      // example, a context from 10:00 to 15:00 today gives start and end both at today's day
      // start, so start moves back to yesterday's.
      if (endTime - startTime < TimeSpan.FromHours(24)) {
        startTime = endTime.AddDays(-1);
      }

      // The condition is checked only after the window is computed; a null condition yields an
      // empty list and no series are read.
      if (condition == null) {
        return new List<EventData>(0);
      }

      // Daily total of the hourly counter series, giving one sample per day in the window.
      var dataSamples1day = GetAggregatedData(startTime, endTime, inputTimeSerie, AggregationFunction.Sum, TimeSpan.FromDays(1));
      var weatherData = weatherSerie.GetValidDataSamples(startTime, endTime);
      return ComputeAbnormalPumpNumberOfStartsEventsPerDay(condition, wetWeather, dataSamples1day, weatherData);
    }

    public static IEnumerable<EventData> DetectAbnormalPumpFunctionningTimeEvents(EntityEventDataComputeContext context,
     Em2s.TimeSeries.ScalarTimeSeries inputTimeSerie, Em2s.TimeSeries.ScalarTimeSeries weatherSerie, PumpEventConditionBase condition, bool wetWeather) {

      if (condition == null) {
        return new List<EventData>(0);
      }

      // As in the starts detector, a window shorter than a day moves the start back one day.
      var startTime = GetStartTime(context);
      var endTime = GetEndTime(context);
      var dataSamples1day = GetAggregatedData(startTime, endTime, inputTimeSerie, AggregationFunction.Sum, TimeSpan.FromDays(1));
      var weatherData = weatherSerie.GetValidDataSamples(startTime, endTime).ToList();
      return ComputeAbnormalPumpFunctionningPerDay(condition, wetWeather, dataSamples1day, weatherData);
    }

    /// <summary>
    /// One entry per valid flow sample. A sample that fails the condition gets an event of value 1,
    /// and every other sample gets an empty entry.
    /// </summary>
    public static IEnumerable<EventData> DetectAbnormalPumpFlowEvents(EntityEventDataComputeContext context, Pump pump, PumpEventConditionBase condition) {
      var events = new List<EventData>();
      if (condition == null) {
        return new List<EventData>(0);
      }

      var startTime = GetStartTime(context);
      var endTime = GetEndTime(context);
      var dataSamples = pump.GetAttachedScalarTimeSeries("Estimated Flow").GetValidDataSamples(startTime, endTime, false);
      foreach (var dataSample in dataSamples) {
        // The flow is compared as a fraction of capacity. For example, 90 against a
        // MaxFlowCapacity of 100 tests 0.9, which lies inside the default 0.8 to 1.3 range set in
        // PumpEventSettings.
        var value = dataSample.Value / pump.MaxFlowCapacity;
        if (!condition.IsConditionVerified(value, dataSample.Time)) {
          events.Add(EventData.Create(dataSample.Time, 1));
        } else {
          events.Add(EventData.CreateEmpty(dataSample.Time));
        }
      }
      return events;
    }

    private static IList<EventData> ComputeAbnormalPumpNumberOfStartsEventsPerDay(PumpEventConditionBase condition, bool wetWeather,
      Em2s.TimeSeries.DataSample<double>[] dataSamples, Em2s.TimeSeries.DataSample<double>[] weatherData) {

      // Starts counts are tested as summed, with no rescaling.
      return ComputeAbnormalPumpEventsPerDay(condition, wetWeather, dataSamples, weatherData.ToList(), value => value);
    }

    private static IList<EventData> ComputeAbnormalPumpFunctionningPerDay(PumpEventConditionBase condition, bool wetWeather,
      Em2s.TimeSeries.DataSample<double>[] dataSamples, List<Em2s.TimeSeries.DataSample<double>> weatherData) {

      // The daily sum is divided by 3600 before testing, so a sum of 7200 is checked as 2.
      return ComputeAbnormalPumpEventsPerDay(condition, wetWeather, dataSamples, weatherData, value => value / 3600);
    }


    private static IList<EventData> ComputeAbnormalPumpEventsPerDay(PumpEventConditionBase condition, bool wetWeather,
        Em2s.TimeSeries.DataSample<double>[] dataSamples, List<Em2s.TimeSeries.DataSample<double>> weatherData, Func<double, double> valueTransformation) {

      var events = new List<EventData>();

      foreach (var dataSample in dataSamples) {
        // Invalid or missing days still produce an empty entry, which keeps the output aligned
        // one-to-one with the daily samples.
        if (dataSample.IsInvalidOrMissing()) {
          events.Add(EventData.CreateEmpty(dataSample.Time));
          continue;
        }
        var periodWeatherData = GetPeriodWeather(dataSample.Time, weatherData);
        bool isWetMode = IsWetMode(periodWeatherData);

        var dailyValue = valueTransformation(dataSample.Value);
        var conditionOk = condition.IsConditionVerified(dailyValue, dataSample.Time);
        // An event needs both a failed condition and a weather mode that matches wetWeather, i.e.
        // wetWeather == isWetMode. A failing day in the other weather mode is left to the detector
        // configured for that mode.
        if (!conditionOk && ((wetWeather && isWetMode) || (!wetWeather && !isWetMode))) {
          events.Add(EventData.Create(dataSample.Time, 1));
        } else {
          events.Add(EventData.CreateEmpty(dataSample.Time));
        }
      }

      return events;
    }

    private static List<Em2s.TimeSeries.DataSample<double>> GetPeriodWeather(DateTime time, List<Em2s.TimeSeries.DataSample<double>> weatherData) {
      // This takes the samples inside the day, plus the latest sample at or before the day start,
      // which is the state carried into the day. The Contains check stops a sample stamped exactly
      // at the day start from being added twice.
      var list = weatherData.Where(s => s.Time >= time && s.Time < time.AddDays(1)).ToList();
      var lastValue = weatherData.OrderBy(d => d.Time).LastOrDefault(d => d.Time <= time);
      if (lastValue != null && !list.Contains(lastValue)) {
        list.Add(lastValue);
      }
      return list;
    }

    private static bool IsWetMode(List<Em2s.TimeSeries.DataSample<double>> periodWeather) {
      // The day counts as wet if any sample in it equals exactly 1. An empty list means dry.
      return (periodWeather != null && periodWeather.Count > 0 && periodWeather.Any(s => s.Value == 1));
    }

    private static Em2s.TimeSeries.DataSample<double>[] GetAggregatedData(DateTime startTime, DateTime endTime,
        Em2s.TimeSeries.ScalarTimeSeries timeSeries, AggregationFunction aggregationFunction, TimeSpan timeStep) {
      // The raw samples are fetched first, then bucketed by timeStep with the given aggregation
      // function.
      var items = timeSeries.GetDataSamples(startTime, endTime);
      return InfluxDataSampleHelper.AggregateDataSamples(startTime, endTime, timeStep, aggregationFunction, items);
    }

    private static DateTime GetStartTime(EntityEventDataComputeContext context) {
      var startTime = context.StartTime.ToLocalTime().RoundToBeginningOfDay().ToUniversalTime();
      // The end is computed first so that the one-day fallback starts from the already capped end.
      var endTime = GetEndTime(context);
      if (endTime - startTime < TimeSpan.FromHours(24)) {
        startTime = endTime.AddDays(-1);
      }
      return startTime;
    }

    private static DateTime GetEndTime(EntityEventDataComputeContext context) {
      var endTime = context.EndTime.ToLocalTime().RoundToBeginningOfDay().AddDays(1).ToUniversalTime();
      // Capping at today's day start means a context ending today is evaluated only up to the
      // start of today.
      DateTime currentDateTime = DateTime.Now.RoundToBeginningOfDay().ToUniversalTime();
      if (endTime > currentDateTime) {
        endTime = currentDateTime;
      }

      return endTime;
    }
  }
}
