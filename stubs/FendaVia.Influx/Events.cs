// Stand-in for the platform (FendaVia.Influx.Events): event definitions, what an event factory registers (instant and
// period detection methods over input series, with minimal detection and auto-close durations, and details
// content), and the event manager that evaluates them over the samples of a period.
using FendaVia.Em2s;
using FendaVia.Influx.Client;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;

namespace FendaVia.Influx.Events
{
    public enum EventCategory
    {
        Hydraulics,
        Quantity,
        Dysfunction,
        Operational,
    }

    /// <summary>The platform's standard event types.</summary>
    public static partial class StandardEventTypes
    {
        public static readonly StandardEventType OverflowDryWeather = Create(nameof(OverflowDryWeather));
        public static readonly StandardEventType OverflowWetWeather = Create(nameof(OverflowWetWeather));
        public static readonly StandardEventType DECANTING_INDICATION = Create(nameof(DECANTING_INDICATION));
        public static readonly StandardEventType PumpingStationUnavailable = Create(nameof(PumpingStationUnavailable));
        public static readonly StandardEventType SensorFlowThreshold = Create(nameof(SensorFlowThreshold));
        public static readonly StandardEventType SensorLevelThreshold = Create(nameof(SensorLevelThreshold));
        public static readonly StandardEventType SensorHeightThreshold = Create(nameof(SensorHeightThreshold));
        public static readonly StandardEventType SensorVolumeThreshold = Create(nameof(SensorVolumeThreshold));
        public static readonly StandardEventType SpilloverInCaseOfRain = Create(nameof(SpilloverInCaseOfRain));

        private static StandardEventType Create(string name) => new() { Name = name };
    }

    /// <summary>How the values of an event's occurrences make the event's value.</summary>
    public enum StandardEventQuantificationMethods
    {
        Sum,
        Count,
        Max,
        Average,
    }

    /// <summary>How the samples of one occurrence make its value.</summary>
    public enum StandardEventOccurrenceQuantificationMethods
    {
        Integral,
        Count,
        Max,
        Average,
    }

    public enum EventSeverity
    {
        Information,
        Warning,
        Critical,
    }

    /// <summary>Rates an event from its samples.</summary>
    public partial interface IEventSeverityMethod
    {
        EventSeverity Compute(Event @event, IReadOnlyList<EventData> eventData);
    }

    /// <summary>Severity methods giving a fixed severity.</summary>
    public static partial class StandardEventSeverityMethods
    {
        public static readonly IEventSeverityMethod Critical = new Fixed(EventSeverity.Critical);
        public static readonly IEventSeverityMethod Warning = new Fixed(EventSeverity.Warning);
        public static readonly IEventSeverityMethod Information = new Fixed(EventSeverity.Information);

        private sealed class Fixed : IEventSeverityMethod
        {
            private readonly EventSeverity severity;

            public Fixed(EventSeverity severity) => this.severity = severity;

            public EventSeverity Compute(Event @event, IReadOnlyList<EventData> eventData) => this.severity;
        }
    }

    /// <summary>What an event is: id, category, type, name, how it is quantified and rated.</summary>
    public partial class EventDefinition
    {
        private static readonly Dictionary<Guid, EventDefinition> Registered = new();

        public Guid Id { get; private init; }

        public EventCategory Category { get; private init; }

        public StandardEventType Type { get; private init; }

        public LocalizableString Name { get; private init; }

        public StandardEventQuantificationMethods QuantificationMethod { get; private init; }

        public StandardEventOccurrenceQuantificationMethods OccurrenceQuantificationMethod { get; private init; }

        public IEventSeverityMethod SeverityMethod { get; private set; } = StandardEventSeverityMethods.Information;

        public StandardQuantities QuantificationUnit { get; private set; }

        /// <summary>The definitions registered so far, by id.</summary>
        public static IReadOnlyCollection<EventDefinition> RegisteredDefinitions
        {
            get
            {
                lock (Registered)
                {
                    return Registered.Values.ToList();
                }
            }
        }

        public static EventDefinition Create(Guid id, EventCategory category, StandardEventType type, LocalizableString name, StandardEventQuantificationMethods quantificationMethod, StandardEventOccurrenceQuantificationMethods occurrenceQuantificationMethod)
            => new() { Id = id, Category = category, Type = type, Name = name, QuantificationMethod = quantificationMethod, OccurrenceQuantificationMethod = occurrenceQuantificationMethod };

