/*
 * Base for the area volume indicators. It holds the added and subtracted series and a helper that
 * reads their current samples. Unlike the validity computer, GetValues does not fail: it skips
 * null or missing samples and returns an empty list for a context that is not a series context.
 * Derived classes therefore sum whatever values are present.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.Monitoring.ECP;

internal abstract class AreaIndicatorComputeVolume
{
    protected readonly IEnumerable<ScalarTimeSeries> volumeTimeSeriesAdd;
    protected readonly IEnumerable<ScalarTimeSeries> volumeTimeSeriesSub;

    protected AreaIndicatorComputeVolume(IEnumerable<ScalarTimeSeries> volumeTimeSeriesAdd, IEnumerable<ScalarTimeSeries> volumeTimeSeriesSub)
    {
        ValidationHelper.IsNotNull(volumeTimeSeriesAdd, nameof(volumeTimeSeriesAdd));
        ValidationHelper.IsNotNull(volumeTimeSeriesSub, nameof(volumeTimeSeriesSub));

        this.volumeTimeSeriesAdd = volumeTimeSeriesAdd;
        this.volumeTimeSeriesSub = volumeTimeSeriesSub;
    }

    /// <summary>
    /// A new list is returned on each call. An empty result sums to 0 in callers, so it is not told
    /// apart from real zero volumes.
    /// </summary>
    protected static IEnumerable<double> GetValues(IIndicatorComputationContext computationContext, IEnumerable<ScalarTimeSeries> timeSeries)
    {
        List<double> result = [];
        if (computationContext is IIndicatorSeriesComputationContext computationSeriesContext)
        {
            foreach (ScalarTimeSeries? serie in timeSeries)
            {
                DataSample<double>? sample = computationSeriesContext.GetSample(serie);
                // A missing sample reduces the sum instead of failing the computation.
                if (sample is not null && sample.IsNotMissing())
                {
                    result.Add(sample.Value);
                }
            }
        }

        return result;
    }
}
