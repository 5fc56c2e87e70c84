/*
 * Per-station event settings attached to a PumpingStation, persisted and shown with localized
 * names. The availability condition starts with a threshold of 1, and event computation is enabled
 * by default, unlike the pump settings.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;

using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Events {

  [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
  [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.PumpingStationEventSettings))]
  public class PumpingStationEventSettings : AttachedProperty<PumpingStation> {
    public PumpingStationEventSettings() {
      // PumpingStationEvent tests the number of pumps whose availability sample is exactly 1
      // against this condition, and raises an event when the test fails.
      MinimumAvailablePumps = new ConfigurationConditionGreater {
        Threshold = 1,
      };
      EnableEventComputation = true;
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.MinimumAvailablePumps))]
    public ConfigurationConditionGreater MinimumAvailablePumps {
      get;
      set;
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.EnableEventComputation))]
    public bool EnableEventComputation {
      get;
      set;
    }
  }
}