        /// <summary>The same, for a definition given no category (it takes the first one).</summary>
        public static EventDefinition Create(Guid id, StandardEventType type, LocalizableString name, StandardEventQuantificationMethods quantificationMethod, StandardEventOccurrenceQuantificationMethods occurrenceQuantificationMethod)
            => Create(id, default, type, name, quantificationMethod, occurrenceQuantificationMethod);

        public EventDefinition WithSeverityMethod(IEventSeverityMethod method)
        {
            this.SeverityMethod = method;
            return this;
        }

        public EventDefinition WithQuantificationUnit(StandardQuantities unit)
        {
            this.QuantificationUnit = unit;
            return this;
        }

        /// <summary>Registers the definition with the platform (a second definition with the same id replaces the first).</summary>
        public EventDefinition Register()
        {
            lock (Registered)
            {
                Registered[this.Id] = this;
            }

            return this;
        }

        /// <summary>Removes the registrations of the definitions with these ids; gives how many were removed.</summary>
        public static int ClearCustomEventDefinitionRegistration(IEnumerable<Guid> ids)
        {
            lock (Registered)
            {
                return ids.Count(id => Registered.Remove(id));
            }
        }

        public override string ToString() => (string)this.Name;
    }

    /// <summary>One detection result at a time: empty (nothing detected) or a value.</summary>
    public partial class EventData
    {
        public DateTime Time { get; private init; }

        public double Value { get; private init; }

        public bool IsEmpty { get; private init; }

        /// <summary>What the detection method keeps with the sample (for the severity method).</summary>
        public object ContextualData { get; set; }

        public static EventData Create(DateTime time, double value) => new() { Time = time, Value = value };

        public static EventData CreateEmpty(DateTime time) => new() { Time = time, IsEmpty = true };
    }

    /// <summary>An event raised for an entity.</summary>
    public partial class Event
    {
        public EventDefinition Definition { get; init; }

        public IEntityBase Entity { get; init; }

        public DateTime StartTime { get; init; }

        /// <summary>When the event closed; null while it is still open at the end of the evaluated period.</summary>
        public DateTime? EndTime { get; init; }

        public EventSeverity Severity { get; set; }

        public double Value { get; set; }

        public IReadOnlyList<EventData> Data { get; init; }
    }

    /// <summary>What an instant detection method reads: the value of each input series at the instant.</summary>
    public partial class EntityEventInstantDataComputeContext
    {
        private readonly IReadOnlyDictionary<ScalarTimeSeries, DataSample<double>> values;

        public EntityEventInstantDataComputeContext(DateTime time, IReadOnlyDictionary<ScalarTimeSeries, DataSample<double>> values)
        {
            this.Time = time;
            this.values = values;
        }

        public DateTime Time { get; }

        /// <summary>The last sample of the series at or before the instant, or a missing sample.</summary>
        public DataSample<double> Get(ScalarTimeSeries series)
            => series is not null && this.values.TryGetValue(series, out var sample) && sample is not null ? sample : TimeSeries.InfluxDataSampleHelper.CreateMissing(this.Time);
    }

    /// <summary>What a period detection method is given: the period to detect over.</summary>
    public partial class EntityEventDataComputeContext
    {
        public EntityEventDataComputeContext(DateTime startTime, DateTime endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }
    }

    /// <summary>A detection method registered for an entity and a definition.</summary>
    public partial class EntityEventRegistration
    {
        public IEntityBase Entity { get; init; }

        public EventDefinition Definition { get; init; }

        public IReadOnlyList<ScalarTimeSeries> Inputs { get; init; }

        /// <summary>Evaluates the detection over [start, end) and gives its samples in time order.</summary>
        internal Func<DateTime, DateTime, IReadOnlyList<EventData>> Detect { get; init; }

        public TimeSpan MinimalDetectionDuration { get; private set; }

        public TimeSpan CloseDuration { get; private set; }

        public EntityEventRegistration SetMinimalDetectionDuration(TimeSpan duration)
        {
            this.MinimalDetectionDuration = duration;
            return this;
        }

        public EntityEventRegistration SetCloseDuration(TimeSpan duration)
        {
            this.CloseDuration = duration;
            return this;
        }
    }

    /// <summary>What a factory registers its detection methods and details content with.</summary>
    public partial interface IEntityEventDependencies
    {
        IInfluxSettingsService SettingsService { get; }

