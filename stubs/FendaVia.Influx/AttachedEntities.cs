// Stand-in for the platform (FendaVia.Influx.Entities, FendaVia.Em2s, FendaVia.Em2s.Configuration): entities attached
// to other entities under a tag (created when a save asks for them, found through their mappings), the repository a
// save reads, the dependency and simulation hooks of entities, the plants' flow lists, and the validation members the
// regulatory entities call.
using System.Collections;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;

namespace FendaVia.Em2s
{
    /// <summary>
    /// An entity is an <see cref="IEntityBase"/>: its Id and Name are those the entity's type gives the interface (each
    /// type deriving from it implements the interface itself).
    /// </summary>
    public abstract partial class EntityBase : IEntityBase
    {
    }

    public sealed partial class LocalizableString
    {
        public static LocalizableString Empty { get; } = FromString(string.Empty);
    }

    /// <summary>A reference of a collection: the entity's id.</summary>
    public partial class EntityCollection<T> : IEnumerable<EntityReference<T>>
    {
        public IEnumerator<EntityReference<T>> GetEnumerator() => this.Collection.Select(e => new EntityReference<T> { Instance = e }).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    /// <summary>Where validation errors go.</summary>
    public partial interface IValidationContext
    {
        void AddError(ObjectValidationError error);
    }

    public partial interface IObjectValidationContext : IValidationContext
    {
        /// <summary>Adds an error for each series reference that names no series.</summary>
        void CheckEntityReferenceIsNotNull(object owner, params FendaVia.Em2s.TimeSeries.ScalarTimeSeriesReference[] references);
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>A colour scale is an entity of the configuration.</summary>
    public partial class ColorScale : EntityBase, IEntityBase
    {
    }

    /// <summary>Look-ups in the entities of the configuration being saved.</summary>
    public static partial class ConfigurationRepositoryExtensions
    {
        public static T Get<T>(this IConfigurationRepository repository, Guid id) where T : class
            => repository.GetEntities<T>(null).FirstOrDefault(e => (e as IEntityBase)?.Id == id);

        /// <summary>The configuration's entities the collection names (by id), in the collection's order.</summary>
        public static T[] GetRepositoryEntities<T>(this IConfigurationRepository repository, EntityCollection<T> collection) where T : class
            => collection.Where(r => r.Id.HasValue).Select(r => repository.Get<T>(r.Id.Value) ?? r.Instance).Where(e => e is not null).ToArray();

        public static T GetParent<T>(this IConfigurationRepository repository, object entity) where T : class => (entity as InfluxEntity)?.ParentEntity as T;
    }

    public partial interface IConfigurationVersionObjectValidationContext
    {
        void AddError(string message);

        void AddWarning(string message);

        /// <summary>Reports an exception raised while an entity was checked.</summary>
        void AddValidationExceptionError(object entity, Exception exception);
    }

    public partial class ValidationContext
    {
        public void AddWarning(string message) => this.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning, message));

        public void AddValidationExceptionError(object entity, Exception exception)
            => this.AddError(new ObjectValidationError(ObjectValidationErrorType.Error, $"{(entity as IEntityBase)?.Name ?? entity?.GetType().Name}: {exception.GetType().Name}: {exception.Message}"));

        public void CheckEntityReferenceIsNotNull(object owner, params FendaVia.Em2s.TimeSeries.ScalarTimeSeriesReference[] references)
        {
            int missing = references.Count(r => r?.Instance is null);
            if (missing > 0)
            {
                this.AddError(new ObjectValidationError(ObjectValidationErrorType.InvalidProperty, $"{(owner as IEntityBase)?.Name ?? owner?.GetType().Name}: {missing} required series missing."));
            }
        }
    }

    public abstract partial class InfluxAttachedProperty<TEntity> : IAttachedEntityProperty
    {
        /// <summary>The entity the property is attached to.</summary>
        public TEntity Entity { get; set; }

