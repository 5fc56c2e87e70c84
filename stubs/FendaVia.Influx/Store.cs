// Stand-in for the platform (FendaVia.Influx.Execution, FendaVia.Influx.Hierarchies): the in-memory entity store
// and the default hierarchy built from the entities' parents.
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Execution
{
    /// <summary>The entities of the configuration being executed.</summary>
    public partial interface IExecutionEntityStore : FendaVia.Em2s.Execution.IEntityStore
    {
    }

    /// <summary>The stand-in store: a list of entities.</summary>
    public partial class EntityStore : IExecutionEntityStore
    {
        private readonly List<object> entities = new();

        public IEnumerable<FendaVia.Em2s.EntityBase> Entities => this.entities.OfType<FendaVia.Em2s.EntityBase>();

        public void Add(object entity)
        {
            if (!this.entities.Contains(entity))
            {
                this.entities.Add(entity);
            }
        }

        public bool Remove(object entity) => this.entities.Remove(entity);

        public T GetSingleton<T>() where T : class => this.entities.OfType<T>().FirstOrDefault();

        public IEnumerable<T> GetEntities<T>() => this.entities.OfType<T>();

        public InfluxEntity Find(string name) => this.entities.OfType<InfluxEntity>().FirstOrDefault(e => e.Name == name || e.Id.ToString() == name);
    }
}

namespace FendaVia.Em2s.Execution
{
    /// <summary>A store of entities.</summary>
    public partial interface IEntityStore
    {
        IEnumerable<EntityBase> Entities { get; }

        T GetSingleton<T>() where T : class;

        IEnumerable<T> GetEntities<T>();
    }
}

namespace FendaVia.Influx.Hierarchies
{
    using FendaVia.Influx.Execution;

    public enum StandardHierarchies
    {
        Default,
    }

    /// <summary>A node of a hierarchy.</summary>
    public partial class HierarchyNode
    {
        public IEntityBase Entity { get; init; }

        public IEnumerable<HierarchyNode> Children { get; init; }
    }

    public partial interface IHierarchyService
    {
        IEnumerable<HierarchyNode> GetChildren(StandardHierarchies hierarchy, Guid id);

        T GetFirstAncestorUsingDefaultHierarchy<T>(IEntityBase entity) where T : class;

        IEnumerable<T> GetDescendantsUsingDefaultHierarchy<T>(IEntityBase entity);

        IEnumerable<T> GetDescendantsUsingDefaultHierarchyAndRightsFilter<T>(Guid id);
    }

    /// <summary>The default hierarchy: each entity's parent is its <see cref="InfluxEntity.ParentEntity"/>.</summary>
    public partial class HierarchyService : IHierarchyService
    {
        private readonly IExecutionEntityStore store;

        public HierarchyService(IExecutionEntityStore store) => this.store = store;

        public IEnumerable<HierarchyNode> GetChildren(StandardHierarchies hierarchy, Guid id)
            => this.ChildrenOf(id).Select(c => new HierarchyNode { Entity = c, Children = this.GetChildren(hierarchy, c.Id) }).ToList();

        public T GetFirstAncestorUsingDefaultHierarchy<T>(IEntityBase entity) where T : class
        {
            for (var parent = (entity as InfluxEntity)?.ParentEntity; parent is not null; parent = parent.ParentEntity)
            {
                if (parent is T found)
                {
                    return found;
                }
            }

            return null;
        }

        public IEnumerable<T> GetDescendantsUsingDefaultHierarchy<T>(IEntityBase entity) => this.GetDescendantsUsingDefaultHierarchyAndRightsFilter<T>(entity.Id);

        /// <summary>All descendants of the entity of the type, depth first (every right is granted here).</summary>
        public IEnumerable<T> GetDescendantsUsingDefaultHierarchyAndRightsFilter<T>(Guid id)
            => this.ChildrenOf(id).SelectMany(c => new[] { c }.Concat(this.GetDescendantsUsingDefaultHierarchyAndRightsFilter<InfluxEntity>(c.Id))).OfType<T>().ToList();

        private IEnumerable<InfluxEntity> ChildrenOf(Guid id) => this.store.Entities.OfType<InfluxEntity>().Where(e => e.ParentEntity?.Id == id);
    }
}