        IHierarchyService HierarchyService { get; }

        EntityEventRegistration RegisterEventInstantMethod<T>(T entity, EventDefinition definition, Func<T, EntityEventInstantDataComputeContext, EventData> method, params ScalarTimeSeries[] inputs)
            where T : IEntityBase;

        EntityEventRegistration RegisterEventMethod<T>(T entity, EventDefinition definition, Func<T, EntityEventDataComputeContext, IEnumerable<EventData>> method, params ScalarTimeSeries[] inputs)
            where T : IEntityBase;

        void RegisterEventDetailsContent<T>(EventDefinition definition, Action<T, Event, EntityDetails> content);
    }

    public partial interface IEntityEventFactory
    {
        void InitializeEventDependencies(IExecutionEntityStore store, IEntityEventDependencies dependencies);
    }

    /// <summary>The registrations the factories made.</summary>
    public partial class EntityEventDependencies : IEntityEventDependencies
    {
        public EntityEventDependencies(IInfluxSettingsService settings, IHierarchyService hierarchy)
        {
            this.SettingsService = settings;
            this.HierarchyService = hierarchy;
        }

        public IInfluxSettingsService SettingsService { get; }

        public IHierarchyService HierarchyService { get; }

        public List<EntityEventRegistration> Registrations { get; } = new();

        public List<(EventDefinition Definition, Type EntityType, Action<object, Event, EntityDetails> Content)> DetailsContents { get; } = new();

        /// <summary>
        /// The method runs at each time one of the (non-null) input series has a sample in the period, with each
        /// input's last sample at or before that time.
        /// </summary>
        public EntityEventRegistration RegisterEventInstantMethod<T>(T entity, EventDefinition definition, Func<T, EntityEventInstantDataComputeContext, EventData> method, params ScalarTimeSeries[] inputs)
            where T : IEntityBase
        {
            var series = (inputs ?? Array.Empty<ScalarTimeSeries>()).Where(s => s is not null).Distinct().ToList();
            IReadOnlyList<EventData> Detect(DateTime start, DateTime end)
            {
                var all = series.ToDictionary(s => s, s => s.GetDataSamples(DateTime.MinValue, end));
                var times = all.Values.SelectMany(s => s).Select(s => s.Time).Where(t => t >= start && t < end).Distinct().OrderBy(t => t);
                return times.Select(t => method(entity, new EntityEventInstantDataComputeContext(t, all.ToDictionary(a => a.Key, a => a.Value.LastOrDefault(s => s.Time <= t))))).ToList();
            }

            return this.Add(new EntityEventRegistration { Entity = entity, Definition = definition, Inputs = series, Detect = Detect });
        }

        /// <summary>The method runs once over the period and gives its samples.</summary>
        public EntityEventRegistration RegisterEventMethod<T>(T entity, EventDefinition definition, Func<T, EntityEventDataComputeContext, IEnumerable<EventData>> method, params ScalarTimeSeries[] inputs)
            where T : IEntityBase
        {
            IReadOnlyList<EventData> Detect(DateTime start, DateTime end)
                => (method(entity, new EntityEventDataComputeContext(start, end)) ?? Enumerable.Empty<EventData>()).Where(d => d.Time >= start && d.Time < end).OrderBy(d => d.Time).ToList();

            return this.Add(new EntityEventRegistration { Entity = entity, Definition = definition, Inputs = (inputs ?? Array.Empty<ScalarTimeSeries>()).Where(s => s is not null).ToList(), Detect = Detect });
        }

        public void RegisterEventDetailsContent<T>(EventDefinition definition, Action<T, Event, EntityDetails> content)
            => this.DetailsContents.Add((definition, typeof(T), (e, evt, details) => content((T)e, evt, details)));

        private EntityEventRegistration Add(EntityEventRegistration registration)
        {
            this.Registrations.Add(registration);
            return registration;
        }
    }

    /// <summary>
    /// The event manager: it hands the store to each registered factory, then evaluates each registration over a
    /// period. Consecutive non-empty samples make an occurrence, which ends at the next empty sample (or stays open
    /// at the end of the period). Occurrences closer than the auto-close duration belong to the same event, and an
    /// event lasting less than the minimal detection duration is not raised. An occurrence's value comes from the
    /// definition's occurrence method (integral of the values over time in hours, count, max or average), the
    /// event's value from its quantification method over its occurrences; its severity from its severity method.
    /// </summary>
    public partial class EventManager
    {
        private readonly EventManagerConfiguration configuration;
        private readonly IExecutionEntityStore store;

