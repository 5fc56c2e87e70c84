// Stand-in for the platform (Lordetro.Em2s.Application.*): module dependencies and the feature registrations
// (publication) made while modules initialize.
using FendaVia.Em2s.Runtime;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity
{
    /// <summary>The module is loaded after the given one.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(Type dependency) => this.Dependency = dependency;

        public Type Dependency { get; }
    }
}

namespace Lordetro.Em2s.Application.Publication
{
    /// <summary>What a module registers for the publication web services.</summary>
    public partial class PublicationOptions
    {
        public List<Type> Configurators { get; } = new();

        public PublicationOptions AddPublicationServiceConfigurator<T>()
        {
            this.Configurators.Add(typeof(T));
            return this;
        }
    }

    public static partial class PublicationFeatureExtensions
    {
        public static RuntimeFeatures Publication(this RuntimeFeatures features, Action<PublicationOptions> configure)
        {
            configure(features.PublicationOptions);
            return features;
        }
    }
}

namespace FendaVia.Em2s.Runtime
{
    public partial class RuntimeFeatures
    {
        public Lordetro.Em2s.Application.Publication.PublicationOptions PublicationOptions { get; } = new();
    }
}
