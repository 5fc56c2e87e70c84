/*
 * Global settings for pumping-station events; they add nothing to EventGlobalSettingsBase, and the
 * empty constructor keeps its defaults.
 */
using FendaVia.Em2s;

using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Events {

  [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
  [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.PumpingStationEventGlobalSettings))]
  public class PumpingStationEventGlobalSettings : EventGlobalSettingsBase {
    public PumpingStationEventGlobalSettings() {
    }
  }
}