        public EventManager(EventManagerConfiguration configuration, IExecutionEntityStore store, IInfluxSettingsService settings, IHierarchyService hierarchy)
        {
            this.configuration = configuration;
            this.store = store;
            this.Dependencies = new EntityEventDependencies(settings, hierarchy);
            foreach (var factory in configuration.Factories)
            {
                factory.InitializeEventDependencies(store, this.Dependencies);
            }
        }

        public EntityEventDependencies Dependencies { get; }

        public List<Event> Evaluate(DateTime start, DateTime end)
        {
            var events = new List<Event>();
            foreach (var registration in this.Dependencies.Registrations)
            {
                events.AddRange(Build(registration, registration.Detect(start, end), end));
            }

            return events.OrderBy(e => e.StartTime).ThenBy(e => e.Entity.Name, StringComparer.Ordinal).ToList();
        }

        /// <summary>The details content registered for the event's definition and entity type, composed.</summary>
        public EntityDetails ComposeDetails(Event evt, ClientCompositionContext context)
        {
            var details = new EntityDetails(context);
            foreach (var (_, _, content) in this.Dependencies.DetailsContents.Where(d => d.Definition == evt.Definition && d.EntityType.IsInstanceOfType(evt.Entity)))
            {
                content(evt.Entity, evt, details);
            }

            return details;
        }

        private static IEnumerable<Event> Build(EntityEventRegistration registration, IReadOnlyList<EventData> data, DateTime end)
        {
            // Occurrences: runs of non-empty samples, each ending at the next empty sample.
            var occurrences = new List<(DateTime Start, DateTime? End, List<EventData> Data, List<DateTime> Next)>();
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].IsEmpty)
                {
                    continue;
                }

                var run = new List<EventData>();
                var next = new List<DateTime>();
                int j = i;
                for (; j < data.Count && !data[j].IsEmpty; j++)
                {
                    run.Add(data[j]);
                    next.Add(j + 1 < data.Count ? data[j + 1].Time : end);
                }

                occurrences.Add((data[i].Time, j < data.Count ? data[j].Time : null, run, next));
                i = j;
            }

            // Occurrences closer than the auto-close duration make one event.
            var groups = new List<List<(DateTime Start, DateTime? End, List<EventData> Data, List<DateTime> Next)>>();
            foreach (var occurrence in occurrences)
            {
                var last = groups.LastOrDefault()?.Last();
                if (last is not null && last.Value.End is { } lastEnd && occurrence.Start - lastEnd < registration.CloseDuration)
                {
                    groups.Last().Add(occurrence);
                }
                else
                {
                    groups.Add(new() { occurrence });
                }
            }

            foreach (var group in groups)
            {
                var start = group[0].Start;
                var stop = group[^1].End;
                if ((stop ?? end) - start < registration.MinimalDetectionDuration)
                {
                    continue;
                }

                var definition = registration.Definition;
                var values = group.Select(o => OccurrenceValue(definition.OccurrenceQuantificationMethod, o.Data, o.Next)).ToList();
                var evt = new Event
                {
                    Definition = definition,
                    Entity = registration.Entity,
                    StartTime = start,
                    EndTime = stop,
                    Data = group.SelectMany(o => o.Data).ToList(),
                    Value = definition.QuantificationMethod switch
                    {
                        StandardEventQuantificationMethods.Count => values.Count,
                        StandardEventQuantificationMethods.Max => values.Max(),
                        StandardEventQuantificationMethods.Average => values.Average(),
                        _ => values.Sum(),
                    },
                };
                evt.Severity = definition.SeverityMethod.Compute(evt, evt.Data);
                yield return evt;
            }
        }

        private static double OccurrenceValue(StandardEventOccurrenceQuantificationMethods method, List<EventData> data, List<DateTime> next) => method switch
        {
            StandardEventOccurrenceQuantificationMethods.Count => data.Count,
            StandardEventOccurrenceQuantificationMethods.Max => data.Max(d => d.Value),
            StandardEventOccurrenceQuantificationMethods.Average => data.Average(d => d.Value),
            _ => data.Select((d, i) => d.Value * (next[i] - d.Time).TotalHours).Sum(),
        };
    }
}
