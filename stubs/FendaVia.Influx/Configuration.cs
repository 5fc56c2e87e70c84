// Stand-in for the platform (configuration: Lordetro.Em2s.Application.Configurator, Lordetro.Em2s.Configuration.Services,
// FendaVia.Em2s.Configuration, FendaVia.Influx.Configuration): what modules register for the configurator, the form
// and tree descriptions their builders make, auto-configurators, validators, OnSave composers and settings.
using System.Linq.Expressions;
using System.Reflection;
using FendaVia.Em2s.Runtime;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;

namespace Lordetro.Em2s.Application.Configurator
{
    /// <summary>What a module registers for the configurator.</summary>
    public partial class ConfiguratorOptions
    {
        public List<Assembly> EntityAssemblies { get; } = new();

        public List<Type> Objects { get; } = new();

        public List<(Type Entity, Type Property)> AttachedProperties { get; } = new();

        public List<Type> SingletonEntities { get; } = new();

        public List<Type> FormBuilders { get; } = new();

        public List<Type> TreeBuilders { get; } = new();

        public List<Type> AutoConfigurators { get; } = new();

        /// <summary>Global settings: (name, setting type).</summary>
        public List<(string Name, Type Setting)> GlobalSettings { get; } = new();

        public ConfiguratorOptions RegisterObjectEntitiesFromAssembly(Assembly assembly)
        {
            if (!this.EntityAssemblies.Contains(assembly))
            {
                this.EntityAssemblies.Add(assembly);
            }

            return this;
        }

        public ConfiguratorOptions RegisterObject<T>() => this.RegisterObject(typeof(T));

        public ConfiguratorOptions RegisterObject(Type type)
        {
            this.Objects.Add(type);
            return this;
        }

        public ConfiguratorOptions RegisterAttachedProperty<TEntity, TProperty>()
        {
            this.AttachedProperties.Add((typeof(TEntity), typeof(TProperty)));
            return this;
        }

        public ConfiguratorOptions RegisterSingletonEntity<T>()
        {
            this.SingletonEntities.Add(typeof(T));
            return this;
        }

        public ConfiguratorOptions RegisterConfiguratorFormMetadataBuilder<T>()
        {
            this.FormBuilders.Add(typeof(T));
            return this;
        }

        public ConfiguratorOptions RegisterConfiguratorTreeBuilder<T>()
        {
            this.TreeBuilders.Add(typeof(T));
            return this;
        }

        public ConfiguratorOptions RegisterAutoConfigurator<T>()
        {
            this.AutoConfigurators.Add(typeof(T));
            return this;
        }
    }

    public static partial class ConfiguratorFeatureExtensions
    {
        public static RuntimeFeatures Configurator(this RuntimeFeatures features, Action<ConfiguratorOptions> configure)
        {
            configure(features.ConfiguratorOptions);
            return features;
        }
    }

    /// <summary>Registrations a module makes outside its own options: global settings and the client module names.</summary>
    public static partial class ModuleRegistrationMediator
    {
        public static void RegisterGlobalSetting<T>(string name, ConfiguratorOptions options)
        {
            if (!options.GlobalSettings.Contains((name, typeof(T))))
            {
                options.GlobalSettings.Add((name, typeof(T)));
            }
        }
    }
}

namespace FendaVia.Em2s.Runtime
{
    public partial class RuntimeFeatures
    {
        public Lordetro.Em2s.Application.Configurator.ConfiguratorOptions ConfiguratorOptions { get; } = new();
    }
}

namespace Lordetro.Em2s.Configuration.Services
{
    [Flags]
    public enum AllFieldsBehavior
    {
        Hide = 0,
        Read = 1,
        Write = 2,
        Required = 4,
    }

    public partial interface IFormMetadataBuilder
    {
        void Configure(IFormMetadataService metadataService);
    }

    public partial interface IFormMetadataService
    {
        FormMetadata<T> ForType<T>(AllFieldsBehavior allFields = AllFieldsBehavior.Hide);
    }

    /// <summary>The forms the builders describe, by entity type.</summary>
    public partial class FormMetadataService : IFormMetadataService
    {
        public List<FormMetadata> Forms { get; } = new();

        public FormMetadata<T> ForType<T>(AllFieldsBehavior allFields = AllFieldsBehavior.Hide)
        {
            var form = new FormMetadata<T>(allFields);
            this.Forms.Add(form);
            return form;
        }
    }

    /// <summary>A form: its fields in order, with their group and whether they are read-only.</summary>
    public abstract partial class FormMetadata
    {
        protected FormMetadata(Type type, AllFieldsBehavior allFields)
        {
            this.Type = type;
            this.AllFields = allFields;
        }

        public Type Type { get; }

        public AllFieldsBehavior AllFields { get; }

        public List<(string Field, string Group, bool ReadOnly, bool Advanced)> Fields { get; } = new();

        protected string Group { get; set; }

        protected bool Advanced { get; set; }

