/*
 * Turns a flow time series into one volume per aggregation period. Each flow reading is multiplied
 * by how long it holds, measured in the configured time unit. OnInitialize sets the period in
 * local time and an input window on the flow series, which includes the beginning sample. Compute
 * returns a missing sample when any input is missing. Otherwise it returns a raw sample whose
 * validity is merged from the inputs and whose quality comes from the quality method. Only Hours,
 * Minutes and Seconds are accepted as units; any other unit makes ApplyTimeUnit throw.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;
using static System.FormattableString;

namespace FendaVia.Influx.Monitoring.General.ComputeMethod;

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(GeneralResources), nameof(FlowToVolume))]
public class FlowToVolume : PeriodicComputeMethodBase<double>
{
    /// <summary>
    /// TimeUnit starts as Unspecified, which OnValidate reports as an error and ApplyTimeUnit
    /// rejects by throwing NotSupportedException.
    /// </summary>
    public FlowToVolume()
    {
        InputTimeSeriesReference = new EntityReference<ScalarTimeSeries>();
        TimeUnit                 = TimeUnits.Unspecified;
    }

    public ScalarTimeSeries? InputTimeSeries
    {
        get => this.InputTimeSeriesReference.Instance;
        set => this.InputTimeSeriesReference.Instance = value;
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(GeneralResources), nameof(TimeUnit))]
    public TimeUnits TimeUnit { get; set; }

    /// <summary>
    /// Must be strictly positive. It sets both the compute period and the length of the input
    /// window.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [PositiveTimeSpan(AllowZero = false)]
    [LocalizableDisplayName(typeof(GeneralResources), nameof(AggregationPeriod))]
    public TimeSpan AggregationPeriod { get; set; }

    /// <summary>
    /// Persisted under the name "FlowTimeSerie", while code reaches it through InputTimeSeries.
    /// </summary>
    [ConfigurationPersistable]
    [DataMember(Name = "FlowTimeSerie")]
    [LocalizableDisplayName(typeof(GeneralResources), "FlowTimeSerie")]
    private EntityReference<ScalarTimeSeries> InputTimeSeriesReference { get; set; }

    public override DataSample<double> Compute(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext computeContext)
    {
        // A single missing input sample makes the whole period's result missing, so a partial
        // volume is never returned.
        if (dataSamples.HasMissingValues(this.InputTimeSeries))
        {
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }

        DataSample<double>[] dsInput = dataSamples.Get(this.InputTimeSeries!);
        var                  volume  = this.ComputeVolume(dsInput, time);

        // Validity is the merge of all input samples, and quality comes from the configured
        // DataSampleQualityMethod applied to the same array.
        return InfluxDataSampleHelper.CreateRaw(time, volume, ComputeMethodHelper.GetMergedValidity(dsInput), this.DataSampleQualityMethod.Compute(dsInput));
    }

    protected override void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesObjectDependencies dependencies)
    {
        base.OnInitializeDependencies(entities, dependencies);
        // Registers the flow series as an input, so its samples reach Compute through dataSamples.
        dependencies.RegisterInputs(this.InputTimeSeries!);
    }

    protected override void OnInitialize(IPeriodicComputeMethodConfiguration configuration)
    {
        configuration.SetupPeriod(this.AggregationPeriod).InLocalTime(configuration.ServiceProvider.GetService<ITimeService>());
        // The window runs for the aggregation period less one second and includes the beginning
        // data sample, so ComputeVolume has a reading to start from.
        configuration.SetupInputWindow(this.InputTimeSeries!)
                     .TakeAfter(this.AggregationPeriod - TimeSpan.FromSeconds(1))
                     .IncludeBeginningDataSample();
    }

    protected override void OnValidate(IObjectValidationContext context)
    {
        // This error is added on every validation, so validation always reports at least this one
        // error, whatever the settings.
        context.AddError(new ObjectValidationError(ObjectValidationErrorType.Error, Invariant($"Obsolete method '{GeneralResources.FlowToVolume}'")));
        context.CheckEntityReferenceIsNotNull(this, this.InputTimeSeriesReference);
        if (this.TimeUnit == TimeUnits.Unspecified)
        {
            context.AddError(new ObjectValidationError(ObjectValidationErrorType.Error, GeneralResources.TimeUnitIsRequired.FormatCurrentCulture()));
        }
    }

    /// <summary>
    /// Each reading counts from its own time to the next one, and the last reading counts up to the
    /// period end. Readings at 0 and 30 minutes of 2 and 4 per minute, closed at 60 minutes, give
    /// 2×30 + 4×30 = 180. An empty input throws in First().
    /// </summary>
    private double ComputeVolume(DataSample<double>[] inputData, DateTime time)
    {
        var firstDataSample = inputData.First();
        var lastDataSample  = inputData.Last();

        var beginningDataSample = firstDataSample;
        var volume              = 0.0;
        foreach (var endingDataSample in inputData.Skip(1))
        {
            volume               += this.CalculateVolume(beginningDataSample, endingDataSample);
            beginningDataSample  =  endingDataSample;
        }

        // The closing segment ends at time + AggregationPeriod, so time is taken as the period
        // start. With a single reading, all of the volume comes from this line: 3 per minute over
        // a 60-minute period gives 180.
        volume += this.CalculateVolume(beginningDataSample, new DataSample<double>(time + this.AggregationPeriod, lastDataSample.Value));
        return volume;
    }

    private double CalculateVolume(DataSample<double> previous, DataSample<double> datasample)
    {
        // The previous reading's value is held until the next reading. For example, 2 per minute
        // from 0 to 30 minutes gives 60, and the later reading's value isn't used for that span.
        var time            = datasample.Time - previous.Time;
        var timeInUnit      = this.ApplyTimeUnit(time);
        return previous.Value * timeInUnit;
    }

    private double ApplyTimeUnit(TimeSpan time)
    {
        // The same 90-second span gives 90 in Seconds, 1.5 in Minutes and 0.025 in Hours.
        switch (this.TimeUnit)
        {
            case TimeUnits.Hours:
                return time.TotalHours;
            case TimeUnits.Minutes:
                return time.TotalMinutes;
            case TimeUnits.Seconds:
                return time.TotalSeconds;
            default:
                throw new NotSupportedException();
        }
    }
}
