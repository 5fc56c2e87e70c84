/*
 * Checks a value against a lower and an upper threshold that are read at a given time. Callers use
 * the public IsConditionVerified, which passes the call to the protected IsVerified that each
 * subclass supplies. The between-condition reads both bounds from two referenced scalar time
 * series by asking each for its valid sample at that time. A missing bound makes the check fail.
 * The same two series can also be drawn on a chart group as green threshold areas.
 */
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;

namespace FendaVia.Influx.Monitoring.Events;

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(PumpEventConditionBase))]
public abstract class PumpEventConditionBase
{
    /// <summary>
    /// Returns the lower bound in force at the given time, or null when it can't be read;
    /// IsVerified treats a null bound as a failed check.
    /// </summary>
    public abstract double? GetMinimum(DateTime time);

    public abstract double? GetMaximum(DateTime time);

    /// <summary>
    /// Public entry point that passes the call to IsVerified, so subclasses supply only the check
    /// itself.
    /// </summary>
    public bool IsConditionVerified(double value, DateTime time)
    {
        return this.IsVerified(value, time);
    }

    protected abstract bool IsVerified(double value, DateTime time);
}

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(PumpEventDynamicConditionBetween))]
public class PumpEventDynamicConditionBetween : PumpEventConditionBase
{
    /// <summary>
    /// Opacity given to both threshold series when they are added to a chart.
    /// </summary>
    private const double chartLineOpacity = 1.0;

    /// <summary>
    /// Both references exist from the start, so the public properties below can read and write
    /// Instance without null checks.
    /// </summary>
    public PumpEventDynamicConditionBetween()
    {
        this.MinimumTimeSeriesReference = new ScalarTimeSeriesReference(false);
        this.MaximumTimeSeriesReference = new ScalarTimeSeriesReference(false);
    }

    public ScalarTimeSeries? MinimumTimeSeries
    {
        get => this.MinimumTimeSeriesReference.Instance;
        set => this.MinimumTimeSeriesReference.Instance = value;
    }

    public ScalarTimeSeries? MaximumTimeSeries
    {
        get => this.MaximumTimeSeriesReference.Instance;
        set => this.MaximumTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Stored under the data member name "MinimumTimeSeries", the same name as the public property,
    /// while the reference object itself stays private.
    /// </summary>
    [DataMember(Name = "MinimumTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(EventsResourcesUI), "Minimum")]
    [RequiredEntityReference]
    private ScalarTimeSeriesReference MinimumTimeSeriesReference { get; set; }

    [DataMember(Name = "MaximumTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(EventsResourcesUI), "Maximum")]
    [RequiredEntityReference]
    private ScalarTimeSeriesReference MaximumTimeSeriesReference { get; set; }

    public void AddMinAndMaxTimeSeriesThresholdToChartGroup(ChartGroup group)
    {
        // Both bounds are drawn as area series in the same green, with the normal-deviation-range
        // style, and labelled as minimum and maximum threshold.
        group.AddTimeSeries(this.MinimumTimeSeries, ChartDataStyleType.NormalDeviationRange, ChartSerieType.Area, Consts.GreenHexCode, chartLineOpacity, EventsResourcesUI.MinimumThreshold, true);
        group.AddTimeSeries(this.MaximumTimeSeries, ChartDataStyleType.NormalDeviationRange, ChartSerieType.Area, Consts.GreenHexCode, chartLineOpacity, EventsResourcesUI.MaximumThreshold, true);
    }

    public override double? GetMinimum(DateTime time)
    {
        // The sample comes from GetValidDataSample at the requested time; when IsNotMissing is
        // false the result is null rather than a value.
        var currentSample = this.MinimumTimeSeries?.GetValidDataSample(time);
        if (!currentSample.IsNotMissing())
        {
            return null;
        }

        return currentSample.Value;
    }

    public override double? GetMaximum(DateTime time)
    {
        var currentSample = this.MaximumTimeSeries?.GetValidDataSample(time);
        if (!currentSample.IsNotMissing())
        {
            return null;
        }

        return currentSample.Value;
    }

    protected override bool IsVerified(double value, DateTime time)
    {
        var minimum = this.GetMinimum(time);
        var maximum = this.GetMaximum(time);
        // A missing bound makes the check fail; it does not let the value pass.
        if (minimum is null || maximum is null)
        {
            return false;
        }

        // Both ends are inclusive: with a minimum of 2 and a maximum of 5, the values 2 and 5 pass
        // and 5.1 fails.
        return value >= minimum && value <= maximum;
    }
}
