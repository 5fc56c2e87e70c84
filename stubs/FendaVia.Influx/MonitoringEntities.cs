// Stand-in for the platform (FendaVia.Influx.Entities, FendaVia.Influx.Entities.Models): the entities and members the
// monitoring module's alarms, composers and OnSave composers read (pumps, pumping stations, sensors and their
// thresholds, weirs, spillovers, flow estimation models), and the services an entity reaches.
using System.Text.Json.Serialization;
using FendaVia.Em2s;

namespace FendaVia.Influx.Entities
{
    public partial class InfluxEntity : EntityBase
    {
        /// <summary>The platform's services, reachable from the entity (the host sets them on the configuration's entities).</summary>
        public FendaVia.Em2s.IServiceProvider ServiceProvider { get; set; }

        public T GetService<T>() => this.ServiceProvider is null ? default : this.ServiceProvider.GetService<T>();

        /// <summary>
        /// A copy of the entity that can be changed without touching it: the same references to other entities and
        /// series, its own lists of attached series and properties, each attached property copied.
        /// </summary>
        public InfluxEntity CloneForUpdate()
        {
            var clone = (InfluxEntity)this.MemberwiseClone();
            var series = typeof(InfluxEntity).GetField(nameof(this.attachedSeries), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var properties = typeof(InfluxEntity).GetField(nameof(this.attachedProperties), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            series.SetValue(clone, new Dictionary<string, ScalarTimeSeries>(this.attachedSeries));
            var copied = this.attachedProperties.ToDictionary(p => p.Key, p => ShallowCopy(p.Value));
            properties.SetValue(clone, copied);
            return clone;
        }

        private static object ShallowCopy(object value) => typeof(object).GetMethod(nameof(MemberwiseClone), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(value, null);
    }

    public partial interface IPumpingStation
    {
        FlowAndVolumesBase TheoricalFlow { get; }

        FlowAndVolumesBase MeasuredOutcomingFlow { get; }

        FlowAndVolumesBase MeasuredIncommingFlow { get; }

        FlowAndVolumesBase EstimatedFlow { get; }

        IList<ExternalFlowAndVolumes> ExternalFlowAndVolumes { get; }

        Weir Weir { get; }
    }

    public partial class PumpingStation
    {
        public FlowAndVolumesBase TheoricalFlow { get; set; }

        public FlowAndVolumesBase MeasuredOutcomingFlow { get; set; }

        public FlowAndVolumesBase MeasuredIncommingFlow { get; set; }

        public FlowAndVolumesBase EstimatedFlow { get; set; }

        public IList<ExternalFlowAndVolumes> ExternalFlowAndVolumes { get; set; } = new List<ExternalFlowAndVolumes>();

        /// <summary>The station's weir (its overflow), when it has one.</summary>
        public Weir Weir { get; set; }
    }

    /// <summary>The former kind of pumping station, with the same members.</summary>
    public partial class PumpingStationOld : PlantEntity, IPumpingStation
    {
        public List<Pump> PumpList { get; set; } = new();

        public IEnumerable<IPump> Pumps => this.PumpList;

        public FlowAndVolumesBase ReferenceFlow { get; set; }

        public ScalarTimeSeries FlowTimeSeries { get; set; }

        public FlowAndVolumesBase TheoricalFlow { get; set; }

        public FlowAndVolumesBase MeasuredOutcomingFlow { get; set; }

        public FlowAndVolumesBase MeasuredIncommingFlow { get; set; }

        public FlowAndVolumesBase EstimatedFlow { get; set; }

        public IList<ExternalFlowAndVolumes> ExternalFlowAndVolumes { get; set; } = new List<ExternalFlowAndVolumes>();

        public Weir Weir { get; set; }
    }

    public partial class Pump
    {
        /// <summary>The nominal flow of the pump.</summary>
        public double MaxFlowCapacity { get; set; }

        public ScalarTimeSeries AvailabilityTimeSeries { get; set; }

        public ScalarTimeSeries FlowTimeSeries { get; set; }
    }

    public enum FlowAndVolumesType
    {
        Incoming,
        Outgoing,
    }

    /// <summary>A flow entering or leaving a pumping station from outside.</summary>
    public partial class ExternalFlowAndVolumes : FlowAndVolumesBase
    {
        public FlowAndVolumesType FlowAndVolumesType { get; set; }
    }

    public partial class FlowMeter
    {
        public FlowAndVolumesBase Flow { get; set; }

        public IList<SensorThreshold> FlowThresholds { get; set; } = new List<SensorThreshold>();
    }

    /// <summary>A level sensor: the level of the water and its height above a reference.</summary>
    public partial class LevelMeter : Sensor
    {
        public ScalarTimeSeries LevelTimeSeries { get; set; }

        public IList<SensorThreshold> LevelThresholds { get; set; } = new List<SensorThreshold>();

        public ScalarTimeSeries HeightTimeSeries { get; set; }

        public IList<SensorThreshold> HeightThresholds { get; set; } = new List<SensorThreshold>();
    }

    public partial class StorageTank
    {
        public IList<SensorThreshold> VolumeThresholds { get; set; } = new List<SensorThreshold>();
    }

    /// <summary>A retention tank: a tank of its own kind (not a storage tank), with its volume and volume thresholds.</summary>
    public partial class RetentionTank
    {
        public ScalarTimeSeries FlowTimeSeries { get; set; }

        public ScalarTimeSeries VolumeTimeSeries { get; set; }

        public IList<SensorThreshold> VolumeThresholds { get; set; } = new List<SensorThreshold>();
    }

    public partial class SewerOverflowBase
    {
        /// <summary>1 while the overflow spills, 0 otherwise.</summary>
        public ScalarTimeSeries OverflowTimeSeries { get; set; }

        public ScalarTimeSeries FlowTimeSeries { get; set; }
    }

    /// <summary>A weir: a measured flow and the flows models give.</summary>
    public partial class Weir : SewerOverflowBase
    {
    }

    /// <summary>A place where the network floods: 1 while it spills over.</summary>
    public partial class Spillover : PlantEntity
    {
        public ScalarTimeSeries SpilloverTimeSeries { get; set; }
    }

    public enum ThresholdLevel
    {
        Information,
        Warning,
        Alert,
    }

    /// <summary>A condition a value satisfies or not.</summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "$type")]
    [JsonDerivedType(typeof(ConfigurationConditionGreater), "Greater")]
    public abstract partial class ConfigurationCondition
    {
        public double Threshold { get; set; }

        public abstract bool IsConditionVerified(double value);
    }

    /// <summary>Verified by a value strictly greater than the threshold.</summary>
    public partial class ConfigurationConditionGreater : ConfigurationCondition
    {
        public override bool IsConditionVerified(double value) => value > this.Threshold;
    }

    /// <summary>A sensor threshold: its level, its conditions, and whether crossing it raises an event.</summary>
    public partial class SensorThreshold
    {
        public ThresholdLevel Level { get; set; }

        public bool GenerateEvent { get; set; }

        public IList<ConfigurationCondition> Conditions { get; set; } = new List<ConfigurationCondition>();
    }

    /// <summary>The flow method of a pumping station (flow from its pumps).</summary>
    public partial class PumpingStationFlowMethod
    {
    }

    /// <summary>The flow method of a fixed-speed pump (nominal flow while it runs).</summary>
    public partial class FixedSpeedPumpFlowMethod
    {
    }
}

namespace FendaVia.Influx.Entities.Models
{
    /// <summary>A model estimating the flow of pumps from their run.</summary>
    public partial class PumpingFlowEstimationModel : Model
    {
        public List<Pump> Pumps { get; set; } = new();

        public ScalarTimeSeries FlowProfileTimeSeries { get; set; }
    }
}
