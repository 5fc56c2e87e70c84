/*
 * Holds a weir's export flags and its event time series, and builds daily analyses between start
 * and end. GetStandardAnalysis adds overflow duration first, then volume, then rain, and runs each
 * only when its flag is set. The duration comes from the weir's attached "Duration1h" series,
 * aggregated over full daily intervals, with missing days set to zero and values divided by 60.
 * Volume and rain reuse the builders on SandreProperties. The event series is persisted through a
 * reference wrapper that EventTimeSeries exposes.
 */
#nullable enable

using System;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Monitoring.Sandre.Entities;
using System.Linq;
using System.Collections.Generic;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s.Runtime;
using FendaVia.Influx.Monitoring.Sandre.Exceptions;
using FendaVia.Em2s;
using FendaVia.Influx.Entities.TimeSeries;
using FendaVia.Influx.TimeSeries;

using DataMemberAttribute = System.Runtime.Serialization.DataMemberAttribute;
using DataContractAttribute = System.Runtime.Serialization.DataContractAttribute;
using FendaVia.Influx.Hierarchies;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.SandreProperties))]
public class SandreOverflowProperties : SandreProperties
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SandreOverflowProperties"></see> class.
    /// </summary>
    public SandreOverflowProperties()
    {
        // The reference is created here so that EventTimeSeries can be read or set right after
        // construction.
        EventTimeSeriesReference = new ScalarTimeSeriesReference(true);
    }

    /// <summary>
    /// Reads and writes go through EventTimeSeriesReference, which is serialized under the name
    /// EventTimeSeries.
    /// </summary>
    public ScalarTimeSeries? EventTimeSeries
    {
        get { return EventTimeSeriesReference.Instance; }
        set { EventTimeSeriesReference.Instance = value; }
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.ExportVolume))]
    public bool ExportVolume { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.ExportRain))]
    public bool ExportRain { get; set; }

    /// <summary>
    /// When true, the entity store must contain a Sandre parameter with code 1782, or
    /// GetStandardAnalysis throws.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.ExportOverflowDuration))]
    public bool ExportOverflowDuration { get; set; }

    /// <summary>
	/// Gets or sets the event time series reference.
	/// </summary>
	/// <value>The event time series reference.</value>
    [DataMember(Name = nameof(EventTimeSeries))]
	[ConfigurationPersistable]
	[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.EventTimeSeries))]
    private ScalarTimeSeriesReference EventTimeSeriesReference { get; set; }

	internal override Analysis[] GetStandardAnalysis(DateTime start, DateTime end, SandreSettings settings, IExecutionEntityStore entityStore,
                                                            ITimeService timeService, Influx.Hierarchies.IHierarchyService hierarchyService,
                                                            ITimeSeriesDataContainerManager dataContainerManager, IDataSamplesCommentManager dataSamplesCommentManager)
    {
        // This query is lazy. SingleOrDefault below enumerates it and throws if more than one
        // parameter has code 1782.
        var sandreParameters = entityStore.Entities.OfType<SandreParameter>();
        var analyses = new List<Analysis>();
        var weir = Entity as Weir;
        // Daily intervals from start to end are computed with the time service, and only the
        // duration branch uses them.
        var computePeriod = start.CreateFullDailyUTCIntervalsBasedOnLocalTime(end, timeService);

        if (ExportOverflowDuration)
        {
            var overflowParameter = sandreParameters.SingleOrDefault(e => e.Code == 1782);

            if (overflowParameter is null)
            {
                // A missing parameter fails the whole export instead of skipping duration, and the
                // exception carries the missing code.
                throw new MissingSandreParameterException() { Code = 1782u };
            }

            // If no series is attached under this name, the duration branch adds nothing and
            // raises no error.
            var rawOverflow = weir!.GetAttachedScalarTimeSeries("Duration1h");

            if (rawOverflow is not null)
            {
                var overflowDataSamples = rawOverflow.GetDataSamples(start, end);

                // Days without data become 0 before the division. For example, a daily aggregate
                // of 180 becomes 3.
                var inMinutes = computePeriod.
                    AggregateDataSamples(overflowDataSamples).
                    ReplaceMissing(0).
                    Select(d => d.DuplicateWithValue(d.Value / 60)); //Export in minutes

                // The fraction and support codes are fixed, and the raw series is attached as the
                // variable's source, not the aggregated values.
                var variable = new SandreVariable() { AnalysedFraction = "23", Support = "3", Parameter = overflowParameter, TimeSeries = rawOverflow };
                // The unit comes from the store's SandreSettings singleton, not from the settings
                // parameter.
                var unit = entityStore.GetSingleton<SandreSettings>().GetSandreUnit("203");

                var analysis = BuildAnalysis(variable, "0", unit, inMinutes.ToArray(), dataContainerManager, dataSamplesCommentManager);
                analyses.AddRange(analysis);
            }
        }

        if (ExportVolume)
        {
            // A weir without a Flow gives a null series, which is passed to BuildVolumeAnalyses as
            // is.
            var dailyVolumeTimeSeries = weir!.Flow?.DailyVolumeTimeSeries;

            var dailyVolumeAnalyses = BuildVolumeAnalyses(dailyVolumeTimeSeries, start, end, entityStore, timeService, dataContainerManager, dataSamplesCommentManager);

			if (dailyVolumeAnalyses is not null)
            {
                analyses.AddRange(dailyVolumeAnalyses);
            }
        }

        if (ExportRain)
        {
            var rainArea = hierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(Entity!);

            // As in the flowmeter case, a weir with no rain area yields no rain series when rain
            // export is on.
            var rainSerie = rainArea?.GetRawRainTimeSeries();

            var dailyRainAnalyses = BuildRainAnalyses(rainSerie, start, end, entityStore, timeService, dataContainerManager, dataSamplesCommentManager);

			if (dailyRainAnalyses is not null)
            {
                analyses.AddRange(dailyRainAnalyses);
            }
        }

		// The result holds duration, then volume, then rain analyses, and is empty when no flag is
		// set.
		return analyses.ToArray();
    }
}
