/*
 * Describes one waste entry of a Sandre report and turns its configured time series into Rejet
 * records. Parameter, TimeSeries, Unit and WasteDestination are public wrappers over private
 * entity references, and those references are what gets serialized and persisted under the public
 * names. GetRejets first checks its inputs. It then resolves a unit code from SandreSettings,
 * limits the period to 366 days, reads the samples once and aggregates them per day, and
 * optionally over the whole period as well. Validate reports the same missing-aggregation case
 * that makes GetRejets return nothing, so configuration validation can flag it before any export
 * runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Monitoring.Sandre.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Waste))]
public class SandreWaste : IValidatableObject
{
    // ReSharper disable once InconsistentNaming
    private static readonly TraceSource TraceSource = Consts.CreateTraceSource();

    /// <summary>
    /// Aggregation defaults to Sum, so a new instance passes Validate. Support starts as "3". The
    /// references are created here so the wrapper properties of a new instance have an object to
    /// forward to.
    /// </summary>
    public SandreWaste()
    {
        this.ParameterReference = new EntityReference<SandreParameter>();
        this.TimeSeriesReference = new ScalarTimeSeriesReference();
        this.UnitReference = new EntityReference<Unit>();
        Support = "3";
        this.AggregationFunction = AggregationFunction.Sum;
        this.WasteDestinationReference = new EntityReference<WasteDestination>();
    }

    public SandreParameter Parameter
    {
        get => this.ParameterReference.Instance;
        set => this.ParameterReference.Instance = value;
    }


    [ShowTimeSeriesInHierarchy]
    public ScalarTimeSeries TimeSeries
    {
        get => this.TimeSeriesReference.Instance;
        set => this.TimeSeriesReference.Instance = value;
    }
    [DataMember]
    [Required]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Support))]
    public string Support { get; set; }

    [DataMember]
    [Required]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.AggregationFunction))]
    public AggregationFunction AggregationFunction { get; set; }

    /// <summary>
    /// When true, GetRejets adds one record covering the whole period in front of the daily
    /// records. The daily records are produced either way.
    /// </summary>
    [DataMember]
    [Required]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.AggregateOnExportPeriod))]
    public bool AggregateOnExportPeriod { get; set; }
    public WasteDestination WasteDestination
    {
        get => this.WasteDestinationReference.Instance;
        set => this.WasteDestinationReference.Instance = value;
    }

    public Unit Unit
    {
        get => this.UnitReference.Instance;
        set => this.UnitReference.Instance = value;
    }

    /// <summary>
    /// Persisted under the name Parameter and marked as a required reference for configuration.
    /// GetRejets also throws on its own if the parameter is null.
    /// </summary>
    [DataMember(Name = nameof(Parameter))]
    [ConfigurationPersistable]
    [RequiredEntityReference]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Parameter))]
    private EntityReference<SandreParameter> ParameterReference { get; set; }

    /// <summary>
    /// Unlike the other references, this one carries no RequiredEntityReference, so configuration
    /// can leave it empty. GetRejets then throws NotSupportedException.
    /// </summary>
    [DataMember(Name = nameof(WasteDestination))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Destination))]
    private EntityReference<WasteDestination> WasteDestinationReference { get; set; }

    [DataMember(Name = nameof(TimeSeries))]
    [ConfigurationPersistable]
    [RequiredEntityReference]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.TimeSeries))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private ScalarTimeSeriesReference TimeSeriesReference { get; set; }

    [DataMember(Name = nameof(Unit))]
    [ConfigurationPersistable]
    [RequiredEntityReference]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Unit))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private EntityReference<Unit> UnitReference { get; set; }

    /// <summary>
    /// Returns the optional whole-period record first, followed by one record per day that has a
    /// valid, non-missing aggregate. ComputePeriod holds the day count for the whole-period record
    /// and 1 for each daily record.
    /// </summary>
    public Rejet[] GetRejets(System.DateTime start, System.DateTime end, SandreSettings settings,ITimeService timeService)
    {
        // The missing parameter, destination and settings cases throw before the aggregation check
        // runs, so they are reported even when the function is None.
        if (this.Parameter == null)
        {
            throw new NotSupportedException("A parameter is required to generate the waste section of sandre report");
        }
        if (this.WasteDestination == null)
        {
            throw new NotSupportedException("A destination is required to generate the waste section of sandre report");
        }
        if (settings == null)
        {
            throw new NotSupportedException("the entity Sandre Settings is required to generate the waste section of sandre report");
        }
        // None is logged and yields an empty array rather than an exception. Validate reports this
        // same case as an error.
        if(this.AggregationFunction==AggregationFunction.None)
        {
            TraceSource.TraceWarning("An aggregation function is required on sandre waste");
            return Array.Empty<Rejet>();
        }
        var rejets=new List<Rejet>();
        // Stays empty when no Unit is set or when settings has no entry for it. SingleOrDefault
        // throws if settings lists the same unit more than once.
        string unitCode=string.Empty;
        if (this.Unit != null)
        {
            var unit = settings.Units.SingleOrDefault(e => e.Unit == this.Unit);
            if (unit != null)
            {
                unitCode = unit.Code;
            }
        }
        // TimeSpan.Days keeps only whole days. A start of 1 Jan 00:00 and an end of 3 Jan 12:00
        // give 2, and any span shorter than one day gives 0.
        var computePeriod = (end - start).Days;//"si le rythme de restitution est supérieure ou égal à 1 jour, période couverte en jour dans le cas contraire periodeCalcul = 0"
        var startTime = start;
        //Max compute waste information for 366 days !
        if (computePeriod > 366)
        {
            // For example, a 400-day request keeps end, moves the start to end minus 366 days and
            // reports ComputePeriod 366, so only the latest 366 days are exported.
            TraceSource.TraceWarning("The maximal computed period for waste information is 366 days, start time will be updated");
            computePeriod = 366;
            startTime = end.AddDays(-366);
        }

        // Samples are read over this interval, built from startTime, end and the time service,
        // rather than over the raw start and end. The same interval also drives the daily buckets
        // below.
        var fullScalarTimeSeriesInterval = startTime.CreateFullDailyUTCIntervalsBasedOnLocalTime(end, timeService);
        var values = this.TimeSeries.GetDataSamples(fullScalarTimeSeriesInterval.StartTime, fullScalarTimeSeriesInterval.EndTime);

        if (this.AggregateOnExportPeriod)
        {
            // Aggregates every sample of the interval into one value. No record is added when the
            // result has no value.
            var v = InfluxDataSampleHelper.AggregateDataSamples(this.AggregationFunction, values);
            if (v.HasValue)
            {
                var rejet = new Rejet
                {
                    DestinationCode = this.WasteDestination.DownstreamCode,
                    DestinationType = this.WasteDestination.Type,
                    Time = fullScalarTimeSeriesInterval.StartTime, // the period runs ComputePeriod days from its first time
                    ComputePeriod = computePeriod,
                    Parameter = this.Parameter.Code.ToString(),
                    Support = this.Support,
                    Unit = unitCode,
                    Value=v.Value
                };
                rejets.Add(rejet);
            }
        }

        // Per-day aggregation over the same interval with the same function. Only valid,
        // non-missing results become records, each dated at its sample time with ComputePeriod 1.
        var aggregated = InfluxDataSampleHelper.AggregateDataSamples(fullScalarTimeSeriesInterval, this.AggregationFunction, values);

        var dailyRejets = aggregated.Where(sample => sample.IsValidAndNotMissing()).Select(sample => new Rejet
        {
            DestinationCode = this.WasteDestination.DownstreamCode,
            DestinationType = this.WasteDestination.Type,
            Time = sample.Time,
            ComputePeriod = 1,
            Parameter = this.Parameter.Code.ToString(),
            Support = this.Support,
            Unit = unitCode,
            Value = sample.Value
        });

        rejets.AddRange(dailyRejets);
        return rejets.ToArray();
    }





    #region IValidatableObject implementation

    /// <summary>
    /// Yields a single error, and only when AggregationFunction is None. The other fields rely on
    /// their attribute-based checks.
    /// </summary>
    public IEnumerable<ObjectValidationError> Validate()
    {
        if (this.AggregationFunction == AggregationFunction.None)
        {
            yield return new ObjectValidationError(ObjectValidationErrorType.Error, SandreResource.AggregationRequired);
        }
    }

    #endregion

}
