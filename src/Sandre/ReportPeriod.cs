/*
 * Serializable enum of reporting periods, each member paired with a display-name key in
 * SandreResource.
 */
using FendaVia.Em2s;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    public enum ReportPeriod
    {
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Free")]
        Free,

        /// <summary>
        /// The key "Montlhy" must match the resource entry exactly, not the member name.
        /// </summary>
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Montlhy")]
        Month,

        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Yearly")]
        Year
    }
}
