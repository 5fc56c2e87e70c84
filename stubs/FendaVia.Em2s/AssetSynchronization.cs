// Stand-in for the platform (FendaVia.Em2s.Configuration, FendaVia.Em2s.Metadata, FendaVia.Influx.Entities): asset
// synchronisation with an input file, the configuration repository of the current version (read, add, update, save),
// and the standard quantities of the configuration.
using FendaVia.Em2s.Metadata;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;

namespace FendaVia.Em2s.Metadata
{
    /// <summary>The metadata of the configuration model.</summary>
    public partial interface IModelMetadata
    {
    }

    public partial class ModelMetadata : IModelMetadata
    {
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>What a synchronisation is given: the content of the input file.</summary>
    public partial class AssetConnectorContext
    {
        public byte[] AssetConnectorFileContent { get; init; }
    }

    /// <summary>What a synchronisation gives: entities to add and entities updated.</summary>
    public partial class AssetProviderSynchronizationResult
    {
        public IReadOnlyList<object> AddedEntities { get; init; }

        public IReadOnlyList<object> UpdatedEntities { get; init; }
    }

    public partial class AssetProviderSynchronizationResultBuilder
    {
        private readonly List<object> added = new();
        private readonly List<object> updated = new();

        public static AssetProviderSynchronizationResultBuilder Create() => new();

        public AssetProviderSynchronizationResultBuilder WithAddedEntity(object entity)
        {
            this.added.Add(entity);
            return this;
        }

        public AssetProviderSynchronizationResultBuilder WithUpdatedEntities(IEnumerable<object> entities)
        {
            this.updated.AddRange(entities);
            return this;
        }

        public AssetProviderSynchronizationResult Build() => new() { AddedEntities = this.added.ToList(), UpdatedEntities = this.updated.ToList() };
    }

    /// <summary>A configuration entity that synchronises assets from a connector.</summary>
    public partial interface IAssetSynchronizationEntity
    {
        bool RequiresInput { get; }

        Task<AssetProviderSynchronizationResult> SynchronizeAsync(AssetConnectorContext context);
    }

    /// <summary>Reads and changes a configuration version; the changes are kept only if saved before disposal.</summary>
    public partial interface IConfigurationRepository : IDisposable
    {
        IEnumerable<T> GetEntities<T>(IModelMetadata metadata);

        void Add(object entity);

        void Update(object entity);

        void SaveChanges();
    }

    public partial interface IConfigurationRepositoriesFactory
    {
        IConfigurationRepository CreateConfigurationRepositoryFromCurrentVersion();
    }

    /// <summary>The current version is the store's configuration; its standard quantities are the platform's.</summary>
    public partial class ConfigurationRepositoriesFactory : IConfigurationRepositoriesFactory
    {
        private readonly IExecutionEntityStore store;

        public ConfigurationRepositoriesFactory(IExecutionEntityStore store) => this.store = store;

        public IConfigurationRepository CreateConfigurationRepositoryFromCurrentVersion() => new ConfigurationRepository(this.store);
    }

    /// <summary>The repository over the entity store: added entities join the store on SaveChanges.</summary>
    public partial class ConfigurationRepository : IConfigurationRepository
    {
        private readonly IExecutionEntityStore store;
        private readonly List<object> added = new();
        private readonly List<object> updated = new();

        public ConfigurationRepository(IExecutionEntityStore store) => this.store = store;

        public IEnumerable<T> GetEntities<T>(IModelMetadata metadata)
            => typeof(T) == typeof(StandardQuantity)
                ? Enum.GetValues<StandardQuantities>().Where(q => q != StandardQuantities.None).Select(q => new StandardQuantity(q)).Cast<T>().ToList()
                : this.store.Entities.OfType<T>().ToList();

        public void Add(object entity) => this.added.Add(entity);

        public void Update(object entity)
        {
            if (!this.updated.Contains(entity))
            {
                this.updated.Add(entity);
            }
        }

        public void SaveChanges()
        {
            this.added.ForEach(((EntityStore)this.store).Add);
            this.added.Clear();
            this.updated.Clear();
        }

        /// <summary>Drops what was not saved.</summary>
        public void Dispose()
        {
            this.added.Clear();
            this.updated.Clear();
        }
    }

    public static partial class EntityCloneExtensions
    {
        /// <summary>A copy of the entity to change, keeping its references to other entities and series.</summary>
        public static T DeepCloneByPreservingReferences<T>(this T entity) where T : InfluxEntity => (T)entity.CloneForUpdate();
    }
}

namespace FendaVia.Influx.Entities
{
    /// <summary>A standard quantity as an entity of the configuration.</summary>
    public partial class StandardQuantity : Quantity
    {
        public StandardQuantity(StandardQuantities standardQuantity)
            : base(standardQuantity)
        {
        }
    }
}
