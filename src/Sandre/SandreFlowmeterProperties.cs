/*
 * Holds a flowmeter's export flags and builds its daily analyses between start and end.
 * GetStandardAnalysis collects rain analyses first, then volume analyses, and adds each group only
 * when its flag is set. Rain data comes from the nearest rain area ancestor in the default
 * hierarchy, and volume data from the flow's daily volume series. Both are built by
 * BuildRainAnalyses and BuildVolumeAnalyses on SandreProperties, and a null result from either is
 * skipped.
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
using FendaVia.Influx.TimeSeries;

using DataMemberAttribute = System.Runtime.Serialization.DataMemberAttribute;
using DataContractAttribute = System.Runtime.Serialization.DataContractAttribute;
using FendaVia.Influx.Hierarchies;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.SandreProperties))]
public class SandreFlowmeterProperties : SandreProperties
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SandreFlowmeterProperties"></see> class.
    /// </summary>
    public SandreFlowmeterProperties()
    {
        // New flowmeter properties start with localisation A3.
        Localisation = SandreLocalisation.A3;
    }

    /// <summary>
    /// When true, GetStandardAnalysis adds analyses built from the flow's daily volume series.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.ExportVolume))]
    public bool ExportVolume { get; set; }

    /// <summary>
    /// When true, GetStandardAnalysis adds analyses built from the raw rain series of the nearest
    /// rain area ancestor.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.ExportRain))]
    public bool ExportRain { get; set; }

    internal override Analysis[] GetStandardAnalysis(DateTime start, DateTime end, SandreSettings settings, IExecutionEntityStore entityStore, ITimeService timeService,
        Influx.Hierarchies.IHierarchyService hierarchyService, ITimeSeriesDataContainerManager dataContainerManager, IDataSamplesCommentManager dataSamplesCommentManager)
    {
        var analyses = new List<Analysis>();

        // Only the volume branch reads this cast result, while the rain branch works from Entity
        // directly.
        var entity = Entity as FlowMeter;

        if (ExportRain)
        {
            // With no rain area ancestor, rainArea is null, so rainSerie is null too and is passed
            // to BuildRainAnalyses as is.
            var rainArea = hierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(Entity!);

            var rainSerie = rainArea?.GetRawRainTimeSeries();

            var dailyRainAnalyses = BuildRainAnalyses(rainSerie, start, end, entityStore, timeService, dataContainerManager, dataSamplesCommentManager);

            if (dailyRainAnalyses is not null)
            {
                analyses.AddRange(dailyRainAnalyses);
            }
        }

        if (ExportVolume)
        {
            // A flowmeter without a Flow gives a null series, which is passed to
            // BuildVolumeAnalyses as is.
            var dailyVolumeTimeSeries = entity!.Flow?.DailyVolumeTimeSeries;

            var dailyVolumeAnalyses = BuildVolumeAnalyses(dailyVolumeTimeSeries, start, end, entityStore, timeService, dataContainerManager, dataSamplesCommentManager);

            if (dailyVolumeAnalyses is not null)
            {
                analyses.AddRange(dailyVolumeAnalyses);
            }
        }

		// The result holds rain analyses first, then volume analyses, and is empty when neither
		// flag is set.
		return analyses.ToArray();
    }
}
