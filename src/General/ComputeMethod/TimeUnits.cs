using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.General.ComputeMethod
{
    /// <summary>
    /// Sampling step time unit.
    /// </summary>
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(GeneralResources), "TimeUnits")]
    public enum TimeUnits
    {
        /// <summary>
        /// Unknow unit.
        /// </summary>
        [EnumMember]
        Unspecified = 0,

        /// <summary>
        /// Hours.
        /// </summary>
        [EnumMember]
        Hours = 1,

        /// <summary>
        /// Minutes.
        /// </summary>
        [EnumMember]
        Minutes,

        /// <summary>
        /// Seconds.
        /// </summary>
        [EnumMember]
        Seconds
    }
}
