// Stand-in for the platform (FendaVia.Influx.Client, FendaVia.Influx.Events): the registries the modules hand their
// client composers and event factories to.
namespace FendaVia.Influx.Client
{
    public partial interface IClientService
    {
        IClientService RegisterComposer<T>(object composer);
    }

    /// <summary>The client composers, one per composer and entity type.</summary>
    public partial class ClientService : IClientService
    {
        public List<(Type EntityType, object Composer)> Composers { get; } = new();

        public IClientService RegisterComposer<T>(object composer)
        {
            if (!this.Composers.Any(c => c.EntityType == typeof(T) && c.Composer.GetType() == composer.GetType()))
            {
                this.Composers.Add((typeof(T), composer));
            }

            return this;
        }
    }
}

namespace FendaVia.Influx.Events
{
    /// <summary>Makes the events of the entities it applies to.</summary>
    public partial interface IEntityEventFactory
    {
    }

    public partial interface IEventManagerConfiguration
    {
        void RegisterEntityEventFactory(IEntityEventFactory factory);
    }

    /// <summary>The event factories the modules register.</summary>
    public partial class EventManagerConfiguration : IEventManagerConfiguration
    {
        public List<IEntityEventFactory> Factories { get; } = new();

        public void RegisterEntityEventFactory(IEntityEventFactory factory) => this.Factories.Add(factory);
    }
}
