using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s.ServiceModel.Publication;
using FendaVia.Em2s.ServiceModel.Publication.Fluent;
using FendaVia.Influx.Entities;
using FendaVia.Influx.PublicationService;
using FendaVia.Influx.TimeSeries;
using TimeSeries = FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.WasteWaterTreatmentPlant
{
    using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;

    /// <summary>
    /// Provides a WebService API configurator for the Entities.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class WasteWaterTreatmentPlantEntitiesApiConfigurator : IPublicationWebServiceConfigurator
    {
        #region --- Constants ---

        /// <summary>
        ///  Name of the Time Series Property under the web service.
        /// </summary>
        private const string TreatedVolume24HPropertyName = "treatedVolume24h";

        /// <summary>
        ///  Name of the Time Series Property under the web service.
        /// </summary>
        private const string IncomingVolume24HPropertyName = "incomingVolume24h";

        /// <summary>
        ///  Name of the Time Series Property under the web service.
        /// </summary>
        private const string BypassVolume24HPropertyName = "bypassVolume24h";

        /// <summary>
        ///  Name of the Time Series Property under the web service.
        /// </summary>
        private const string UpStreamVolume24HPropertyName = "upStreamVolume24h";

        /// <summary>
        ///  Name of the Time Series Property under the web service.
        /// </summary>
        private const string ExternalVolume24HPropertyName = "externalVolume24h";

        #endregion --- Constants ---
        #region --- IPublicationWebServiceConfigurator Members ---

        /// <inheritdoc />
        public void Configure(IPublicationWebServiceBuilderContext context)
        {
            ConfigureWasteWaterTreatmentPlant(context);
        }

        #endregion --- IPublicationWebServiceConfigurator Members ---

        #region --- Private Methods ---

        /// <summary>
        /// Publishes the plant type as "Wwtp" with two indicator properties and five 24-hour volume
        /// series.
        /// </summary>
        private void ConfigureWasteWaterTreatmentPlant(IPublicationWebServiceBuilderContext context)
        {
            var wwtpType = context.WebService.TypeFrom<WasteWaterTreatmentPlant>("Wwtp");
            // Property name and indicator key are the same constant, so the published name follows
            // the indicator name.
            wwtpType.Property(WasteWaterTreatmentPlantIndicatorComputation.ComputeExternalIncomeVolumeName)
                .BindToIndicator(ps => WasteWaterTreatmentPlantIndicatorComputation.ComputeExternalIncomeVolumeName);
            wwtpType.Property(WasteWaterTreatmentPlantIndicatorComputation.ComputeSpilledVolumeName)
                .BindToIndicator(ps => WasteWaterTreatmentPlantIndicatorComputation.ComputeSpilledVolumeName);
            // The attached series tags are matched by exact string; the series must exist on the
            // entity under these tags to return data.
            wwtpType.Property(TreatedVolume24HPropertyName)
                .BindToTimeSeries(
                    al => al.GetAttachedScalarTimeSeries(
                        "TreatedVolume24h"));
            wwtpType.Property(IncomingVolume24HPropertyName)
                .BindToTimeSeries(
                    al => al.GetAttachedScalarTimeSeries(
                        "IncomingVolume24h"));
            wwtpType.Property(BypassVolume24HPropertyName)
                .BindToTimeSeries(
                    al => al.GetAttachedScalarTimeSeries(
                        "BypassVolume24h"));
            wwtpType.Property(UpStreamVolume24HPropertyName)
                .BindToTimeSeries(
                    al => al.GetAttachedScalarTimeSeries(
                        "UpStreamVolume24h"));
            wwtpType.Property(ExternalVolume24HPropertyName)
                .BindToTimeSeries(
                    al => al.GetAttachedScalarTimeSeries(
                        "ExternalVolume24h"));
        }

        #endregion --- Private Methods ---
    }
}
