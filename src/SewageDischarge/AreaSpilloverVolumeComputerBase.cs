using FendaVia.Em2s.TimeSeries;
using System;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// Base class for computing area spillover volume.
    /// </summary>
    internal class AreaSpilloverVolumeComputerBase
    {
        /// <summary>
        /// Integrates the data samples.
        /// </summary>
        protected DataSample<double>[] IntegrateDataSamples(DateTime start, DateTime end, TimeSpan step, IEnumerable<DataSample<double>> dataSamples)
        {
            // Shared by all volume computers, so each one integrates its samples the same way for
            // a given step.
            return Execution.ModelIndicatorsHelper.IntegrateDataSamples(start, end, step, dataSamples);
        }
    }
}