        public override string ToString()
            => $"{this.Type.Name} ({this.AllFields}): " + string.Join(", ", this.Fields.Select(f => (f.Group is null ? string.Empty : f.Group + "/") + f.Field + (f.ReadOnly ? " (read-only)" : string.Empty) + (f.Advanced ? " (advanced)" : string.Empty)));

        protected static string MemberName(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return body is MemberExpression member ? member.Member.Name : body.ToString();
        }
    }

    public partial class FormMetadata<T> : FormMetadata
    {
        public FormMetadata(AllFieldsBehavior allFields)
            : base(typeof(T), allFields)
        {
        }

        public FormMetadata<T> Show<TValue>(Expression<Func<T, TValue>> field) => this.Add(field, false);

        public FormMetadata<T> ShowReadOnly<TValue>(Expression<Func<T, TValue>> field) => this.Add(field, true);

        public FormMetadata<T> BeginGroup(string name)
        {
            this.Group = name;
            return this;
        }

        public FormMetadata<T> EndGroup()
        {
            this.Group = null;
            return this;
        }

        public FormMetadata<T> BeginAdvancedSection()
        {
            this.Advanced = true;
            return this;
        }

        public FormMetadata<T> EndAdvancedSection()
        {
            this.Advanced = false;
            return this;
        }

        private FormMetadata<T> Add(LambdaExpression field, bool readOnly)
        {
            this.Fields.Add((MemberName(field), this.Group, readOnly, this.Advanced));
            return this;
        }
    }
}

namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree
{
    using FendaVia.Em2s;

    public partial interface IConfigurationTreeServiceBuilder
    {
        void Configure(IConfigurationTreeService service);
    }

    /// <summary>A node of the configurator tree.</summary>
    public partial class ConfigurationTreeNode
    {
        public Guid Id { get; init; } = Guid.NewGuid();

        public string Name { get; set; }

        public LocalizableString DisplayName { get; set; }

        public Type EntityType { get; set; }

        public bool HierarchicalMode { get; set; }

        public List<ConfigurationTreeNode> Children { get; } = new();

        public override string ToString() => this.Name + (this.EntityType is null ? string.Empty : $" [{this.EntityType.Name}{(this.HierarchicalMode ? ", hierarchical" : string.Empty)}]");
    }

    public partial class NodeContainerNode : ConfigurationTreeNode
    {
    }

    /// <summary>A node listing the entities of one type.</summary>
    public partial class EntityContainerNode : ConfigurationTreeNode
    {
        public static EntityContainerNodeBuilder Create<T>() => new(new EntityContainerNode { Name = typeof(T).Name, EntityType = typeof(T) });
    }

    public partial class EntityContainerNodeBuilder
    {
        private readonly EntityContainerNode node;

        public EntityContainerNodeBuilder(EntityContainerNode node) => this.node = node;

        public EntityContainerNodeBuilder WithEntityType(Type type)
        {
            this.node.EntityType = type;
            return this;
        }

        public EntityContainerNodeBuilder WithHierarchicalMode(bool hierarchical)
        {
            this.node.HierarchicalMode = hierarchical;
            return this;
        }

        public EntityContainerNodeBuilder WithDisplayName(LocalizableString displayName)
        {
            this.node.DisplayName = displayName;
            return this;
        }

        public EntityContainerNodeBuilder WithName(string name)
        {
            this.node.Name = name;
            return this;
        }

        public EntityContainerNode Build() => this.node;
    }

    /// <summary>A type's place in the configuration hierarchy: the entity types that may be its children.</summary>
    public partial class TypeHierarchy
    {
        public TypeHierarchy(Type type) => this.Type = type;

        public Type Type { get; }

        public List<Type> Children { get; } = new();

        public TypeHierarchy AddChildInHerarchy(Type child)
        {
            this.Children.Add(child);
            return this;
        }
    }

    public partial interface IConfigurationTreeService
    {
        NodeContainerNode GetConnectorsNode();

        NodeContainerNode GetSystemNode();

        NodeContainerNode GetModelsNode();

        void AddNode(ConfigurationTreeNode node, Guid parentId);

        TypeHierarchy HierarchyForType<T>();
    }

    /// <summary>The configurator tree: the root containers, the nodes builders add, and the type hierarchies.</summary>
    public partial class ConfigurationTreeService : IConfigurationTreeService
    {
        public List<NodeContainerNode> Roots { get; } = new()
        {
            new NodeContainerNode { Name = "Connectors" },
            new NodeContainerNode { Name = "System" },
            new NodeContainerNode { Name = "Models" },
        };

        public List<TypeHierarchy> Hierarchies { get; } = new();

        public NodeContainerNode GetConnectorsNode() => this.Roots[0];

        public NodeContainerNode GetSystemNode() => this.Roots[1];

        public NodeContainerNode GetModelsNode() => this.Roots[2];

        public void AddNode(ConfigurationTreeNode node, Guid parentId)
        {
            var parent = this.Roots.SelectMany(Flatten).FirstOrDefault(n => n.Id == parentId) ?? throw new InvalidOperationException($"No node {parentId}.");
            parent.Children.Add(node);
        }

        public TypeHierarchy HierarchyForType<T>()
        {
            var hierarchy = this.Hierarchies.FirstOrDefault(h => h.Type == typeof(T));
            if (hierarchy is null)
            {
                hierarchy = new TypeHierarchy(typeof(T));
                this.Hierarchies.Add(hierarchy);
            }

            return hierarchy;
        }

        private static IEnumerable<ConfigurationTreeNode> Flatten(ConfigurationTreeNode node) => new[] { node }.Concat(node.Children.SelectMany(Flatten));
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>Runs when a configuration version is applied and completes it.</summary>
    public partial interface IConfigurationVersionAutoConfigurator
    {
        void Configure(IAutoConfigurationVersionContext context);
    }

    public partial interface IAutoConfigurationVersionContext
    {
        IEnumerable<IEntityBase> Entities { get; }

        void AddEntity(object entity);

        void UpdateEntity(object entity);
    }

    /// <summary>The stand-in context: the entity store, and what the auto-configurators added and updated.</summary>
    public partial class AutoConfigurationVersionContext : IAutoConfigurationVersionContext
    {
        private readonly EntityStore store;

        public AutoConfigurationVersionContext(EntityStore store) => this.store = store;

        public IEnumerable<IEntityBase> Entities => this.store.Entities.OfType<IEntityBase>().ToList();

        public List<object> Added { get; } = new();

        public List<object> Updated { get; } = new();

        public void AddEntity(object entity)
        {
            this.store.Add(entity);
            this.Added.Add(entity);
        }

        public void UpdateEntity(object entity)
        {
            if (!this.Updated.Contains(entity))
            {
                this.Updated.Add(entity);
            }
        }
    }
}

namespace FendaVia.Influx.Configuration
{
    /// <summary>The configuration cannot run as it is: a new version must be applied.</summary>
    public partial class InvalidConfigurationVersionException : Exception
    {
        public InvalidConfigurationVersionException(string message)
            : base(message)
        {
        }
    }

    /// <summary>An OnSave composer: runs when an entity of the type (or a derived one) is saved.</summary>
    public partial class EntityComposerConfiguration
    {
        public EntityComposerConfiguration(Type entityType, Action<object, IInfluxEntitySaveChangesContext> compose)
        {
            this.EntityType = entityType;
            this.Compose = compose;
        }

        public Type EntityType { get; }

        public Action<object, IInfluxEntitySaveChangesContext> Compose { get; }
    }

    /// <summary>A setting that may be attached to the entities of a type, overriding the global one below them.</summary>
    public partial class AttachedSettingRegistration
    {
        public AttachedSettingRegistration(string settingType, Type entityType, Type sourceType)
        {
            this.SettingType = settingType;
            this.EntityType = entityType;
            this.SourceType = sourceType;
        }

        public string SettingType { get; }

        public Type EntityType { get; }

        public Type SourceType { get; }
    }

    public partial interface IConfigurationComposer
    {
        IConfigurationComposer RegisterEntityComposer(IEnumerable<EntityComposerConfiguration> composers);

        IConfigurationComposer RegisterAttachedSettings(IEnumerable<AttachedSettingRegistration> settings);
    }

    /// <summary>Holds the OnSave composers and attached settings the modules register.</summary>
    public partial class ConfigurationComposer : IConfigurationComposer
    {
        public List<EntityComposerConfiguration> Composers { get; } = new();

        public List<AttachedSettingRegistration> AttachedSettings { get; } = new();

        public IConfigurationComposer RegisterEntityComposer(IEnumerable<EntityComposerConfiguration> composers)
        {
            this.Composers.AddRange(composers);
            return this;
        }

        public IConfigurationComposer RegisterAttachedSettings(IEnumerable<AttachedSettingRegistration> settings)
        {
            this.AttachedSettings.AddRange(settings);
            return this;
        }
    }

    public partial interface IInfluxSettingsService
    {
        T GetSettingUsingDefaultHierarchy<T>(IEntityBase entity) where T : class;
    }

    /// <summary>
    /// Settings by hierarchy: a setting attached to the entity or to its nearest ancestor wins; else the global setting
    /// (the configuration's entity of that type); else the setting's defaults.
    /// </summary>
    public partial class InfluxSettingsService : IInfluxSettingsService
    {
        private readonly IExecutionEntityStore store;

        public InfluxSettingsService(IExecutionEntityStore store) => this.store = store;

        public T GetSettingUsingDefaultHierarchy<T>(IEntityBase entity) where T : class
        {
            for (var current = entity as InfluxEntity; current is not null; current = current.ParentEntity)
            {
                var attached = current.GetAttachedProperty<T>();
                if (attached is not null)
                {
                    return attached;
                }
            }

            return this.store.GetSingleton<T>() ?? (T)Activator.CreateInstance(typeof(T), nonPublic: true);
        }
    }
}
