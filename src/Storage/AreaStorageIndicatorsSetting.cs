/*
 * Persisted settings entity for area storage indicators, serialized as a data contract. Its only
 * member is a required scheduler configuration.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Monitoring.Storage
{
    [DataContract(Namespace = "http://schemas.vendor.example/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(StorageResources), "AreaStorageIndicatorsSetting")]
    public class AreaStorageIndicatorsSetting : InfluxSettingsEntity
    {
        public AreaStorageIndicatorsSetting()
        {
            // A new instance gets an enabled scheduler with a one-hour period, so it already
            // satisfies the Required attribute on InfluxScheduler.
            InfluxScheduler = new InfluxSchedulerConfiguration { Enable = true, Period = new PeriodSpan(1, PeriodSpanUnit.Hour) };
        }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(StorageResources), "InfluxScheduler")]
        [Required]
        public InfluxSchedulerConfiguration InfluxScheduler { get; set; }
    }
}
