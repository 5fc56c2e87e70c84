/*
 * Returns the net volume flux of an area: the sum of the available added-series samples minus the
 * sum of the subtracted-series samples. Missing samples count as absent, so with no data the
 * result is 0 rather than null.
 */
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.Monitoring.ECP;

internal sealed class AreaIndicatorsComputeFlowMethods : AreaIndicatorComputeVolume, ISamplesComputer
{
    public AreaIndicatorsComputeFlowMethods(IEnumerable<ScalarTimeSeries> volumeTimeSeriesAdd, IEnumerable<ScalarTimeSeries> volumeTimeSeriesSub)
        : base(volumeTimeSeriesAdd, volumeTimeSeriesSub)
    {
    }

    public double? ComputeSamples(IIndicatorComputationContext computeContext)
    {
        IEnumerable<double> valuesTotalVolumeAdd = GetValues(computeContext, this.volumeTimeSeriesAdd);
        IEnumerable<double> valuesTotalVolumeSub = GetValues(computeContext, this.volumeTimeSeriesSub);
        // For example, added samples of 100 and 20 and a subtracted sample of 45 give 75.
        double flux = valuesTotalVolumeAdd.Sum() - valuesTotalVolumeSub.Sum();

        return flux;
    }
}
