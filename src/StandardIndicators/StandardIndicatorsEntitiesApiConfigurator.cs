using FendaVia.Em2s.ServiceModel.Publication.Fluent;
using FendaVia.Influx.Entities;
using FendaVia.Influx.PublicationService;
using System.Diagnostics.CodeAnalysis;

namespace FendaVia.Influx.Monitoring.StandardIndicators
{
	/// <summary>
	/// Configures the publication web service for standard indicator entities.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class StandardIndicatorsEntitiesApiConfigurator : IPublicationWebServiceConfigurator
	{
		/// <summary>
		/// Configures the published entity types.
		/// </summary>
		public void Configure(IPublicationWebServiceBuilderContext context)
		{
			// Pumping stations are the only entity type this configurator publishes.
			ConfigurePumpingStation(context);
		}

		/// <summary>
		/// Configure type description for pumping stations
		/// and bind their properties to the pumping station indicators.
		/// </summary>
		private void ConfigurePumpingStation(IPublicationWebServiceBuilderContext context)
		{
			// The published collection name is part of the web service contract, so renaming it
			// changes what clients query.
			TypeDescriptionBuilder<IPumpingStation> wsType = context.WebService.TypeFrom<IPumpingStation>("PumpingStations");
			// Each property reuses the indicator name as its published name, so the exposed
			// property and the bound indicator stay the same string.
			wsType.Property(PumpingStationIndicators.PumpedVolumeIndicator)
				  .BindToIndicator(ps => PumpingStationIndicators.PumpedVolumeIndicator);
			wsType.Property(PumpingStationIndicators.PumpingFunctioningTimeIndicator)
				  .BindToIndicator(ps => PumpingStationIndicators.PumpingFunctioningTimeIndicator);
			wsType.Property(PumpingStationIndicators.PumpingNumberStartsIndicator)
				  .BindToIndicator(ps => PumpingStationIndicators.PumpingNumberStartsIndicator);
		}
	}
}
