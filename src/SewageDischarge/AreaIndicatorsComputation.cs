using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.SewageDischarge.Indicators;
using FendaVia.Influx.TimeSeries;
using FendaVia.Influx.TimeZones;
using FendaVia.Influx.Web.Rpc.Indicators;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

/// <summary>
/// This classe computes indicators for area based on Overflows.
/// </summary>
public static class AreaIndicatorsComputation
{
    /// <summary>
    /// Computes the scalar indicator ComputeDischargedVolume using an indicator instance for which this computation is needed. 
    /// The instance can be an Area for which the computation of the sewer overflows volumes are needed grouped.
    /// </summary>
    /// <param name="instance">The instance.</param>
    /// <param name="context">The context.</param>
    /// <returns>An enumerable of data samples</returns>
    public static Task<IEnumerable<DataSample<double>>> ComputeDischargedVolume(IEntityBase instance, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(instance);
        ValidationHelper.IsNotNull(context);

        var sewerOverflows = default(IEnumerable<SewerOverflowBase>);
        // A single overflow point is treated as a one-element set, so the same summing pipeline
        // serves both a point and an area.
        if (instance is SewerOverflowBase)
        {
            sewerOverflows = new List<SewerOverflowBase>() { instance as SewerOverflowBase };
        }
        else if (instance is IArea)
        {
            // Area descendants here go through the rights filter of the hierarchy service. The
            // other area methods use context.GetDescendantsUsingDefaultHierarchy instead.
            sewerOverflows = context.HierarchyService.GetDescendantsUsingDefaultHierarchyAndRightsFilter<SewerOverflowBase>(instance.Id);
        }
        else
        {
            // Any other entity type is rejected here rather than yielding an empty result.
            throw new InvalidOperationException($"Computation of sewer overflow indicator not possible for {instance.Name} ({instance.GetType()})");
        }
        AreaIndicatorComputeDischargedVolume computer = new AreaIndicatorComputeDischargedVolume(context);

        // Each overflow's flow series is registered. The per-series results are then summed into
        // one area value.
        IScalarIndicatorContext scalarContext =
            ScalarIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(sewerOverflows.Select(so => so.FlowTimeSeries).ToArray())
                .ShouldBePositive()
                .IncludePreviousSample()
                .UseSamplesComputer(computer)
                .UseSeriesComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();

        IScalarIndicatorComputer indicatorComputer = context.ServiceProvider.GetService<IScalarIndicatorComputer>();

        return indicatorComputer.ComputeAsync(scalarContext);
    }

    /// <summary>
    /// Computes the calendar overflow volume using an IArea instance for which this computation is needed.
    /// </summary>
    /// <param name="area">The area.</param>
    /// <param name="context">The context.</param>
    /// <returns>The table values of Calendar Overflow Volume</returns>
    public static Task<TableValues> ComputeCalendarOverflowVolume(IArea area, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(area);
        ValidationHelper.IsNotNull(context);

        var sewerOverflows = context.GetDescendantsUsingDefaultHierarchy<SewerOverflowBase>(area).Select(e => new SewerOverFlow(e.Name, e.Flow?.DailyVolumeTimeSeries));
        
        return ComputeCalendarOverflow(sewerOverflows, context, StandardQuantities.Volume);
    }

    /// <summary>
    /// Computes the overflow for the specific period using an IArea instance for which this computation is needed.
    /// </summary>
    /// <param name="area">The area.</param>
    /// <param name="context">The context.</param>
    /// <returns>The doubled named value of Overflow of the specific period</returns>
    public static Task<IEnumerable<DoubleNamedValue>> ComputeOverflowOneDay(IArea area, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(area);
        ValidationHelper.IsNotNull(context);

        // This one-day period is anchored on context.EndTime itself. ComputeOverflowYesterday uses
        // the same span but shifts the anchor back one day.
        InfluxPeriodSpan oneDayPeriodSpan = new InfluxPeriodSpan(1, InfluxPeriodSpanUnit.Day);
        // The span is resolved in the local time zone and then returned as UTC bounds, so day
        // edges follow local midnight rather than UTC midnight.
        InfluxPeriodInterval interval = oneDayPeriodSpan.GetUtcIntervalUsingLocalTimeZone(context.EndTime);

        // One-day windows read the hourly volume series, while the week, thirty-day and calendar
        // windows read the daily one.
        var sewerOverflows = context.GetDescendantsUsingDefaultHierarchy<SewerOverflowBase>(area).Select(e => new SewerOverFlow(e.Name, e.Flow?.HourlyVolumeTimeSeries));

        return GetOverflow(sewerOverflows, interval.StartTime, interval.EndTime, context.SnapshotTime);
    }