        InfluxEntity IAttachedEntityProperty.Owner
        {
            get => this.Entity as InfluxEntity;
            set => this.Entity = (TEntity)(object)value;
        }
    }

    /// <summary>An attached property that is itself an entity, given the entity it is attached to.</summary>
    public partial interface IAttachedEntityProperty
    {
        InfluxEntity Owner { get; set; }
    }
}

namespace FendaVia.Influx.Execution
{
    /// <summary>The store is also the list of the configuration's entities.</summary>
    public partial interface IExecutionEntityStore : IReadOnlyCollection<IEntityBase>
    {
    }

    public partial class EntityStore
    {
        public int Count => this.Entities.Count();

        public IEnumerator<IEntityBase> GetEnumerator() => this.Entities.Cast<IEntityBase>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}

namespace FendaVia.Influx.TimeSeries
{
    /// <summary>The standard quantity of the series the member names.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class StandardInfluxQuantityAttribute : Attribute
    {
        public StandardInfluxQuantityAttribute(StandardQuantities quantity) => this.Quantity = quantity;

        public StandardQuantities Quantity { get; }
    }
}

namespace FendaVia.Influx.PublicationService
{
    public partial interface IPublicationWebServiceBuilderContext
    {
        T GetService<T>();
    }

    public partial class PublicationWebServiceBuilder
    {
        /// <summary>The platform's services the configurators reach.</summary>
        public FendaVia.Em2s.IServiceProvider Services { get; init; }

        public T GetService<T>() => this.Services is null ? default : this.Services.GetService<T>();
    }
}

namespace FendaVia.Influx.Client
{
    /// <summary>Registration helpers of the client service.</summary>
    public static partial class ClientServiceExtensions
    {
    }
}

namespace FendaVia.Influx.Entities
{
    using FendaVia.Em2s.TimeSeries;

    public partial class InfluxEntity
    {
        /// <summary>The entity's parent (for an attached entity, the entity it is attached to).</summary>
        public EntityBase Parent => this.ParentEntity;

        /// <summary>The entity attached to this one under the tag, found through its mapping.</summary>
        public T GetAttachedEntity<T>(IEnumerable<EntityBase> entities, AttachedEntityTag tag) where T : class
            => entities.OfType<AttachedEntityMapping<T>>().SingleOrDefault(m => m.OwnerEntity == this && m.Tag == tag.Tag)?.Entity;

        /// <summary>Runs the entity's dependency initialization as the platform does before it computes its series.</summary>
        public void RunInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesDependencies dependencies) => this.OnInitializeDependencies(entities, dependencies);

        protected virtual void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesDependencies dependencies)
        {
        }

