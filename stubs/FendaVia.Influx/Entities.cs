// Stand-in for the platform (FendaVia.Influx.Entities): the configuration entities the modules read, held in memory.
using FendaVia.Em2s;

namespace FendaVia.Influx.Entities
{
    /// <summary>The standard quantities a value or series may carry.</summary>
    [Flags]
    public enum StandardQuantities : long
    {
        None = 0,
        Void = 1L << 0,
        Dimensionless = 1L << 1,
        Volume = 1L << 2,
        Time = 1L << 3,
        Duration = 1L << 4,
        IntensiveVolume = 1L << 5,
        Ratio = 1L << 6,
        Percentage = 1L << 7,
        Percent = 1L << 8,
        Length = 1L << 9,
        RainAccumulation = 1L << 10,
        Rainfall = 1L << 11,
        Rain = 1L << 12,
        RainfallIntensity = 1L << 13,
        IncomingRainIntensity = 1L << 14,
        Flow = 1L << 15,
        FlowRate = 1L << 16,
        VolumeFlow = 1L << 17,
        MassFlowRate = 1L << 18,
        MassFlowQuantity = 1L << 19,
        WaterColumnHeight = 1L << 20,
        LiquidOrDischargeLevel = 1L << 21,
        Hour = 1L << 22,
        Days = 1L << 23,
        Count = 1L << 24,
        Boolean = 1L << 25,
        State = 1L << 26,
        Score10 = 1L << 27,
        SewageVolume = 1L << 28,
        AccumulatedVolume = 1L << 29,
        VolumeM3 = 1L << 30,
        ExtendedDayCount = 1L << 31,
        ConcentrationMass = 1L << 32,
        FlowConcentration = 1L << 33,
        FlowCubicMeterPerSecond = 1L << 34,
        RegulatoryReportsConcentration = 1L << 35,
        RegulatoryReportsMass = 1L << 36,
    }

    /// <summary>A quantity of the configuration.</summary>
    public partial class Quantity
    {
        public Quantity(StandardQuantities standardQuantity) => this.StandardQuantity = standardQuantity;

        public StandardQuantities StandardQuantity { get; }

        public string Type => this.StandardQuantity.ToString();

        public override string ToString() => this.Type;
    }

    /// <summary>Any entity of the configuration.</summary>
    public partial interface IEntityBase
    {
        Guid Id { get; }

        string Name { get; }
    }

    /// <summary>An entity with attached series and properties.</summary>
    public partial interface IInfluxEntity : IEntityBase
    {
        ScalarTimeSeries GetAttachedScalarTimeSeries(string tag);

        T GetAttachedProperty<T>() where T : class;
    }

    /// <summary>An area of the area hierarchy.</summary>
    public partial interface IArea : IInfluxEntity
    {
        IArea Parent { get; }
    }

    /// <summary>Base of the stand-in entities: identity (from EntityBase), parent in the default hierarchy, attached series and properties.</summary>
    public partial class InfluxEntity : IInfluxEntity
    {
        private readonly Dictionary<string, ScalarTimeSeries> attachedSeries = new();
        private readonly Dictionary<Type, object> attachedProperties = new();

        /// <summary>The parent entity in the default hierarchy.</summary>
        public InfluxEntity ParentEntity { get; set; }

        public IReadOnlyDictionary<string, ScalarTimeSeries> AttachedSeries => this.attachedSeries;

        public IReadOnlyDictionary<Type, object> AttachedProperties => this.attachedProperties;

        public ScalarTimeSeries GetAttachedScalarTimeSeries(string tag) => tag is not null && this.attachedSeries.TryGetValue(tag, out var series) ? series : null;

        public void SetAttachedScalarTimeSeries(string tag, ScalarTimeSeries series)
        {
            series.Parent ??= this;
            this.attachedSeries[tag] = series;
        }

        public T GetAttachedProperty<T>() where T : class => this.attachedProperties.TryGetValue(typeof(T), out var value) ? (T)value : this.attachedProperties.Values.OfType<T>().FirstOrDefault();

        public void SetAttachedProperty(object property) => this.attachedProperties[property.GetType()] = AttachedPropertyOwner.Attach(property, this);

        public override string ToString() => this.Name;
    }

    /// <summary>An area.</summary>
    public partial class Area : InfluxEntity, IArea
    {
        public IArea Parent => this.ParentEntity as IArea;
    }

    /// <summary>An area with rain series.</summary>
    public partial class RainArea : Area
    {
        public ScalarTimeSeries RawRainTimeSeries { get; set; }

        public ScalarTimeSeries WeatherTimeSeries { get; set; }

        public ScalarTimeSeries GetRawRainTimeSeries() => this.RawRainTimeSeries;

        public ScalarTimeSeries GetWeatherTimeSeries() => this.WeatherTimeSeries;
    }

    /// <summary>A collection system collects catchments.</summary>
    public partial class CollectionSystemBase : CatchmentCollection
    {
    }

    public partial class CollectionSystem : CollectionSystemBase
    {
    }

