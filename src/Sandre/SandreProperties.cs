/*
 * Turns an entity's configured SANDRE variables into sampling records. Each variable's time series
 * is read over a range built on local days, converted to the chosen unit, optionally aggregated
 * and turned into analyses, and any analyses a derived type supplies are added after them.
 * GetPrelevements is the entry point: it groups all analyses by support and then by sample time,
 * so each group becomes one Prelevement. Comments, unit codes and accreditation values are looked
 * up per variable or sample, from the comment manager and the SandreSettings singleton. Derived
 * types add analyses by overriding GetStandardAnalysis, and the rain and volume helpers build
 * those from a fixed parameter code.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.Sandre.Entities;
using FendaVia.Influx.Monitoring.Sandre.Exceptions;
using FendaVia.Influx.TimeSeries;
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Name = "SandreProperties", Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
public abstract class SandreProperties : AttachedProperty<InfluxEntity>
{
    /// <summary>
    /// Starts with an empty variable list, so GetExtraAnalysis yields nothing until variables are
    /// configured.
    /// </summary>
    protected SandreProperties()
    {
        Variables = new List<SandreVariable>();
        Localisation = SandreLocalisation.A1;
    }

    [DataMember]
    [MaxLength(25)]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Name) )]
    public string Name { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Code))]
    public string Code { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Localisation))]
    public SandreLocalisation Localisation { get; set; }

    /// <summary>
    /// Each entry yields its own analyses in GetExtraAnalysis, and every entry must carry a
    /// Parameter or the whole call throws before any series is read.
    /// </summary>
    [DataMember(Name = "Variables")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Variables))]
    public List<SandreVariable> Variables { get; set; }

    /// <summary>
    /// Builds every analysis first and only then partitions them, so a failure in either source
    /// aborts the call with no partial result.
    /// </summary>
    public Prelevement[] GetPrelevements(DateTime start, DateTime end, IExecutionEntityStore entityStore, 
                                         ITimeService timeService, IHierarchyService hierarchyService,
                                         ITimeSeriesDataContainerManager dataContainerManager, IDataSamplesCommentManager dataSamplesCommentManager)
    {
        ValidationHelper.IsNotNull(entityStore);
        var settings = entityStore.GetSingleton<SandreSettings>();
        var prelevements = new List<Prelevement>();
        var analyses = new List<Analysis>();
        // Extra analyses are added before standard ones, and GroupBy keeps source order, so inside
        // each Prelevement the variable-based analyses come first.
        var extraAnalysis = GetExtraAnalysis(start, end, settings, timeService, dataContainerManager, dataSamplesCommentManager);
        var standardAnalysis = GetStandardAnalysis(start, end, settings, entityStore, timeService, hierarchyService, dataContainerManager, dataSamplesCommentManager);

        analyses.AddRange(extraAnalysis);
        analyses.AddRange(standardAnalysis);

        var groupedBySupport = analyses.GroupBy(e => e.Support).ToDictionary(e => e.Key, a => a.ToList());
        foreach (var setOfanalysesWithSameSupport in groupedBySupport.Keys)
        {
            var analyseWithSameSupportGroupByDate = groupedBySupport[setOfanalysesWithSameSupport].GroupBy(e => e.Sample.Time).ToDictionary(e => e.Key, a => a.ToList());

            foreach (var dateOfanalysesWithSameSupport in analyseWithSameSupportGroupByDate.Keys)
            {
                // Makes one Prelevement per distinct support and sample time. For example,
                // analyses A and B with support "3" at 06:00 and C with support "3" at 07:00 give
                // two prelevements, the first holding A and B.
                Prelevement prelevement = new Prelevement(dateOfanalysesWithSameSupport, setOfanalysesWithSameSupport);
                prelevement.Analysis = analyseWithSameSupportGroupByDate[dateOfanalysesWithSameSupport];
                prelevements.Add(prelevement);
            }
        }

        return prelevements.ToArray();

    }

    /// <summary>
    /// The base version contributes no analyses; derived types override it to add their own, which
    /// GetPrelevements merges after the variable-based ones.
    /// </summary>
    internal virtual Analysis[] GetStandardAnalysis(DateTime start, DateTime end, SandreSettings settings, 
                                                    IExecutionEntityStore entityStore,
                                                    ITimeService timeService, IHierarchyService hierarchyService,
                                                    ITimeSeriesDataContainerManager dataContainerManager, IDataSamplesCommentManager dataSamplesCommentManager)
    {
        return new Analysis[] { };
    }

    /// <summary>
    /// Copies the variable's descriptive fields onto one Analysis per sample, so callers control
    /// the sample set and the unit while this method only maps.
    /// </summary>
    protected Analysis[] BuildAnalysis(SandreVariable variable, string accreditation, SandreUnit sandreUnit, DataSample<double>[] samples, ITimeSeriesDataContainerManager dataContainerManager, IDataSamplesCommentManager dataSamplesCommentManager)
    {
        // A null variable and a variable without a Parameter both end here, because the parameter
        // code is needed for every analysis.
        if (variable?.Parameter == null)
            throw new MissingSandreParameterException();
                        
        var analysis = new List<Analysis>();
        // An empty samples array gives an empty result, and each sample that remains after
        // RemoveNullOrMissing yields exactly one analysis.
        foreach (var sample in DataSampleExtensions.RemoveNullOrMissing(samples))
        {
            // Fetches the comment at the sample's exact time, which blocks on two async calls for
            // every sample.
            var comment = GetDataSamplesComments(sample.Time, variable.TimeSeries, dataContainerManager, dataSamplesCommentManager);
            var sapreAnalysis = new Analysis(sample)
            {
                Accreditation = accreditation,
                Comment = comment,
                Support = variable.Support,
                AnalysedFraction = variable.AnalysedFraction,
                DetectionLimit = variable.DetectionThreshold,
                SaturationLimit = variable.SaturationThreshold,
                QuantificationLimit = variable.QuantificationThreshold,
                ParameterCode = variable.Parameter.Code.ToString()
            };

            if (variable.Lab != null)
            {
                sapreAnalysis.LabName = variable.Lab.Name;
                sapreAnalysis.LabCode = variable.Lab.Code;
            }

            // With no mapped unit, Unit and DecimalOffset keep the Analysis defaults. A unit whose
            // code is blank or whitespace is written as an empty string instead.
            if (sandreUnit != null)
            {
                sapreAnalysis.Unit = !string.IsNullOrWhiteSpace(sandreUnit.Code) ? sandreUnit.Code : string.Empty;
                sapreAnalysis.DecimalOffset = sandreUnit.DecimalOffset;
            }

            analysis.Add(sapreAnalysis);
        }

        return analysis.ToArray();
    }

    /// <summary>
    /// Builds analyses for a rain series from a fixed parameter, support and fraction.
    /// Accreditation is fixed at "0", so lab accreditations in the settings are not consulted.
    /// </summary>
    protected Analysis[] BuildRainAnalyses(ScalarTimeSeries timeSeries, DateTime start, DateTime end, 
                                           IExecutionEntityStore entityStore,
                                           ITimeService timeService, ITimeSeriesDataContainerManager dataContainerManager,
                                           IDataSamplesCommentManager dataSamplesCommentManager)
    {
        // A missing series or a range whose end precedes its start yields no analyses instead of
        // an error.
        if (timeSeries == null || end < start)
            return Array.Empty<Analysis>();
        
        // SingleOrDefault throws if two parameters share this code. When none matches, the
        // exception thrown below carries the code so the missing parameter can be identified.
        var parameter = entityStore.Entities.OfType<SandreParameter>().SingleOrDefault(sp => sp.Code == 1553);
        if (parameter == null)
        {
            throw new MissingSandreParameterException() { Code = 1553 };
        }
        
        var sandreVariable = new SandreVariable() { Support = "3", AnalysedFraction = "23", Parameter = parameter };

        var aggregateDailySumWithDefaultValue = 
            timeSeries.GetDataSamples(start, end)
                      .RemoveNullOrMissing()
                      .AggregateDailySumWithDefaultValue(start, end, timeService);

        // The unit comes from the settings singleton by its SANDRE code, not from the series' own
        // quantity.
        var sandreUnit = entityStore.GetSingleton<SandreSettings>() .GetSandreUnit("184");

        return BuildAnalysis(sandreVariable, "0", sandreUnit, aggregateDailySumWithDefaultValue, dataContainerManager, dataSamplesCommentManager);
    }
    
    /// <summary>
    /// Works like BuildRainAnalyses and differs only in the parameter code and the unit code it
    /// resolves.
    /// </summary>
    protected Analysis[] BuildVolumeAnalyses(ScalarTimeSeries timeSeries, DateTime start, DateTime end, 
                                             IExecutionEntityStore entityStore,
                                             ITimeService timeService, ITimeSeriesDataContainerManager dataContainerManager,
                                             IDataSamplesCommentManager dataSamplesCommentManager)
    {
        if (timeSeries == null || end < start)
            return Array.Empty<Analysis>();
        

        var parameter = entityStore.Entities.OfType<SandreParameter>().SingleOrDefault(sp => sp.Code == 1552);
        if (parameter == null)
        {
            throw new MissingSandreParameterException() { Code = 1552 };
        }

        var sandreVariable = new SandreVariable() { AnalysedFraction = "23", Support = "3", Parameter = parameter };

        var aggregateDailySumWithDefaultValue =
                timeSeries.GetDataSamples(start, end)
                          .RemoveNullOrMissing()
                          .AggregateDailySumWithDefaultValue(start, end, timeService);

        var sandreUnit = entityStore.GetSingleton<SandreSettings>().GetSandreUnit("120");
        return BuildAnalysis(sandreVariable, "0", sandreUnit, aggregateDailySumWithDefaultValue, dataContainerManager, dataSamplesCommentManager);
    }

    /// <summary>
    /// Produces analyses for every configured variable, in list order, using each variable's own
    /// unit, aggregation and accreditation.
    /// </summary>
    private Analysis[] GetExtraAnalysis(DateTime start, DateTime end, SandreSettings settings,
                                        ITimeService timeService,
                                        ITimeSeriesDataContainerManager dataContainerManager, 
                                        IDataSamplesCommentManager dataSamplesCommentManager)
    {
        // Checks every variable up front, null entries included, so a single bad entry throws
        // before any data is fetched.
        if (Variables.Any(v => v?.Parameter == null))
            throw new MissingSandreParameterException();

        var analysis = new List<Analysis>();
        foreach (var variable in Variables)
        {
            var accreditation = GetAccreditation(settings, variable);

            // An explicit variable unit wins. Otherwise the series quantity's unit is used, and
            // with neither the unit stays null.
            var unit = variable.Unit;
            if (unit == null && variable.TimeSeries.Quantity != null)
                unit = variable.TimeSeries.Quantity.Unit;

            var sandreUnit = settings.GetSandreUnit(unit);

            // The read range is widened to whole local days expressed in UTC, so aggregation sees
            // complete days.
            var period = start.CreateFullDailyUTCIntervalsBasedOnLocalTime(end, timeService);

            var samplesTmp = variable.TimeSeries.GetDataSamples(period.StartTime, period.EndTime).RemoveNullOrMissing();
            // Values are converted only when the variable names a different unit than the one the
            // series stores. When the two match, or either is missing, the raw values pass
            // through.
            if (samplesTmp.Length != 0 &&
                unit != null &&
                variable.TimeSeries.Quantity != null &&
                variable.TimeSeries.Quantity.Unit != null &&
                variable.TimeSeries.Quantity.Unit != unit)
            {
                var samplesBuilder = samplesTmp.Select(d => new DataSampleBuilder<double>(d)).ToList();
                // Converts each value from the series' unit into the variable's unit, before any
                // aggregation, so aggregates are computed in the target unit.
                samplesBuilder.ForEach(v => v.Value = variable.TimeSeries.Quantity.Unit.ConvertTo(v.Value, unit));

                samplesTmp = samplesBuilder.Select(d => d.Build()).ToArray();
            }

            if (variable.AggregationFunction != AggregationFunction.None)
            {
                // Aggregation runs over the widened daily period, not over the caller's raw start
                // and end.
                samplesTmp = InfluxDataSampleHelper.AggregateDataSamples(period, variable.AggregationFunction, samplesTmp);
            }

            var samples = BuildAnalysis(variable, accreditation, sandreUnit, samplesTmp, dataContainerManager, dataSamplesCommentManager);

            analysis.AddRange(samples);
        }

        return analysis.ToArray();
    }

    /// <summary>
    /// Returns "0" without a lab or without an accreditation record for that lab. It returns "2"
    /// when the lab has a record, and "1" when that record lists the variable's parameter exactly
    /// once.
    /// </summary>
    private static string GetAccreditation(SandreSettings settings, SandreVariable variable)
    {
        var accreditation = "0";

        if (variable.Lab != null)
        {
            // SingleOrDefault throws if the settings hold two accreditation records for the same
            // lab.
            var labAccreditation = settings.Accreditations.SingleOrDefault(e => e.Lab == variable.Lab);
            if (labAccreditation != null)
            {
                accreditation = "2";
                // A parameter listed twice counts 2 and so leaves the value at "2", not "1".
                var labAccredited = labAccreditation.Parameters.Where(e => e == variable.Parameter).Count();
                if (labAccredited == 1)
                    accreditation = "1";
            }
        }

        return accreditation;
    }

    /// <summary>
    /// Returns the most recently updated comment recorded at exactly this time, or null at the
    /// first missing step.
    /// </summary>
    private DataSamplesComment GetDataSamplesComments(DateTime time, ScalarTimeSeries timeSeries, ITimeSeriesDataContainerManager dataContainerManager, IDataSamplesCommentManager dataSamplesCommentManager)
    {
        if (timeSeries == null)
            return null;
        // Blocks on the async container lookup. This runs once for each sample passed to
        // BuildAnalysis.
        var container = dataContainerManager.GetDefaultAsync().GetAwaiter().GetResult();
        var criteria = new DataSamplesCommentCriteria(new IntervalTime(time, time));
        var comments = dataSamplesCommentManager.FindAsync(container, timeSeries, criteria).GetAwaiter().GetResult();

        if (comments == null)
            return null;

        var times = comments.Times;
        if (times == null)
            return null;

        // Only the first time entry is used, because the query spans the single instant from time
        // to time.
        var commentTime = times.FirstOrDefault();
        if (commentTime == null)
            return null;

        var innerComments = commentTime.Comments;
        if (innerComments == null)
            return null;

        // Sorting ascending by update time and taking the last element picks the newest comment,
        // and an empty list gives null.
        return innerComments.OrderBy(c => c.UpdatedDateTime).LastOrDefault();
    }
}
