/*
 * Exposes three area entity types on the publication web service, each under its own endpoint
 * name. Every endpoint gets the same three properties, each bound to the indicator of the same
 * name.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s.ServiceModel.Publication.Fluent;
using FendaVia.Influx.Entities;
using FendaVia.Influx.PublicationService;

namespace FendaVia.Influx.Monitoring.ECP;

[ExcludeFromCodeCoverage]
public class EcpPublicationWebServiceConfigurator : IPublicationWebServiceConfigurator
{
    public void Configure(IPublicationWebServiceBuilderContext context)
    {
        this.ConfigureEndPoint<CollectionSystemBase>(context, "DrainagesAreas");
        this.ConfigureEndPoint<CollectionSystem>(context, "CollectionSystems");
        this.ConfigureEndPoint<CollectionSewageSystem>(context, "CollectionSewageSystems");
    }

    private void ConfigureEndPoint<T>(IPublicationWebServiceBuilderContext context, string endPointName)
    {
        TypeDescriptionBuilder<T> endpoint = context.WebService.TypeFrom<T>(endPointName);
        // The lambda ignores the entity and returns a constant, so every instance of the type is
        // bound to the indicator with that name.
        endpoint.Property("AreaECPVolume").BindToIndicator(ps => "AreaECPVolume");
        endpoint.Property("AreaECPMVolume").BindToIndicator(ps => "AreaECPMVolume");
        endpoint.Property("AreaWasteWaterVolume").BindToIndicator(ps => "AreaWasteWaterVolume");
    }
}