    /// <summary>
    /// Computes the overflow thirty days using an IArea instance for which this computation is needed.
    /// </summary>
    /// <param name="area">The area.</param>
    /// <param name="context">The context.</param>
    /// <returns>The doubled named value of Overflow of the last thirty days</returns>
    public static Task<IEnumerable<DoubleNamedValue>> ComputeOverflowThirtyDays(IArea area, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(area);
        ValidationHelper.IsNotNull(context);

        InfluxPeriodSpan thirtyDaysPeriodSpan = new InfluxPeriodSpan(30, InfluxPeriodSpanUnit.Day);
        InfluxPeriodInterval interval = thirtyDaysPeriodSpan.GetUtcIntervalUsingLocalTimeZone(context.EndTime);

        var sewerOverflows = context.GetDescendantsUsingDefaultHierarchy<SewerOverflowBase>(area).Select(e => new SewerOverFlow(e.Name, e.Flow?.DailyVolumeTimeSeries));

        return GetOverflow(sewerOverflows, interval.StartTime, interval.EndTime, context.SnapshotTime);
    }

    /// <summary>
    /// Computes the overflow week using an IArea instance for which this computation is needed.
    /// </summary>
    /// <param name="area">The area.</param>
    /// <param name="context">The context.</param>
    /// <returns>The doubled named value of Overflow of the last week</returns>
    public static Task<IEnumerable<DoubleNamedValue>> ComputeOverflowWeek(IArea area, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(area);
        ValidationHelper.IsNotNull(context);

        InfluxPeriodSpan sevenDaysPeriodSpan = new InfluxPeriodSpan(7, InfluxPeriodSpanUnit.Day);
        InfluxPeriodInterval interval = sevenDaysPeriodSpan.GetUtcIntervalUsingLocalTimeZone(context.EndTime);

        var sewerOverflows = context.GetDescendantsUsingDefaultHierarchy<SewerOverflowBase>(area).Select(e => new SewerOverFlow(e.Name, e.Flow?.DailyVolumeTimeSeries));

        return GetOverflow(sewerOverflows, interval.StartTime, interval.EndTime, context.SnapshotTime);
    }

    /// <summary>
    /// Computes the overflow yesterday using an IArea instance for which this computation is needed.
    /// </summary>
    /// <param name="area">The area.</param>
    /// <param name="context">The context.</param>
    /// <returns>The doubled named value of Overflow of yesterday</returns>
    public static Task<IEnumerable<DoubleNamedValue>> ComputeOverflowYesterday(IArea area, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(area);
        ValidationHelper.IsNotNull(context);

        InfluxPeriodSpan yesterdayPeriodSpan = new InfluxPeriodSpan(1, InfluxPeriodSpanUnit.Day);
        // Moving the anchor back by one day selects the preceding local day. For example, an
        // EndTime on day D gives the local day D-1 converted to UTC bounds.
        InfluxPeriodInterval interval = yesterdayPeriodSpan.GetUtcIntervalUsingLocalTimeZone(context.EndTime.AddDays(-1));

        var sewerOverflows = context.GetDescendantsUsingDefaultHierarchy<SewerOverflowBase>(area).Select(e => new SewerOverFlow(e.Name, e.Flow?.HourlyVolumeTimeSeries));

        return GetOverflow(sewerOverflows, interval.StartTime, interval.EndTime, context.SnapshotTime);
    }

