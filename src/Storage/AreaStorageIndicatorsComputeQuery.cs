/*
 * Bundles the inputs for computing an area's storage indicators: the area, the tanks' volume
 * series with thresholds, a type string and a start and end time. Every property is init-only, so
 * its value is fixed once the object is initialized.
 */
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Storage
{
    internal record AreaStorageIndicatorsComputeQuery 
    {       
        /// <summary>
        /// Arguments are stored as given; nothing checks for null or that start comes before end.
        /// </summary>
        internal AreaStorageIndicatorsComputeQuery(IArea area, IEnumerable<ScalarTimeSeriesWithThreshold> storageTanksVolumeSeriesWithTreshold, string type, DateTime start, DateTime end)
        {
            Area = area;
            StorageTanksVolumeSeriesWithTreshold = storageTanksVolumeSeriesWithTreshold;
            Type = type;
            Start = start;
            End = end;
        }

        internal IArea Area { get; init; }
        internal IEnumerable<ScalarTimeSeriesWithThreshold> StorageTanksVolumeSeriesWithTreshold { get; init; }
        internal string Type { get; init; }
        internal DateTime Start { get; init; }
        internal DateTime End { get; init; }
    }
}
