// Stand-in for the platform (FendaVia.Em2s.Configuration, FendaVia.Influx.Entities.Models, FendaVia.Influx.Execution):
// base classes of the project's settings, models and attached properties, and the compute dispatcher that saves what
// a computation produced.
using FendaVia.Influx.Entities;

namespace FendaVia.Em2s.Configuration
{
    /// <summary>A settings entity of the configuration (global, or attached below an entity).</summary>
    public abstract partial class InfluxSettingsEntity : InfluxEntity
    {
    }

    /// <summary>A settings item (a global setting, or one attached to an entity).</summary>
    public abstract partial class InfluxSettingItem : InfluxEntity
    {
    }

    /// <summary>A property attached to entities of <typeparamref name="TEntity"/>.</summary>
    public abstract partial class AttachedProperty<TEntity>
    {
    }

    /// <summary>A property attached to entities of <typeparamref name="TEntity"/> that is itself an entity.</summary>
    public abstract partial class InfluxAttachedProperty<TEntity> : InfluxEntity
    {
    }

    /// <summary>General settings of the user interface (a singleton of the configuration).</summary>
    public partial class GuiSettings : InfluxEntity
    {
    }
}

namespace FendaVia.Influx.Entities.Models
{
    /// <summary>A computation model of the configuration.</summary>
    public abstract partial class Model : InfluxEntity
    {
    }
}

namespace FendaVia.Influx.Execution
{
    /// <summary>Collects what a computation saves; the samples are written when it is disposed.</summary>
    public partial interface IComputeDispatcher : IDisposable
    {
        void AppendObservedCompute(List<DataSample<double>> samples, ScalarTimeSeries series);
    }

    public partial interface IComputeDispatcherFactory
    {
        IComputeDispatcher Create(string name, bool waitForCompletion = true);
    }

    public partial class ComputeDispatcherFactory : IComputeDispatcherFactory
    {
        public IComputeDispatcher Create(string name, bool waitForCompletion = true) => new ComputeDispatcher(name);
    }

    public partial class ComputeDispatcher : IComputeDispatcher
    {
        private readonly List<Action> writes = new();

        public ComputeDispatcher(string name) => this.Name = name;

        public string Name { get; }

        public void AppendObservedCompute(List<DataSample<double>> samples, ScalarTimeSeries series)
        {
            var copy = samples.ToList();
            this.writes.Add(() => series.Write(copy));
        }

        public void Dispose()
        {
            this.writes.ForEach(w => w());
            this.writes.Clear();
        }
    }

    public partial interface IInfluxTaskExecutionContext
    {
        IComputeDispatcherFactory ComputeDispatcherFactory { get; }
    }

    public partial class InfluxTaskExecutionContext
    {
        public IComputeDispatcherFactory ComputeDispatcherFactory { get; } = new ComputeDispatcherFactory();
    }
}