    /// <summary>
    /// Computes the calendar overflow count using an IArea instance for which this computation is needed.
    /// </summary>
    /// <param name="area">The area.</param>
    /// <param name="context">The context.</param>
    /// <returns>The TableValues of Calendar Overflow Count</returns>
    public static Task<TableValues> ComputeCalendarOverflowCount(IArea area, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(area);
        ValidationHelper.IsNotNull(context);

        // Counts come from the attached "Count1h" series, not from the flow. Points without that
        // attachment fall out in ComputeCalendarOverflow.
        var sewerOverflows = context.GetDescendantsUsingDefaultHierarchy<SewerOverflowBase>(area).Select(e => 
            new SewerOverFlow(e.Name, e.GetAttachedScalarTimeSeries("Count1h")));

        // Counts have no physical unit, so no quantity is attached to the table values.
        return ComputeCalendarOverflow(sewerOverflows, context, null);
    }

    /// <summary>
    /// Computes the overflow duration scalar indicator using an indicator instance for which this computation is needed. 
    /// The instance can be an Area for which the computation of the sewer overflows volumes are needed grouped.
    /// </summary>
    /// <param name="instance">The instance.</param>
    /// <param name="context">The context.</param>
    /// <returns>An enumerable of data samples</returns>
    public static async Task<IEnumerable<DataSample<double>>> ComputeOverflowDuration(IInfluxEntity instance, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(instance);
        ValidationHelper.IsNotNull(context);

        if (instance is SewerOverflowBase)
        {
            // A single point is aggregated directly into daily sums of its hourly durations.
            return await context.GetAggregatedData(instance, "Duration1h", AggregationFunction.Sum, TimeSpan.FromDays(1));
        }

        // For an area, the first Sum builds daily totals per point and the second adds those
        // totals across points.
        return await context.GetAggregatedData(context.GetDescendantsUsingDefaultHierarchy<SewerOverflowBase>(instance), "Duration1h", AggregationFunction.Sum, AggregationFunction.Sum, TimeSpan.FromDays(1));
    }

    /// <summary>
    /// Computes the overflow count scalar indicator using an indicator instance for which this computation is needed. 
    /// The instance can be an Area for which the computation of the sewer overflows volumes are needed grouped.
    /// </summary>
    /// <param name="instance">The instance.</param>
    /// <param name="context">The context.</param>
    /// <returns>An enumerable of data samples</returns>
    public static async Task<IEnumerable<DataSample<double>>> ComputeOverflowCount(IInfluxEntity instance, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(instance);
        ValidationHelper.IsNotNull(context);

        if (instance is SewerOverflowBase)
        {
            // Unlike the duration indicator, the count calls pass an extra 0.0 value.
            return await context.GetAggregatedData(instance, "Count1h", AggregationFunction.Sum, TimeSpan.FromDays(1), 0.0d);
        }
        // Same two-level sum as the duration: daily per point, then across all points of the area.
        return await context.GetAggregatedData(context.GetDescendantsUsingDefaultHierarchy<SewerOverflowBase>(instance), "Count1h", AggregationFunction.Sum, AggregationFunction.Sum, TimeSpan.FromDays(1), 0.0d);
    }

    // Internal class using to create a sewer overflow with the name and the scalar time serie.
    internal class SewerOverFlow
    {
        /// <summary>
        /// Pairs a display name with the one series chosen by the caller (hourly volume, daily
        /// volume or count). The series may be null when the point has no flow or no matching
        /// attachment.
        /// </summary>
        public SewerOverFlow(string name, ScalarTimeSeries serie)
        {
            Name = name;
            Serie = serie;
        }
        public string Name { get; set; }
        public ScalarTimeSeries Serie { get; set; }
    }

