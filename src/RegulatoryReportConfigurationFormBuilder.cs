/*
 * Registers form metadata for SewageSystem in the configurator: every field starts hidden and only
 * the five chained Show properties are made visible, so regulatory report settings are edited
 * through a restricted form.
 */
using Lordetro.Em2s.Configuration.Services;
using FendaVia.Em2s;
using FendaVia.Influx.Monitoring.RegulatoryReport;

namespace FendaVia.Influx.Monitoring
{
    public class RegulatoryReportConfigurationFormBuilder : IFormMetadataBuilder
    {
        public void Configure(IFormMetadataService metadataService)
        {
            ValidationHelper.IsNotNull(metadataService);

            metadataService
                .ForType<SewageSystem>(AllFieldsBehavior.Hide)
                .Show(e => e.EventTimeSeries)
                .Show(e => e.Overflows)
                .Show(e => e.Pollutants)
                .Show(e => e.WasteWaterTreatmentPlant)
                .Show(e => e.WeatherContextTimeSeries)
                ;
        }
    }
}
