using FendaVia.Em2s;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.TimeSeries;
using System.Diagnostics.CodeAnalysis;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

/// <summary>
/// Computes the discharged volume over a period.
/// </summary>
internal sealed class AreaIndicatorComputeDischargedVolume : ISamplesComputer
{
    /// <summary>
    /// The computation context.
    /// </summary>
    private readonly IIndicatorComputeContext computeContext;

    /// <summary>
    /// Initializes a new instance of the <see cref="AreaIndicatorComputeDischargedVolume"/> class.
    /// </summary>
    /// <param name="computeContext">Compute context</param>
    public AreaIndicatorComputeDischargedVolume(IIndicatorComputeContext computeContext)
    {
        // A null context is rejected here, so ComputeSamples can read its aggregation period
        // without a check.
        ValidationHelper.IsNotNull(computeContext, "computeContext");

        this.computeContext = computeContext;
    }

    /// <summary>
    /// <see cref="ISamplesComputer.ComputeSamples"/>
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification="use ValidationHelper")]
    public double? ComputeSamples(IIndicatorComputationContext context)
    {
        // Only period contexts carry a start, an end and samples; any other context gives null
        // instead of a volume.
        if (context is IIndicatorPeriodComputationContext periodContext)
        {
            // Linear integral of the samples between start and end using the aggregation period
            // from the construction context; for example, a steady 2 per second over a 3600-second
            // period gives 7200.
            return ScalarMathMethods.Integral(periodContext.StartTime, periodContext.EndTime, periodContext.Samples, this.computeContext.AggregationPeriod, IntegralOrder.Linear, true);
        }

        return null;
    }
}