    // Internal method which computes the calendar overflow.
    internal static async Task<TableValues> ComputeCalendarOverflow(IEnumerable<SewerOverFlow> sewerOverflows, IIndicatorComputeContext context, StandardQuantities? quantity)
    {
        ValidationHelper.IsNotNull(sewerOverflows);
        ValidationHelper.IsNotNull(context);

        // Compute the value to display in the columns based on the endTime of the context.
        InfluxPeriodSpan yearPeriodSpan = new InfluxPeriodSpan(1, InfluxPeriodSpanUnit.Year);
        InfluxPeriodInterval yearInterval = yearPeriodSpan.GetUtcIntervalUsingLocalTimeZone(context.EndTime);
        InfluxPeriodSpan thirtyDaysPeriodSpan = new InfluxPeriodSpan(30, InfluxPeriodSpanUnit.Day);
        InfluxPeriodInterval thirtyDaysInterval = thirtyDaysPeriodSpan.GetUtcIntervalUsingLocalTimeZone(context.EndTime);
        InfluxPeriodSpan sevendaysPeriodSpan = new InfluxPeriodSpan(7, InfluxPeriodSpanUnit.Day);
        InfluxPeriodInterval sevenDaysInterval = sevendaysPeriodSpan.GetUtcIntervalUsingLocalTimeZone(context.EndTime);

        List<TableRow> rowsResult = new List<TableRow>();
        // Points without a series get no row at all, so the table can have fewer rows than the
        // area has overflow points. With no points left, the table has headers only.
        foreach (SewerOverFlow sewerOverflow in sewerOverflows.Where(e => e.Serie != null))
        {
            TableRow row = new TableRow(sewerOverflow.Name);

            // Only the year interval is queried; the thirty-day and seven-day sums are filtered
            // from those same samples, so they only see data that also falls inside the year
            // interval.
            DataSample<double>[] dataSamples = await sewerOverflow.Serie.GetValidDataSamplesAsync(
                yearInterval.StartTime,
                yearInterval.EndTime,
                false,
                TimeSeriesExtensionQueryFlags.None,
                context.SnapshotTime);

            // If no samples come back, every sum is 0 rather than missing.
            double sumOfYear = dataSamples.Sum(ds => ds.Value);
            // Bounds are start-inclusive and end-exclusive, so a sample stamped exactly at EndTime
            // is left out of this sum.
            double sumOfSeven = dataSamples.Where(ds => ds.Time >= sevenDaysInterval.StartTime && ds.Time < sevenDaysInterval.EndTime).Sum(ds => ds.Value);
            double sumOfThirty = dataSamples.Where(ds => ds.Time >= thirtyDaysInterval.StartTime && ds.Time < thirtyDaysInterval.EndTime).Sum(ds => ds.Value);

            // The values must be added in the same order as CalendarOverflowHeaders (Year,
            // ThirtyDays, SevenDays). Reordering either one mislabels the columns.
            row.AddValues(quantity, sumOfYear);
            row.AddValues(quantity, sumOfThirty);
            row.AddValues(quantity, sumOfSeven);

            rowsResult.Add(row);
        }

        return new TableValues(CalendarOverflowHeaders, rowsResult);
    }

    // Public field for the name of the calendar overflow count.
    public static readonly string CalendarOverflowCountName = "CalendarOverflowCount";

    // Public field for the name of the calendar overflow volume.
    public static readonly string CalendarOverflowVolumeName = "CalendarOverflowVolume";

    // Public field for the name of the overflow count.
    public static readonly string OverflowCountName = "OverflowCount";

    // Public field for the name of the overflow duration.
    public static readonly string OverflowDurationName = "OverflowDuration";

    // Public field for the name of the overflow yesterday.
    public static readonly string OverflowYesterdayName = "OverflowYesterday";

    // Public field for the name of the area discharged volume.
    public static readonly string AreaDischargedVolumeName = "AreaDischargedVolume";

    // Registers the area discharged volume for the area type: scalar (hourly by default) and instant.
    internal static void RegisterAreaDischargedVolumeIndicators<TArea>(IIndicatorManager indicatorManager) where TArea : IArea
    {
        var dischargedVolumeIndicator = ScalarIndicator.Create<TArea>(AreaDischargedVolumeName
            , LocalizableString.FromResource(() => IndicatorsResources.AreaDischargedVolume)
            , StandardQuantities.Volume
            , (instance, context) => ComputeDischargedVolume(instance, context));
        dischargedVolumeIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
        indicatorManager.Register(dischargedVolumeIndicator);
        indicatorManager.Register(InstantIndicator.Create<TArea>(AreaDischargedVolumeName
            , LocalizableString.FromResource(() => IndicatorsResources.AreaDischargedVolume)
            , StandardQuantities.Volume
            , (instance, context) => ComputeInstantDischargedVolume(instance, context)));
    }

