/*
 * Per-pump event settings attached to a Pump. It holds three range conditions and an enable flag,
 * each persisted and shown with a localized name. New instances get static between-conditions:
 * zero bounds for daily starts and running hours, and 0.8 to 1.3 for flow. Event computation is
 * off by default. On save, any condition that has been replaced by a dynamic between-condition has
 * its minimum and maximum series renamed from resource strings.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;

using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Events {

  [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
  [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.PumpEventSettings))]
  public class PumpEventSettings : AttachedProperty<Pump> {
    public PumpEventSettings() {
      this.ExpectedDailyStart = new PumpEventStaticConditionBetween { Maximum = 0, Minimum = 0 };
      this.ExpectedDailyFunctioningTimeInHours = new PumpEventStaticConditionBetween { Maximum = 0, Minimum = 0 };
      // The flow bounds are fractions of capacity, because the flow detector divides each
      // Estimated Flow sample by MaxFlowCapacity. The defaults therefore mean 80% to 130% of
      // capacity.
      this.NominalFlowRange = new PumpEventStaticConditionBetween { Maximum = 1.3, Minimum = 0.8 };
      this.EnableEventComputation = false;
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.ExpectedDailyStart))]
    public PumpEventConditionBase ExpectedDailyStart {
      get;
      set;
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.ExpectedDailyFunctioningTimeInHours))]
    public PumpEventConditionBase ExpectedDailyFunctioningTimeInHours {
      get;
      set;
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.NominalFlowRange))]
    public PumpEventConditionBase NominalFlowRange {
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

    /// <summary>
    /// The base save runs first, then the three conditions are renamed in turn. Static conditions
    /// pass through unchanged.
    /// </summary>
    protected override void OnSave(IEntitySavingContext context) {
      base.OnSave(context);
      UpdateDynamicConditionBetweenTimeSeriesName(this.ExpectedDailyStart, EventsResourcesUI.ExpectedDailyStartMinimumTimeSeries, EventsResourcesUI.ExpectedDailyStartMaximumTimeSeries);
      UpdateDynamicConditionBetweenTimeSeriesName(this.ExpectedDailyFunctioningTimeInHours, EventsResourcesUI.ExpectedDailyFunctioningTimeInHoursMinimumTimeSeries, EventsResourcesUI.ExpectedDailyFunctioningTimeInHoursMaximumTimeSeries);
      UpdateDynamicConditionBetweenTimeSeriesName(this.NominalFlowRange, EventsResourcesUI.NominalFlowRangeMinimumTimeSeries, EventsResourcesUI.NominalFlowRangeMaximumTimeSeries);
    }

    private static void UpdateDynamicConditionBetweenTimeSeriesName(PumpEventConditionBase condition, string minimumTimeSeriesName, string maximumTimeSeriesName) {
      // A null condition also fails the pattern and returns here, so an unset condition is skipped
      // without error.
      if (condition is not PumpEventDynamicConditionBetween dynamicCondition) {
        return;
      }
      // Each bound series is renamed only if present, so a dynamic condition with just one bound
      // series still gets that one renamed.
      if (dynamicCondition.MinimumTimeSeries != null) {
        dynamicCondition.MinimumTimeSeries.Name = minimumTimeSeriesName;
      }
      if (dynamicCondition.MaximumTimeSeries != null) {
        dynamicCondition.MaximumTimeSeries.Name = maximumTimeSeriesName;
      }
    }
  }
}
