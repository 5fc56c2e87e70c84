/*
 * Serializable enum giving the nature of a sewage structure, each member paired with a
 * display-name key in SandreResource.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Monitoring;
using FendaVia.Influx.Monitoring.Sandre;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    public enum SewageStructureNature
    {
        /// <summary>
        /// Unknown is 0, so it is also the enum's default value for an unset field.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Unknown")]
        [EnumMember]
        Unknown,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Urban")]
        [EnumMember]
        Urban,

        /// <summary>
        /// The key is "IndustrialNature", distinct from the "Industrial" key used by
        /// SewageStructureType in the same resource.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "IndustrialNature")]
        [EnumMember]
        Industrial,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Farming")]
        [EnumMember]
        Farming,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Private")]
        [EnumMember]
        Private,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Mixed")]
        [EnumMember]
        Mixed
    }
}
