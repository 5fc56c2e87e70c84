using System;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// Data about an area's discharge.
    /// </summary>
    internal abstract record AreaSpilloverComputationBase
    {        
        /// <summary>
        /// The unique identifier of the area.
        /// </summary>
        public Guid AreaId { get; set; }
        /// <summary>
        /// The type of the spillover event to consider.
        /// </summary>
        public string Type { get; set; }
    }
}
