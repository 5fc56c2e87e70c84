/*
 * Serializable enum classifying sewage structures by type, with each member marked EnumMember so
 * the data contract writes it by name, and paired with a SandreResource display-name key. Values
 * are implicit positions, from Unknown at 0 to Forest at 21.
 */
using FendaVia.Em2s;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    public enum SewageStructureType
    {
        /// <summary>
        /// The "Unknown" key is the same one SewageStructureNature uses, so both enums show the
        /// same label for it.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Unknown")]
        [EnumMember]
        Unknown,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Composting")]
        [EnumMember]
        Composting,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "DiffuseRejection")]
        [EnumMember]
        DiffuseRejection,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Incineration")]
        [EnumMember]
        Incineration,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "MarineRejection")]
        [EnumMember]
        MarineRejection,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "HydrogeologicalRejection")]
        [EnumMember]
        HydrogeologicalRejection,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "HydrographicRejection")]
        [EnumMember]
        HydrographicRejection,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Dump")]
        [EnumMember]
        Dump,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Transit")]
        [EnumMember]
        Transit,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Spreading")]
        [EnumMember]
        Spreading,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Municipality")]
        [EnumMember]
        Municipality,

        /// <summary>
        /// Industrial here is 11; it is a separate member from SewageStructureNature.Industrial,
        /// and its key "Industrial" is not the "IndustrialNature" key used there.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Industrial")]
        [EnumMember]
        Industrial,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "CollectionSystem")]
        [EnumMember]
        CollectionSystem,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "WWTP")]
        [EnumMember]
        WWTP,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "UTSP")]
        [EnumMember]
        UTSP,

        /// <summary>
        /// Rejection has its own value, 15, and key, apart from the four members whose names end in
        /// Rejection above.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Rejection")]
        [EnumMember]
        Rejection,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Farm")]
        [EnumMember]
        Farm,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Drying")]
        [EnumMember]
        Drying,

        /// <summary>
        /// ProductComposting and RubbishComposting take 18 and 19, far from Composting at 1.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "ProductComposting")]
        [EnumMember]
        ProductComposting,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "RubbishComposting")]
        [EnumMember]
        RubbishComposting,

        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "Methane")]
        [EnumMember]
        Methane,

        /// <summary>
        /// The key "ForestSpreading" differs from the member name Forest; the data contract writes
        /// Forest while the label comes from the key.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "ForestSpreading")]
        [EnumMember]
        Forest
    }
}
