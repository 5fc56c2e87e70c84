/*
 * Holds the result of a storage-indicator computation for one area: the area and type, plus two
 * series of double samples for dynamic and maximum stored volume.
 */
using System.Collections.Generic;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Storage
{
    internal record AreaStorageIndicatorsComputeResult : AreaStorageIndicatorsComputeResultBase
    {
        public AreaStorageIndicatorsComputeResult(
            IArea area,
            string type,
            IEnumerable<DataSample<double>> dynamicStoredVolumeSamples,
            IEnumerable<DataSample<double>> maximumStoredVolumeSamples)
        {
            this.Area = area;
            this.Type = type;
            // Both sequences are stored as passed without being enumerated, so a deferred query
            // passed in is evaluated only when read.
            this.DynamicStoredVolumeSamples = dynamicStoredVolumeSamples;
            this.MaximumStoredVolumeSamples = maximumStoredVolumeSamples;
        }

        public IEnumerable<DataSample<double>> DynamicStoredVolumeSamples { get; set; }

        public IEnumerable<DataSample<double>> MaximumStoredVolumeSamples { get; set; }
    }
}