        protected virtual void OnInitializeSimulation(SimulationInitializationContext context)
        {
        }
    }

    /// <summary>What a simulation of the configuration is initialized with.</summary>
    public partial class SimulationInitializationContext
    {
        public SimulationInitializationContext(FendaVia.Em2s.Execution.IEntityStore entityStore) => this.EntityStore = entityStore;

        public FendaVia.Em2s.Execution.IEntityStore EntityStore { get; }
    }

    /// <summary>The tag an entity is attached under, and the title it is created with.</summary>
    public partial class AttachedEntityTag
    {
        private AttachedEntityTag(string tag, LocalizableString title)
        {
            this.Tag = tag;
            this.Title = title;
        }

        public string Tag { get; }

        public LocalizableString Title { get; }

        public static AttachedEntityTag Create(string tag, LocalizableString title) => new(tag, title);
    }

    /// <summary>Maps an entity attached to another (its owner) under a tag.</summary>
    public abstract partial class AttachedEntityMapping : EntityBase, IEntityBase
    {
        public new Guid Id { get; } = Guid.NewGuid();

        public new string Name => $"{this.OwnerEntity?.Name}/{this.Tag}";

        public string Tag { get; init; }

        public EntityBase OwnerEntity { get; init; }

        public abstract EntityBase AttachedEntity { get; }

        public Guid AttachedEntityId => this.AttachedEntity?.Id ?? Guid.Empty;

        public override string ToString() => $"{this.AttachedEntity?.GetType().Name} \"{this.AttachedEntity?.Name}\" on {this.OwnerEntity?.Name} [{this.Tag}]";
    }

    public partial class AttachedEntityMapping<T> : AttachedEntityMapping
        where T : class
    {
        public T Entity { get; init; }

        public override EntityBase AttachedEntity => this.Entity as EntityBase;
    }

    /// <summary>An attached series of an entity and its tag.</summary>
    public partial class AttachedScalarTimeSeriesMapping
    {
        public string Tag { get; init; }

        public ScalarTimeSeries TimeSeries { get; init; }
    }

    public partial interface IInfluxEntitySaveChangesContext
    {
        IConfigurationRepository Repository { get; }

        IEnumerable<T> GetEntities<T>();

        /// <summary>The entity attached to the owner under the tag; created (with the title as its name) when there is none.</summary>
        T GetOrCreateAttachedEntity<T>(InfluxEntity owner, string tag, string title) where T : InfluxEntity;

        IEnumerable<AttachedScalarTimeSeriesMapping> GetAttachedScalarTimeSeriesMapping(InfluxEntity entity);
    }

    public partial class InfluxEntitySaveChangesContext
    {
        private readonly EntityStore store;

        public InfluxEntitySaveChangesContext()
        {
        }

        /// <summary>A save of entities of the store: what it creates is added to the store.</summary>
        public InfluxEntitySaveChangesContext(EntityStore store) => this.store = store;

        /// <summary>The entities this save attached to others, in the order it created them.</summary>
        public List<InfluxEntity> CreatedEntities { get; } = new();

        private IConfigurationRepository repository;

        /// <summary>The repository of the configuration being saved (by default one over the store).</summary>
        public IConfigurationRepository Repository
        {
            get => this.repository ??= new ConfigurationRepositoriesFactory(this.Store).CreateConfigurationRepositoryFromCurrentVersion();
            set => this.repository = value;
        }

        public IEnumerable<T> GetEntities<T>() => this.Store.GetEntities<T>().ToList();

        public T GetOrCreateAttachedEntity<T>(InfluxEntity owner, string tag, string title) where T : InfluxEntity
        {
            var found = this.Store.GetEntities<AttachedEntityMapping<T>>().SingleOrDefault(m => m.OwnerEntity == owner && m.Tag == tag);
            if (found is not null)
            {
                return found.Entity;
            }

            var entity = Activator.CreateInstance<T>();
            entity.Name = title;
            entity.ParentEntity = owner;
            this.Store.Add(entity);
            this.Store.Add(new AttachedEntityMapping<T> { Tag = tag, OwnerEntity = owner, Entity = entity });
            this.CreatedEntities.Add(entity);
            return entity;
        }

        public IEnumerable<AttachedScalarTimeSeriesMapping> GetAttachedScalarTimeSeriesMapping(InfluxEntity entity)
            => entity.AttachedSeries.Select(a => new AttachedScalarTimeSeriesMapping { Tag = a.Key, TimeSeries = a.Value }).ToList();

        private EntityStore Store => this.store ?? throw new InvalidOperationException("This save was given no entity store.");
    }

    public partial class WasteWaterTreatmentPlant
    {
        public List<FlowMeter> Inflows { get; set; } = new();

        public List<FlowMeter> Outflows { get; set; } = new();

        public List<FlowMeter> ByPasses { get; set; } = new();

        public List<FlowMeter> ExternalInflows { get; set; } = new();

        public List<SewerOverflowBase> UpStreamOverflows { get; set; } = new();

        /// <summary>The flow the plant can treat (a rate per second).</summary>
        public ScalarTimeSeries AvailableCapacityTimeSeries { get; set; }
    }
}
