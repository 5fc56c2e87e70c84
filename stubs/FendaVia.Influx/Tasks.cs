// Stand-in for the platform (FendaVia.Influx.Execution, FendaVia.Em2s.Configuration): scheduled tasks, their
// registration, and the time-series tracker that records which tracked series were written and when.
using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s.Configuration
{
    /// <summary>When a task runs.</summary>
    public partial class InfluxSchedulerConfiguration
    {
        public bool Enable { get; set; } = true;

        public TimeSpan Period { get; set; } = TimeSpan.FromHours(1);
    }
}

namespace FendaVia.Influx.Execution
{
    public partial interface ITask
    {
        void Execute(IInfluxTaskExecutionContext context);
    }

    /// <summary>A configuration entity that the platform runs as a task.</summary>
    public partial interface IScheduledTask
    {
        void Execute(IInfluxTaskExecutionContext context);
    }

    /// <summary>How a registered task runs.</summary>
    public partial class TaskConfiguration
    {
        public TaskConfiguration(InfluxSchedulerConfiguration scheduler) => this.Scheduler = scheduler;

        public InfluxSchedulerConfiguration Scheduler { get; }

        public bool AllowConcurrentExecution { get; set; }

        public bool IsUserSchedulable { get; set; }

        public bool RunImmediatelyAfterStartup { get; set; }

        public bool DisplayTraceOfStartAndEnd { get; set; }
    }

    public partial interface ITaskRegistrationService
    {
        ITaskRegistrationService RegisterTask(string name, ITask task, TaskConfiguration configuration);
    }

    /// <summary>The registered tasks, by name.</summary>
    public partial class TaskRegistrationService : ITaskRegistrationService
    {
        public List<(string Name, ITask Task, TaskConfiguration Configuration)> Tasks { get; } = new();

        public ITaskRegistrationService RegisterTask(string name, ITask task, TaskConfiguration configuration)
        {
            this.Tasks.Add((name, task, configuration));
            return this;
        }
    }

    /// <summary>What a running task is given.</summary>
    public partial interface IInfluxTaskExecutionContext
    {
        CancellationToken CancellationToken { get; }

        FendaVia.Em2s.IServiceProvider ServiceProvider { get; }

        IExecutionEntityStore EntityStore { get; }

        DateTime CurrentTime { get; }
    }

    public partial class InfluxTaskExecutionContext : IInfluxTaskExecutionContext
    {
        public InfluxTaskExecutionContext(FendaVia.Em2s.IServiceProvider services, DateTime currentTime, CancellationToken cancellationToken = default)
        {
            this.ServiceProvider = services;
            this.CurrentTime = currentTime;
            this.CancellationToken = cancellationToken;
        }

        public CancellationToken CancellationToken { get; }

        public FendaVia.Em2s.IServiceProvider ServiceProvider { get; }

        public IExecutionEntityStore EntityStore => this.ServiceProvider.GetService<IExecutionEntityStore>();

        public DateTime CurrentTime { get; }
    }

    /// <summary>A tracked series written over [StartTime, EndTime].</summary>
    public partial class TimeSeriesTrackerChange
    {
        public ScalarTimeSeries TimeSeries { get; init; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }

    /// <summary>The changes recorded for one tracker key since its last commit.</summary>
    public partial class TimeSeriesTrackerChangeSet
    {
        public Guid Key { get; init; }

        public List<TimeSeriesTrackerChange> Changes { get; } = new();
    }

    public partial interface ITimeSeriesTrackerManager
    {
        void RegisterDependencies(Guid key, IEnumerable<ScalarTimeSeries> dependencies, bool trackExistingData);

        TimeSeriesTrackerChangeSet GetChanges(Guid key);

        void CommitChangeSet(TimeSeriesTrackerChangeSet changeSet);
    }

    /// <summary>
    /// The tracker: for each key, the series it depends on and, per series, the span of the samples written since the
    /// last commit. Registering with <c>trackExistingData</c> records the samples and forecast runs the series already hold.
    /// </summary>
    public partial class TimeSeriesTrackerManager : ITimeSeriesTrackerManager, IDisposable
    {
        private readonly Dictionary<Guid, List<ScalarTimeSeries>> dependencies = new();
        private readonly Dictionary<Guid, TimeSeriesTrackerChangeSet> pending = new();

        public TimeSeriesTrackerManager() => ScalarTimeSeries.SamplesWritten += this.OnSamplesWritten;

        public IReadOnlyDictionary<Guid, List<ScalarTimeSeries>> Dependencies => this.dependencies;

        public void RegisterDependencies(Guid key, IEnumerable<ScalarTimeSeries> dependencies, bool trackExistingData)
        {
            lock (this.pending)
            {
                var list = dependencies.Where(d => d is not null).Distinct().ToList();
                this.dependencies[key] = list;
                if (trackExistingData)
                {
                    foreach (var series in list)
                    {
                        this.Record(key, series, series.AllSamples);
                        series.Forecasts.Values.ToList().ForEach(run => this.Record(key, series, run));
                    }
                }
            }
        }

        public TimeSeriesTrackerChangeSet GetChanges(Guid key)
        {
            lock (this.pending)
            {
                return this.pending.TryGetValue(key, out var changes) ? changes : null;
            }
        }

        public void CommitChangeSet(TimeSeriesTrackerChangeSet changeSet)
        {
            lock (this.pending)
            {
                if (changeSet is not null && this.pending.TryGetValue(changeSet.Key, out var current) && current == changeSet)
                {
                    this.pending.Remove(changeSet.Key);
                }
            }
        }

        public void Dispose() => ScalarTimeSeries.SamplesWritten -= this.OnSamplesWritten;

        private void OnSamplesWritten(ScalarTimeSeries series, IReadOnlyList<DataSample<double>> samples)
        {
            lock (this.pending)
            {
                foreach (var key in this.dependencies.Where(d => d.Value.Contains(series)).Select(d => d.Key).ToList())
                {
                    this.Record(key, series, samples);
                }
            }
        }

        private void Record(Guid key, ScalarTimeSeries series, IReadOnlyList<DataSample<double>> samples)
        {
            if (samples.Count == 0)
            {
                return;
            }

            if (!this.pending.TryGetValue(key, out var changeSet))
            {
                changeSet = new TimeSeriesTrackerChangeSet { Key = key };
                this.pending[key] = changeSet;
            }

            var start = samples.Min(s => s.Time);
            var end = samples.Max(s => s.Time);
            var change = changeSet.Changes.FirstOrDefault(c => c.TimeSeries == series);
            if (change is null)
            {
                changeSet.Changes.Add(new TimeSeriesTrackerChange { TimeSeries = series, StartTime = start, EndTime = end });
            }
            else
            {
                change.StartTime = start < change.StartTime ? start : change.StartTime;
                change.EndTime = end > change.EndTime ? end : change.EndTime;
            }
        }
    }
}
