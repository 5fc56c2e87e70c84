/*
 * Defines the localisation codes as a data-contract enum in which every member is marked
 * EnumMember and paired with a SandreResource display-name key identical to its own name. Because
 * EnumMember sets no Value here, the data contract writes each member by its name. Renaming a
 * member therefore changes the serialized form as well as the resource lookup.
 */
using FendaVia.Em2s;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre
{
    // https://www.sandre.eaufrance.fr/atlas/srv/fre/catalog.search#/metadata/7c3eee94-c4d5-4923-977d-19227be8de37
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    public enum SandreLocalisation
    {
        /// <summary>
        /// No explicit values are set, so each member's number is its position: A1 is 0 and A8 is
        /// 7.
        /// </summary>
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "A1")]
        A1,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "A2")]
        A2,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "A3")]
        A3,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "A4")]
        A4,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "A5")]
        A5,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "A6")]
        A6,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "A7")]
        A7,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "A8")]
        A8,
        /// <summary>
        /// R1 to R3 continue the count at 8, 9 and 10.
        /// </summary>
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "R1")]
        R1,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "R2")]
        R2,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "R3")]
        R3,

        /// <summary>
        /// S1 is 11, and the S codes that follow are in text order rather than numeric order, so
        /// S10 is 12 and S2 is 19.
        /// </summary>
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S1")]
        S1,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S10")]
        S10,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S11")]
        S11,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S12")]
        S12,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S13")]
        S13,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S14")]
        S14,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S15")]
        S15,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S16")]
        S16,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S2")]
        S2,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S3")]
        S3,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S4")]
        S4,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S5")]
        S5,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S6")]
        S6,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S7")]
        S7,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S8")]
        S8,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S9")]
        S9,
        /// <summary>
        /// S17 to S19 come after S9 and take 27, 28 and 29; adding a member anywhere above would
        /// shift these numbers, which matters wherever the enum is stored or compared as an
        /// integer.
        /// </summary>
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S17")]
        S17,
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S18")]
        S18,
        /// <summary>
        /// The trailing comma after the last member is allowed by C# and lets a new code be
        /// appended without touching this line.
        /// </summary>
        [EnumMember]
        [LocalizableEnumMemberDisplayName(typeof(SandreResource), "S19")]
        S19,
    }
}
