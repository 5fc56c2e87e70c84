using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Monitoring.ECP;

/// <summary>
/// An element of a steady-flow balance (a measuring point's diagnosis): its nightly flow and the volumes it splits its
/// flow into.
/// </summary>
public class SteadyFlowDiagModel : InfluxEntity
{
    public ScalarTimeSeries NightlyFlowTimeSeries { get; set; }

    /// <summary>Produced volume.</summary>
    public ScalarTimeSeries TotalVolumeTimeSeries { get; set; }

    /// <summary>Steady (ECP, parasitic clear water) volume.</summary>
    public ScalarTimeSeries SteadyVolumeTimeSeries { get; set; }

    public ScalarTimeSeries WasteWaterVolumeTimeSeries { get; set; }

    /// <summary>Rain (ECPM, meteoric clear water) volume.</summary>
    public ScalarTimeSeries RainVolumeTimeSeries { get; set; }

    public ScalarTimeSeries HourlyRainOverVolumeTimeSeries { get; set; }
}
