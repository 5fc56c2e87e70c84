/*
 * Abstract serializable entity whose single data member is a StorageIndicatorsVirtualSettings
 * value with a localized display name.
 */
using System.Runtime.Serialization;

using FendaVia.Em2s;

namespace FendaVia.Influx.Monitoring.Storage
{
    [DataContract(Name = "EntityGeneratorHack", Namespace = "http://schemas.vendor.example/influx/1.0.0/monitoring")]
    public abstract class EntityGeneratorHack : InfluxEntity
    {
        [DataMember]
        [LocalizableDisplayName(typeof(StorageResources), "StorageIndicatorsVirtualSettings")]
        public StorageIndicatorsVirtualSettings StorageIndicatorsVirtualSettings { get; set; }
    }   
}
