/*
 * Produces a validity flag of 1 or 0 for an area from three kinds of volume series taken from its
 * steady-flow models: steady, rain and wastewater volumes. Each kind is split into models that are
 * added and models that are subtracted. The constructor projects the model lists into six deferred
 * sequences. ComputeSamples reads the current sample of each series through the series computation
 * context and returns 0 as soon as a sample is missing, the context is not a series context, or a
 * subtracted sum exceeds its added sum. GetAllSeries flattens the six sequences for callers that
 * need every input series.
 */
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.Monitoring.ECP;

internal sealed class AreaIndicatorComputeECPVolumesValidity : ISamplesComputer
{
    private readonly IEnumerable<ScalarTimeSeries> ecppVolumeTimeSeriesAdd;
    private readonly IEnumerable<ScalarTimeSeries> ecppVolumeTimeSeriesSub;
    private readonly IEnumerable<ScalarTimeSeries> ecpmVolumeTimeSeriesAdd;
    private readonly IEnumerable<ScalarTimeSeries> ecpmVolumeTimeSeriesSub;
    private readonly IEnumerable<ScalarTimeSeries> ecpwVolumeTimeSeriesAdd;
    private readonly IEnumerable<ScalarTimeSeries> ecpwVolumeTimeSeriesSub;

    internal AreaIndicatorComputeECPVolumesValidity(SteadyFlowAreaProperties steadyFlowAreaProperties)
    {
        // Select is deferred, so each later enumeration re-reads the model lists and their series
        // properties as they are at that moment.
        this.ecppVolumeTimeSeriesAdd = steadyFlowAreaProperties.SteadyFlowDiagModelAdd.Select(m => m.SteadyVolumeTimeSeries);
        this.ecppVolumeTimeSeriesSub = steadyFlowAreaProperties.SteadyFlowDiagModelSub.Select(m => m.SteadyVolumeTimeSeries);

        this.ecpmVolumeTimeSeriesAdd = steadyFlowAreaProperties.SteadyFlowDiagModelAdd.Select(m => m.RainVolumeTimeSeries);
        this.ecpmVolumeTimeSeriesSub = steadyFlowAreaProperties.SteadyFlowDiagModelSub.Select(m => m.RainVolumeTimeSeries);

        this.ecpwVolumeTimeSeriesAdd = steadyFlowAreaProperties.SteadyFlowDiagModelAdd.Select(m => m.WasteWaterVolumeTimeSeries);
        this.ecpwVolumeTimeSeriesSub = steadyFlowAreaProperties.SteadyFlowDiagModelSub.Select(m => m.WasteWaterVolumeTimeSeries);
    }

    public double? ComputeSamples(IIndicatorComputationContext context)
    {
        // Failures return 0, not null, so unreadable data marks the area invalid rather than
        // leaving the indicator without a value.
        if (!this.TryGetValues(context, this.ecppVolumeTimeSeriesAdd, out List<double>? valuesEcppAdd))
        {
            return 0;
        }

        if (!this.TryGetValues(context, this.ecppVolumeTimeSeriesSub, out List<double>? valuesEcppSub))
        {
            return 0;
        }

        // The steady pair is checked first. For example, an added sum of 10 and a subtracted sum
        // of 12 return 0 before any rain series is read.
        if (valuesEcppSub.Sum() > valuesEcppAdd.Sum())
        {
            return 0;
        }

        if (!this.TryGetValues(context, this.ecpmVolumeTimeSeriesAdd, out List<double>? valuesEcpmAdd))
        {
            return 0;
        }

        if (!this.TryGetValues(context, this.ecpmVolumeTimeSeriesSub, out List<double>? valuesEcpmSub))
        {
            return 0;
        }

        // Equal sums pass; only a strictly larger subtracted sum fails.
        if (valuesEcpmSub.Sum() > valuesEcpmAdd.Sum())
        {
            return 0;
        }

        if (!this.TryGetValues(context, this.ecpwVolumeTimeSeriesAdd, out List<double>? valuesEcpwAdd))
        {
            return 0;
        }

        if (!this.TryGetValues(context, this.ecpwVolumeTimeSeriesSub, out List<double>? valuesEcpwSub))
        {
            return 0;
        }

        if (valuesEcpwSub.Sum() > valuesEcpwAdd.Sum())
        {
            return 0;
        }

        // This is reached only when all three pairs were read without a missing sample and each
        // subtracted sum is at most its added sum.
        return 1;
    }

    /// <summary>
    /// A new list is built on each call, in the order steady, rain, wastewater, with the added
    /// series before the subtracted ones.
    /// </summary>
    internal List<ScalarTimeSeries> GetAllSeries()
    {
        List<ScalarTimeSeries> result = [];
        result.AddRange(this.ecppVolumeTimeSeriesAdd);
        result.AddRange(this.ecppVolumeTimeSeriesSub);

        result.AddRange(this.ecpmVolumeTimeSeriesAdd);
        result.AddRange(this.ecpmVolumeTimeSeriesSub);

        result.AddRange(this.ecpwVolumeTimeSeriesAdd);
        result.AddRange(this.ecpwVolumeTimeSeriesSub);
        return result;
    }

    private bool TryGetValues(IIndicatorComputationContext context, IEnumerable<ScalarTimeSeries> timeSeries, out List<double> values)
    {
        // The list is assigned first so the out parameter is set even when false is returned.
        values = [];
        if (context is not IIndicatorSeriesComputationContext computationSeriesContext)
        {
            return false;
        }

        foreach (ScalarTimeSeries? serie in timeSeries)
        {
            DataSample<double>? sample = computationSeriesContext.GetSample(serie);
            // A null sample is skipped without failing. A pair with no samples therefore sums to 0
            // on both sides and passes, and only a sample flagged as missing fails the group.
            if (sample is not null)
            {
                if (sample.IsMissing)
                {
                    return false;
                }

                values.Add(sample.Value);
            }
        }

        return true;
    }
}
