using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <summary>
    /// The export comment of one structure of a scenario, addressed by the structure code.
    /// </summary>
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    public class StructureComment
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string? Comment { get; set; }
    }
}
