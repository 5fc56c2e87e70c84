/*
 * Serializable data-contract query carrying a time window, an optional id, a numeric finality and
 * optional structure comments; only DataMember members are serialized.
 */
using System;
using System.Runtime.Serialization;

#nullable enable
namespace FendaVia.Influx.Monitoring.Sandre
{
    [DataContract(Namespace="http://schemas.vendor.example/influx/1.0.0/monitoring")]
    public class SandreQuery
    {
        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }
        
        [DataMember] 
        public Guid? Id { get; set; }

        [DataMember]
        public int Finality { get; set; }

        [DataMember]
        public StructureComment[]? Comments { get; set; }
    }
}
