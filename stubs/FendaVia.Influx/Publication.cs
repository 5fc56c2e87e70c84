// Stand-in for the platform (FendaVia.Influx.PublicationService, FendaVia.Em2s.ServiceModel.Publication.Fluent): the
// publication web-service description that configurators fill, and its evaluation.
using FendaVia.Em2s.ServiceModel.Publication.Fluent;

namespace FendaVia.Influx.PublicationService
{
    public partial interface IPublicationWebServiceConfigurator
    {
        void Configure(IPublicationWebServiceBuilderContext context);
    }

    public partial interface IPublicationWebServiceBuilderContext
    {
        PublicationWebServiceBuilder WebService { get; }
    }

    /// <summary>The web service being described: its published types.</summary>
    public partial class PublicationWebServiceBuilder : IPublicationWebServiceBuilderContext
    {
        public List<TypeDescription> Types { get; } = new();

        public PublicationWebServiceBuilder WebService => this;

        public TypeDescriptionBuilder<T> TypeFrom<T>(string name)
        {
            var builder = new TypeDescriptionBuilder<T>(name);
            this.Types.Add(builder);
            return builder;
        }
    }
}

namespace FendaVia.Em2s.ServiceModel.Publication.Fluent
{
    /// <summary>A published property: bound to an indicator or to a time series.</summary>
    public partial class PublishedProperty
    {
        public string Name { get; init; }

        /// <summary>The indicator name for an entity, when bound to an indicator.</summary>
        public Func<object, string> Indicator { get; set; }

        /// <summary>The series of an entity, when bound to a time series.</summary>
        public Func<object, ScalarTimeSeries> TimeSeries { get; set; }
    }

    /// <summary>A published type: its name, entity type and properties.</summary>
    public abstract partial class TypeDescription
    {
        protected TypeDescription(string name, Type entityType)
        {
            this.Name = name;
            this.EntityType = entityType;
        }

        public string Name { get; }

        public Type EntityType { get; }

        public List<PublishedProperty> Properties { get; } = new();
    }

    public partial class TypeDescriptionBuilder<T> : TypeDescription
    {
        public TypeDescriptionBuilder(string name)
            : base(name, typeof(T))
        {
        }

        public PropertyDescriptionBuilder<T> Property(string name)
        {
            var property = new PublishedProperty { Name = name };
            this.Properties.Add(property);
            return new PropertyDescriptionBuilder<T>(property);
        }
    }

    public partial class PropertyDescriptionBuilder<T>
    {
        private readonly PublishedProperty property;

        public PropertyDescriptionBuilder(PublishedProperty property) => this.property = property;

        public PropertyDescriptionBuilder<T> BindToIndicator(Func<T, string> indicator)
        {
            this.property.Indicator = e => indicator((T)e);
            return this;
        }

        public PropertyDescriptionBuilder<T> BindToTimeSeries(Func<T, ScalarTimeSeries> series)
        {
            this.property.TimeSeries = e => series((T)e);
            return this;
        }
    }
}
