/*
 * Exposes daily flow volumes through the publication web service. Weirs are published under the
 * collection name Weirs with a volumeSpill24h property, and flowmeters under Flowmeters with a
 * volume24h property; both properties are bound to the entity's Flow.DailyVolumeTimeSeries.
 */
namespace FendaVia.Influx.Monitoring
{
    using FendaVia.Influx.Entities;
    using FendaVia.Influx.PublicationService;
    using FendaVia.Em2s.ServiceModel.Publication.Fluent;
    using System.Diagnostics.CodeAnalysis;
    /// <summary>
    /// Class MonitoringWebServiceConfigurator.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MonitoringWebServiceConfigurator : IPublicationWebServiceConfigurator
    {
        /// <summary>
        /// These are the property names the web service publishes, so changing them changes the
        /// names that clients see.
        /// </summary>
        private const string VolumeSpill24hPropertyName = "volumeSpill24h";

        private const string Volume24hPropertyName = "volume24h";

        /// <inheritdoc/>
        public void Configure(IPublicationWebServiceBuilderContext context)
        {
            ConfigureSewerOverflowBase(context);
            ConfigureFlowMeter(context);
        }

        private void ConfigureSewerOverflowBase(IPublicationWebServiceBuilderContext context)
        {
            // The null-conditional access yields null instead of throwing when a weir has no Flow.
            context.WebService.TypeFrom<Weir>("Weirs")
               .Property(VolumeSpill24hPropertyName)
                .BindToTimeSeries(ol => ol.Flow?.DailyVolumeTimeSeries);
        }

        private void ConfigureFlowMeter(IPublicationWebServiceBuilderContext context)
        {
            context.WebService.TypeFrom<FlowMeter>("Flowmeters")
               .Property(Volume24hPropertyName)
                .BindToTimeSeries(ol => ol.Flow?.DailyVolumeTimeSeries);
        }
    }
}
