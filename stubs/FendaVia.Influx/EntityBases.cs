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
    /// <summary>
    /// Told what a computation saved (the computation writes its samples itself), so that what depends on those series
    /// is computed again. Here the computed series are evaluated when read, so the dispatcher keeps the notifications.
    /// </summary>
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
        public ComputeDispatcher(string name) => this.Name = name;

        public string Name { get; }

        /// <summary>The series reported as computed, with the span of the samples reported.</summary>
        public List<(ScalarTimeSeries Series, DateTime? Start, DateTime? End, DateTime? ForecastTime)> Computes { get; } = new();

        public void AppendObservedCompute(List<DataSample<double>> samples, ScalarTimeSeries series)
            => this.Computes.Add((series, samples.FirstOrDefault()?.Time, samples.LastOrDefault()?.Time, null));

        public void Dispose()
        {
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