    // Public field for the name of the overflow week.
    public static readonly string OverflowWeekName = "OverflowWeek";

    // Public field for the name of the overflow 30 days.
    public static readonly string Overflow30daysName = "Overflow30days";

    // Public field for the name of the overflow today.
    public static readonly string OverflowTodayName = "OverflowToday";

    // Public field for the name of the hourly volume.
    public static readonly string HourlyVolumeName = "HourlyVolume";

    // Public field for the name of the daily volume.
    public static readonly string DailyVolumeName = "DailyVolume";

    // Private field for the name of the calendar overflow headers.
    static readonly string[] CalendarOverflowHeaders =
    {
        (string)LocalizableString.FromResource(() => IndicatorsResources.Year),
        (string)LocalizableString.FromResource(() => IndicatorsResources.ThirtyDays),
        (string)LocalizableString.FromResource(() => IndicatorsResources.SevenDays)
    };

    // Computes the instant discharged volume indicator.
    internal static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantDischargedVolume(IEntityBase instance, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(instance);
        ValidationHelper.IsNotNull(context);

        // There is no type check here. The instance is always expanded to its descendants, so a
        // single overflow point is not handled the way it is in ComputeDischargedVolume.
        var sewerOverflows = context.HierarchyService.GetDescendantsUsingDefaultHierarchyAndRightsFilter<SewerOverflowBase>(instance.Id);
        AreaIndicatorComputeDischargedVolume computer = new AreaIndicatorComputeDischargedVolume(context);

        // Besides the series sum, a results computer also sums, reducing everything to the single
        // sample returned below.
        IInstantIndicatorContext scalarContext =
            InstantIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(sewerOverflows.Select(so => so.FlowTimeSeries).ToArray())
                .ShouldBePositive()
                .IncludePreviousSample()
                .UseSamplesComputer(computer)
                .UseSeriesComputer(AggregationFunction.Sum)
                .UseResultsComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();

        IInstantIndicatorComputer indicatorComputer = context.ServiceProvider.GetService<IInstantIndicatorComputer>();

        DataSample<double> scalarResult = await indicatorComputer.ComputeAsync(scalarContext);

        // The single sample is wrapped as a one-item list labelled with the discharged volume
        // resource.
        return DoubleNamedValue.Create(IndicatorsResources.DischargedVolume, scalarResult, StandardQuantities.Volume).AsEnumerable();
    }

    // Private method to get the Overflow.
    static async Task<IEnumerable<DoubleNamedValue>> GetOverflow(IEnumerable<SewerOverFlow> sewerOverflows, DateTime startTime, DateTime endTime, DateTime? snapshotTime)
    {
        List<DoubleNamedValue> results = new List<DoubleNamedValue>();
        // Points whose series is null are skipped, so the result holds one value per point that
        // has a series, not one per descendant.
        foreach (SewerOverFlow sewerOverflow in sewerOverflows.Where(e => e.Serie != null))
        {
            DataSample<double>[] dataSamples = await sewerOverflow.Serie.GetValidDataSamplesAsync(
            startTime,
            endTime,
            false,
            TimeSeriesExtensionQueryFlags.None,
            snapshotTime);
            // Each point's samples in the window are summed separately, giving one named value per
            // point rather than one area total.
            double? overflowVolume = InfluxDataSampleHelper.AggregateDataSamples(AggregationFunction.Sum, dataSamples);

            // The value is nullable and is passed on as returned by the aggregation helper.
            results.Add(DoubleNamedValue.Create(sewerOverflow.Name, overflowVolume, StandardQuantities.Volume));
        }

        return results;
    }
}
