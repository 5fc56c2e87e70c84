/*
 * Global settings for pump events; each new instance sets AutoCloseDuration to one day on top of
 * what EventGlobalSettingsBase provides.
 */
using FendaVia.Em2s;

using System;
using System.Runtime.Serialization;


namespace FendaVia.Influx.Monitoring.Events {

  [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
  [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.PumpEventGlobalSettings))]
  public class PumpEventGlobalSettings : EventGlobalSettingsBase {
    public PumpEventGlobalSettings() {
      this.AutoCloseDuration = TimeSpan.FromDays(1);
    }
  }
}