    public partial class CollectionSewageSystem : CollectionSystemBase
    {
    }

    public partial class Catchment : RainArea
    {
        /// <summary>Tag of the hourly drained volume series.</summary>
        public ScalarTimeSeries DrainVolume1h => this.GetAttachedScalarTimeSeries(nameof(this.DrainVolume1h));

        public ScalarTimeSeries SteadyVolumeTimeSeries => this.GetAttachedScalarTimeSeries(nameof(this.SteadyVolumeTimeSeries));
    }

    public partial class CatchmentCollection : RainArea
    {
    }

    /// <summary>Equipment placed in an area.</summary>
    public partial class PlantEntity : InfluxEntity
    {
    }

    /// <summary>A flow and the volumes computed from it.</summary>
    public partial class FlowAndVolumesBase
    {
        public ScalarTimeSeries FlowTimeSeries { get; set; }

        public ScalarTimeSeries HourlyVolumeTimeSeries { get; set; }

        public ScalarTimeSeries DailyVolumeTimeSeries { get; set; }
    }

    public partial class WasteWaterTreatmentPlant : PlantEntity
    {
        public ScalarTimeSeries IncommingFlowTimeSeries { get; set; }

        public ScalarTimeSeries UpStreamOverflowsTimeSeries { get; set; }

        public ScalarTimeSeries ExternalInflowsTimeSeries { get; set; }

        public ScalarTimeSeries TreatedFlowTimeSeries { get; set; }

        public ScalarTimeSeries BypassFlowTimeSeries { get; set; }

        public ScalarTimeSeries TreatedVolume1h => this.GetAttachedScalarTimeSeries(nameof(this.TreatedVolume1h));

        public ScalarTimeSeries BypassVolume1h => this.GetAttachedScalarTimeSeries(nameof(this.BypassVolume1h));

        public ScalarTimeSeries ExternalVolume1h => this.GetAttachedScalarTimeSeries(nameof(this.ExternalVolume1h));
    }

    /// <summary>Equipment that runs.</summary>
    public partial class RunableEquipment : PlantEntity
    {
        public ScalarTimeSeries RunTimeSeries { get; set; }
    }

    public partial interface IPump : IInfluxEntity
    {
    }

    public partial class Pump : RunableEquipment, IPump
    {
        public ScalarTimeSeries FaultTimeSeries { get; set; }
    }

    public partial interface IPumpingStation : IInfluxEntity
    {
        IEnumerable<IPump> Pumps { get; }

        FlowAndVolumesBase ReferenceFlow { get; }

        ScalarTimeSeries FlowTimeSeries { get; }
    }

    /// <summary>A pumping station: its pumps are the pumps below it in the default hierarchy.</summary>
    public partial class PumpingStation : PlantEntity, IPumpingStation
    {
        public List<Pump> PumpList { get; set; } = new();

        public IEnumerable<IPump> Pumps => this.PumpList;

        public FlowAndVolumesBase ReferenceFlow { get; set; }

        public ScalarTimeSeries FlowTimeSeries { get; set; }
    }

    public partial class Sensor : PlantEntity
    {
    }

    public partial class RainGauge : Sensor
    {
        public ScalarTimeSeries PrecipitationTimeSeries { get; set; }
    }

    public partial class FlowMeter : Sensor
    {
        public ScalarTimeSeries FlowTimeSeries { get; set; }
    }

    public partial class StorageTank : PlantEntity
    {
        public ScalarTimeSeries VolumeTimeSeries { get; set; }
    }

    /// <summary>Properties attached to a storage tank for its indicators.</summary>
    public partial class StorageTankCoreIndicatorProperties
    {
        public double Threshold { get; set; }
    }

    public partial class RetentionTank : PlantEntity
    {
        public ScalarTimeSeries PumpedVolume1h => this.GetAttachedScalarTimeSeries(nameof(this.PumpedVolume1h));
    }

    public partial class SewerOverflowBase : PlantEntity
    {
        public FlowAndVolumesBase Flow { get; set; }
    }

    /// <summary>Rain gauge settings (a singleton of the configuration).</summary>
    public partial class PluviometerSetting : InfluxEntity
    {
        public TimeSpan ComputeWindow { get; set; } = TimeSpan.FromHours(1);
    }

    /// <summary>One interval of a compute period.</summary>
    public partial struct InfluxPeriodInterval
    {
        public InfluxPeriodInterval(DateTime startTime, DateTime endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }
    }

    /// <summary>A period cut in intervals of one span.</summary>
    public partial class ComputePeriod
    {
        public ComputePeriod(DateTime startTime, DateTime endTime, TimeSpan span)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            var intervals = new List<InfluxPeriodInterval>();
            if (span > TimeSpan.Zero)
            {
                for (var t = startTime; t < endTime; t += span)
                {
                    intervals.Add(new InfluxPeriodInterval(t, t + span < endTime ? t + span : endTime));
                }
            }

            this.Intervals = intervals.ToArray();
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        public InfluxPeriodInterval[] Intervals { get; }
    }
}
