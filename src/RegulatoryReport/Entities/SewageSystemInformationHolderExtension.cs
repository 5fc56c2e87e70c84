using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.RegulatoryReport.EntitiesExtension;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.RegulatoryReport.Entities
{
    using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;
    /// <summary>
    /// Provides a interface for Sewage system data holder.
    /// </summary>
    public interface ISewageSystemInformationHolder : IWeatherInformationHolder
    {
        /// <summary>
        /// Gets the overflows information.
        /// </summary>
        List<SewerOverflowBaseExtension> Overflows { get; }

        /// <summary>
        /// Gets the waste water treatment plant holding all the required information.
        /// </summary>
        WasteWaterTreatmentPlant WasteWaterTreatmentPlant { get; }
    }

    /// <summary>
    /// Provides a interface for Weather data holder.
    /// </summary>
    public interface IWeatherInformationHolder
    {
        /// <summary>
        /// Gets the weather context time series containing all the required weather information.
        /// </summary>
        ScalarTimeSeries WeatherContextTimeSeries { get; }
    }
}
