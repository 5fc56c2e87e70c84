/*
 * Computes a ratio for an area: the net produced volume (subtracted sums minus added sums) divided
 * by the output total minus the input total. All four sums come from the base GetValues, which
 * drops missing samples. The result is null when the denominator is zero.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.Monitoring.ECP;

internal sealed class AreaIndicatorComputeProducedVolumeRatio : AreaIndicatorComputeVolume, ISamplesComputer
{
    private readonly IEnumerable<ScalarTimeSeries> inputTotalVolumeTimeSeries;
    private readonly IEnumerable<ScalarTimeSeries> outputTotalVolumeTimeSeries;

    public AreaIndicatorComputeProducedVolumeRatio(IEnumerable<ScalarTimeSeries> volumeTimeSeriesAdd, IEnumerable<ScalarTimeSeries> volumeTimeSeriesSub, IEnumerable<ScalarTimeSeries> inputTotalVolumeTimeSeries, IEnumerable<ScalarTimeSeries> outputTotalVolumeTimeSeries)
        : base(volumeTimeSeriesAdd, volumeTimeSeriesSub)
    {
        ValidationHelper.IsNotNull(inputTotalVolumeTimeSeries, nameof(inputTotalVolumeTimeSeries));
        ValidationHelper.IsNotNull(outputTotalVolumeTimeSeries, nameof(outputTotalVolumeTimeSeries));

        this.inputTotalVolumeTimeSeries = inputTotalVolumeTimeSeries;
        this.outputTotalVolumeTimeSeries = outputTotalVolumeTimeSeries;
    }

    public double? ComputeSamples(IIndicatorComputationContext computeContext)
    {
        IEnumerable<double> valuestTotalVolumeAdd = GetValues(computeContext, this.volumeTimeSeriesAdd);
        IEnumerable<double> valuesTotalVolumeSub = GetValues(computeContext, this.volumeTimeSeriesSub);
        IEnumerable<double> valuesInputTotalVolume = GetValues(computeContext, this.inputTotalVolumeTimeSeries);
        IEnumerable<double> valuesOutputTotalVolume = GetValues(computeContext, this.outputTotalVolumeTimeSeries);

        // For example, an output of 500 and an input of 300 give 200. Subtracted 80 minus added 30
        // gives 50, so the result is 0.25. Equal totals, including a case with no usable samples
        // at all, give null.
        double denominator = valuesOutputTotalVolume.Sum() - valuesInputTotalVolume.Sum();
        if (denominator == 0)
        {
            return null;
        }

        // The sign order here is subtracted minus added, the reverse of the flux in
        // AreaIndicatorsComputeFlowMethods.
        double areaProducedVolumeFlux = valuesTotalVolumeSub.Sum() - valuestTotalVolumeAdd.Sum();
        return areaProducedVolumeFlux / denominator;
    }
}
