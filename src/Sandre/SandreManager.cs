/*
 * Reads, creates, deletes and locks daily structure-event samples on scalar event series attached
 * to sewage structures and weirs under a hierarchy entity. Measuring points are gathered from the
 * scenarios below that entity and deduplicated by event series id. Each series' valid samples are
 * then grouped per calendar day into one event, carrying the latest comment found at its first
 * sample. Creation first checks that no target series already holds valid samples in the period,
 * then writes one raw sample per day and optionally one comment covering all written times. Lock
 * reads walk every structure of a scenario, collecting event, duration, daily volume and variable
 * series with their lock times, while locking itself is handed to the locker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Alarms;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.AlarmRulesCompute;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.Sandre;

public class SandreManager : ISandreManager
{
    /// <summary>
    /// Not injected: the constructor builds it, so callers cannot substitute another locker.
    /// </summary>
    readonly ITimeSeriesLocker timeSeriesLocker;
    readonly IHierarchyService hierarchyService;
    readonly IDataSamplesCommentManager dataSamplesCommentManager;
    readonly ITimeSeriesDataContainerManager timeSeriesDataContainerManager;
    readonly IExecutionEntityStore executionEntityStore;

    public SandreManager(IHierarchyService hierarchyService, IDataSamplesCommentManager dataSamplesCommentManager, ITimeSeriesDataContainerManager timeSeriesDataContainerManager, IExecutionEntityStore executionEntityStore)
    {
        this.hierarchyService = hierarchyService;
        this.dataSamplesCommentManager = dataSamplesCommentManager;
        this.timeSeriesDataContainerManager = timeSeriesDataContainerManager;
        this.executionEntityStore = executionEntityStore;
        timeSeriesLocker = new TimeSeriesLockerPreservingNewerLockTime();
    }

    public StructureEvents GetStructureEvents(StructureEventsContext context)
    {
        // Blocks synchronously on the async container lookup; the container is only needed for the
        // per-event comment lookups further down.
        var container = timeSeriesDataContainerManager.GetDefaultAsync().GetAwaiter().GetResult();

        // Points are already deduplicated by event series id, so a series reachable from several
        // scenarios reports its events once.
        var measuringPoints = GetMeasuringPoints(context.EntityId);
        var structureEvents = new List<StructureEvent>();
        foreach (var measuringPoint in measuringPoints)
        {
            structureEvents.AddRange(GetStructureEventsFromSeries(measuringPoint.EventSeries, measuringPoint.Entity, context, container));
        }

        return new StructureEvents { Events = structureEvents.ToArray() };
    }
        
    public CanAddStructureEventResult CanAddStructureEvents(CanAddStructureEventContext context)
    {
        // Result lists the series that already hold valid samples in the window; an empty list
        // means nothing conflicts.
        return CanAddStructureEvents(context.Start, context.End, context.EventSeriesIds);
    }

    public async Task CreateStructureEventsAsync(CreateStructureEventContext context)
    {
        var timeSeriesDataContainer = await timeSeriesDataContainerManager.GetDefaultAsync(); 
        // Runs before the loop, so if any one series conflicts an InvalidOperationException is
        // thrown and no series is written.
        ValidateStructureEvents(context);

        foreach (var eventSeriesId in context.EventSeriesIds)
        {
            var eventSeries = executionEntityStore.GetEntity<ScalarTimeSeries>(eventSeriesId);
            // A fresh list per series; it is empty when Start is after End, and then nothing is
            // saved or commented.
            var dataSamples = CreateDataSamplesForPeriod(context.Start, context.End, context.IncidentType);

            if (dataSamples.Any())
            {
                await SaveDataSamplesWithCommentsAsync(timeSeriesDataContainer, eventSeries, dataSamples, context.Comments);
            }
        }
    }

    public void DeleteStructureEvent(Guid eventTimeSeriesId, DateTime date)
    {
        // An unknown id returns silently instead of throwing.
        var timeSeries = executionEntityStore.GetEntity<TimeSeriesBase>(eventTimeSeriesId);
        if (timeSeries == null) return;

        // The day is taken in UTC, so a local time just after midnight can select the previous UTC
        // day; for any time on day D the range is D 00:00:00 to D 23:59:59.
        var startDate = date.ToUniversalTime().Date;
        var endDate = startDate.AddDays(1).AddSeconds(-1);
        var deletionCriteria = new DataSamplesDeletionCriteria(startDate, endDate);
        timeSeries.DeleteDataSamples(deletionCriteria);
    }
        
    public async Task LockSeriesAsync(LockSeriesUpdateRequest request, CancellationToken cancellationToken)
    {
        var container = await timeSeriesDataContainerManager.GetDefaultAsync(cancellationToken)
            .ConfigureAwait(false);
        // Ids whose entity is missing or is not a TimeSeriesBase become null through the as cast
        // before SelectNonNull is applied.
        var seriesToLock = request.SeriesId.SelectNonNull(id => executionEntityStore.GetEntity(id) as TimeSeriesBase);
        await timeSeriesLocker.LockSeriesAsync(seriesToLock.ToArray(), container, request.LockTime, cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task<LockInformation?> GetLockSeriesAsync(Guid scenarioId, CancellationToken cancellationToken)
    {
        var container = await timeSeriesDataContainerManager.GetDefaultAsync(cancellationToken)
            .ConfigureAwait(false);
        // The helper throws when the scenario id is unknown, so this path never yields null.
        return await GetLockInformationFromScenarioAsync(scenarioId, container);
    }

    public List<MeasuringPoint> GetMeasuringPoints(Guid entityId)
    {
        var measuringPoints = new Dictionary<Guid, MeasuringPoint>();
        // Only Scenario descendants of the entity in the default hierarchy are searched;
        // enumeration is lazy, so an unsupported structure type throws inside the loop below.
        var allMeasuringPoints = hierarchyService.GetDescendantsUsingDefaultHierarchy<Scenario>(entityId)
            .SelectMany(scenario => scenario.Structures
                .SelectMany(GetStructureEventTimesSeries));

        foreach (var measuringPoint in allMeasuringPoints)
        {
            // The first point seen for an event series wins; later duplicates, even with a
            // different owning entity, are dropped.
            if (!measuringPoints.ContainsKey(measuringPoint.EventSeries.Id))
            {
                measuringPoints.Add(measuringPoint.EventSeries.Id, measuringPoint);
            }
        }
        return measuringPoints.Values.ToList();
    }

    /// <summary>
    /// Any structure other than sewage or collect throws NotImplementedException, which aborts the
    /// whole measuring-point lookup.
    /// </summary>
    IEnumerable<MeasuringPoint> GetStructureEventTimesSeries(Structure structure) =>
        structure switch
        {
            SewageStructure sewageStructure => GetSewageStructureEventTimesSeries(sewageStructure),
            CollectStructure collectStructure => GetCollectStructureEventTimesSeries(collectStructure),
            _ => throw new NotImplementedException("Only Sewage and Collect structures are implemented yet"),
        };

    /// <summary>
    /// A weir without the overflow property or its event series is skipped here, like the lock
    /// lookup, which checks for null.
    /// </summary>
    static IEnumerable<MeasuringPoint> GetCollectStructureEventTimesSeries(CollectStructure collectStructure)
        => collectStructure.MeasuringPoints
            .OfType<Weir>()
            .Where(point => point.GetAttachedProperty<SandreOverflowProperties>()?.EventTimeSeries != null)
            .Select(point => new MeasuringPoint
            {
                EventSeries = point.GetAttachedProperty<SandreOverflowProperties>().EventTimeSeries,
                Entity = point
            });

    /// <summary>
    /// A sewage structure contributes at most one point, whose entity is the structure itself;
    /// without an event series it contributes none.
    /// </summary>
    IEnumerable<MeasuringPoint> GetSewageStructureEventTimesSeries(SewageStructure sewageStructure)
    {
        if (sewageStructure.EventTimeSeries == null)
            return Enumerable.Empty<MeasuringPoint>().ToList();
        return new List<MeasuringPoint>
        {
            new MeasuringPoint
            {
                EventSeries = sewageStructure.EventTimeSeries,
                Entity = sewageStructure
            }
        };
    }
        
    void ValidateStructureEvents(CreateStructureEventContext context)
    {
        var structureEventsValidation = CanAddStructureEvents(context.Start, context.End, context.EventSeriesIds);
        if (!structureEventsValidation.CanAdd)
        {
            throw new InvalidOperationException("Cannot add structure event - Data samples already exist for the specified period");
        }
    }

    static List<DataSample<double>> CreateDataSamplesForPeriod(DateTime start, DateTime end, double incidentType)
    {
        var dataSamples = new List<DataSample<double>>();
            
        // Steps one day at a time from start, keeping start's time of day; e.g. start day 1 at
        // 06:00 and end day 3 at 05:00 give samples on day 1 and day 2 only, because day 3 at
        // 06:00 is after end.
        for (var date = start; date <= end; date = date.AddDays(1))
        {
            dataSamples.Add(DataSampleHelper.CreateRaw(date, incidentType, true));
        }

        return dataSamples;
    }

    async Task SaveDataSamplesWithCommentsAsync(TimeSeriesDataContainer container, ScalarTimeSeries eventSeries, 
        List<DataSample<double>> dataSamples, string? comments)
    {
        // Samples are saved before the comment check, so a null or whitespace comment still leaves
        // the samples stored.
        eventSeries.SaveDataSamples(dataSamples);
            
        if (string.IsNullOrWhiteSpace(comments)) 
            return;

        // One comment is attached to every time just written, not one comment per sample.
        var commentCreation = new DataSamplesCommentCreation(
            "Default",
            comments,
            dataSamples.Select(sample => sample.Time).ToList());

        await dataSamplesCommentManager.AddAsync(container, eventSeries, commentCreation);
    }

    List<StructureEvent> GetStructureEventsFromSeries(ScalarTimeSeries series, EntityBase structure, StructureEventsContext request, TimeSeriesDataContainer container)
    {
        var structureEvents = new List<StructureEvent>();
        // Grouping uses Time.Date, so samples on the same calendar day collapse into one event;
        // e.g. three samples on one day give NumberOfSamples 3, with Event and Start taken from
        // the first sample in enumeration order.
        var groups = series.GetValidDataSamples(start: request.Start, end: request.End)
            .GroupBy(sample => sample.Time.Date);

        foreach (var group in groups)
        {
            var ds = group.First();
            // The comment lookup runs once per day group and blocks synchronously each time.
            structureEvents.Add(new StructureEvent
            {
                NumberOfSamples = group.Count(),
                Event = ds.Value.ToString(),
                Start = ds.Time,
                StructureName = structure.Name,
                StructureFullName = structure.GetFullName(),
                Comment = GetDataSamplesComment(ds.Time, series, container, dataSamplesCommentManager)?.Message,
                TimeSeriesId = series.Id
            });
        }

        return structureEvents;
    }

    /// <summary>
    /// Looks only at the exact instant of the sample, via an interval whose start and end are
    /// equal; a null series yields null.
    /// </summary>
    DataSamplesComment? GetDataSamplesComment(DateTime time, ScalarTimeSeries? timeSeries, TimeSeriesDataContainer container,
        IDataSamplesCommentManager dataSamplesCommentManager)
    {
        if (timeSeries == null)
            return null;

        var criteria = new DataSamplesCommentCriteria(new IntervalTime(time, time));
        var comments = dataSamplesCommentManager.FindAsync(container, timeSeries, criteria).GetAwaiter().GetResult();
        // Each level may be null; ordering by UpdatedDateTime and taking the last returns the most
        // recently updated comment.
        return comments?.Times?.FirstOrDefault()?.Comments?.OrderBy(c => c.UpdatedDateTime)?.LastOrDefault();
    }
        
    async Task<LockInformation> GetLockInformationFromScenarioAsync(Guid scenarioId, TimeSeriesDataContainer container)
    {
        var scenario = executionEntityStore.GetEntity<Scenario>(scenarioId);
        if (scenario == null)
            throw new InvalidOperationException($"Scenario not found for id: {scenarioId}");
        // Structures are queried concurrently, and WhenAll keeps results in structure order, so
        // the flattened list follows scenario.Structures.
        var allSeriesInStructureList = await Task.WhenAll(scenario.Structures
            .Select(structure => GetStructureLockInformationAsync(structure, container)))
            .ConfigureAwait(false);

        return new LockInformation{SeriesLockInformation =
            allSeriesInStructureList.SelectMany(result => result).ToList()};
    }

    async Task<List<SeriesWithLockInformation>> GetStructureLockInformationAsync(Structure structure, TimeSeriesDataContainer container)
    {
        // Within one structure the series are awaited one after another, in this order: sewage
        // event series, then for each weir its duration, daily volume, overflow event and variable
        // series.
        var allSeries = new List<SeriesWithLockInformation>();
        // Handle SewageStructure events
        if (structure is SewageStructure {EventTimeSeries: not null} sewageStructure)
            allSeries.Add(await GetSeriesWithLockInformationAsync(sewageStructure.EventTimeSeries, sewageStructure.Name, container));

        // Handle measuring points
        var weirs = structure.MeasuringPoints.OfType<Weir>();
        foreach (var weir in weirs)
        {
            // The weir's own name is passed as the structure name, so weir series report the weir
            // rather than the enclosing structure.
            allSeries.AddRange(await GetMeasuringPointsSeriesAsync(weir, weir.Name, container));

            var overflowProperties = weir.GetAttachedProperty<SandreOverflowProperties>();
            if (overflowProperties != null)
                allSeries.AddRange(await GetSandreOverflowPropertiesSeriesAsync(overflowProperties, weir.Name, container));
        }

        return allSeries;
    }

    async Task<List<SeriesWithLockInformation>> GetMeasuringPointsSeriesAsync(Weir weir, string structureName, TimeSeriesDataContainer container)
    {
        var series = new List<SeriesWithLockInformation>();

        // Looked up by attached series name; a weir without it is skipped.
        var duration = weir.GetAttachedScalarTimeSeries("Duration1h");
        if (duration != null)
            series.Add(await GetSeriesWithLockInformationAsync(duration, structureName, container));

        // Flow may be absent, in which case no daily volume series is added.
        var dailyVolume = weir.Flow?.DailyVolumeTimeSeries;
        if (dailyVolume != null)
            series.Add(await GetSeriesWithLockInformationAsync(dailyVolume, structureName, container));

        return series;
    }

    async Task<List<SeriesWithLockInformation>> GetSandreOverflowPropertiesSeriesAsync(SandreOverflowProperties properties, string structureName, TimeSeriesDataContainer container)
    {
        var series = new List<SeriesWithLockInformation>();

        if (properties.EventTimeSeries != null)
            series.Add(await GetSeriesWithLockInformationAsync(properties.EventTimeSeries, structureName, container));

        // Variables is iterated without a null check; variables lacking a series are skipped.
        foreach (var variable in properties.Variables)
        {
            if (variable.TimeSeries != null)
                series.Add(await GetSeriesWithLockInformationAsync(variable.TimeSeries, structureName, container));
        }

        return series;
    }

    async Task<SeriesWithLockInformation> GetSeriesWithLockInformationAsync(TimeSeriesBase series, string structureName, TimeSeriesDataContainer container)
    {
        // The lock time is read from the container separately for each series.
        return new SeriesWithLockInformation
        {
            SeriesId = series.Id,
            SeriesFullName = series.GetFullName(),
            SeriesShortName = series.Name,
            StructureName = structureName,
            LockTime = await series.GetLockTimeAsync(container),
        };
    }
        
    CanAddStructureEventResult CanAddStructureEvents(DateTime start, DateTime end, List<Guid> eventSeriesIds)
    {
        var canAddStructureEventResult = new CanAddStructureEventResult();
        // An empty id list yields a result with no conflicts; ValidateStructureEvents reads CanAdd
        // from this result to block creation.
        foreach (var tsId in eventSeriesIds)
        {
            // Any single valid sample inside start to end marks the series as conflicting.
            var validDataSamples = executionEntityStore.GetEntity<ScalarTimeSeries>(tsId).GetValidDataSamples(start: start, end: end);
            if (validDataSamples.Any())
            {
                canAddStructureEventResult.ConflictEventSeriesIds.Add(tsId);
            }
        }

        return canAddStructureEventResult;
    }
}
