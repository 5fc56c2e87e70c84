// Stand-in for the platform (FendaVia.Influx.Client): the client composition of an entity's details and tooltip —
// the composition context, the details' sections, charts and chart groups with the series, indicators, rain and
// annotations composers put in them — and the composer interfaces.
using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;

namespace FendaVia.Influx.Client
{
    public enum RainIndicatorPeriod
    {
        Hour,
        H1,
        Day,
        Year,
        Weekly,
        Hourly = Hour,
        Daily = Day,
        oneHour = Hour,
    }

    public enum ChartSerieType
    {
        Line,
        Area,
        Column,
        StepLeft,
        stackedColumn,
    }

    public enum ChartDataStyleType
    {
        Raw,
        Reconstituted,
        DataBlocks,
        NormalDeviationRange,
        Solid8,
        Area,
        cumulative,
    }

    public enum DashStyle
    {
        Solid,
        Dot,
    }

    /// <summary>Marks a client composer.</summary>
    public partial interface IClientEntityComposer
    {
    }

    /// <summary>Composes the details of an entity.</summary>
    public partial interface IClientEntityDetailsContent
    {
        void PopulateClientEntityDetails(ClientCompositionContext context, EntityDetails details);
    }

    /// <summary>Gives the rows of an entity's tooltip.</summary>
    public partial interface IClientEntityTooltip
    {
        IEnumerable<TooltipData> GetClientTooltip(ClientCompositionContext context);
    }

    /// <summary>The time the client asks about.</summary>
    public partial class ClientTimeContext
    {
        public ClientTimeContext(DateTime queryTime) => this.QueryTime = queryTime;

        public DateTime QueryTime { get; }
    }

    /// <summary>A sample formatted for display, with the quantity of its series.</summary>
    public partial class FormattedDataSample
    {
        public FormattedDataSample(DataSample<double> sample, string text)
        {
            this.DataSample = sample;
            this.Text = text;
        }

        public DataSample<double> DataSample { get; }

        public string Text { get; }

        public override string ToString() => this.Text;
    }

    /// <summary>Formats samples: the value (invariant culture, up to 3 decimals) and the series' quantity.</summary>
    public partial class FormattedDataSampleConverter
    {
        public FormattedDataSample GetFormattedDataSample(ScalarTimeSeries series, DataSample<double> sample)
        {
            var value = sample is null || sample.IsMissing ? "-" : sample.Value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
            return new FormattedDataSample(sample, series?.Quantity is null ? value : $"{value} {series.Quantity}");
        }
    }

    /// <summary>What a composer is given: the entity, the time asked about and the platform's services.</summary>
    public partial class ClientCompositionContext
    {
        public ClientCompositionContext(IInfluxEntity entity, DateTime queryTime, IExecutionEntityStore store, IHierarchyService hierarchy)
        {
            this.Entity = entity;
            this.TimeContext = new ClientTimeContext(queryTime);
            this.EntityStore = store;
            this.HierarchyService = hierarchy;
        }

        public IInfluxEntity Entity { get; }

        public ClientTimeContext TimeContext { get; }

        public IExecutionEntityStore EntityStore { get; }

        public IHierarchyService HierarchyService { get; }

        public FormattedDataSampleConverter FormattedDataSampleConverter { get; } = new();
    }

    /// <summary>A row of a tooltip.</summary>
    public partial class TooltipData
    {
        public TooltipData(string label, ClientInstantValue value)
        {
            this.Label = label;
            this.Value = value;
        }

        public string Label { get; }

        public ClientInstantValue Value { get; }

        public override string ToString() => $"{this.Label}: {this.Value}";
    }

    /// <summary>A value shown at an instant; empty when there is none.</summary>
    public partial class ClientInstantValue
    {
        public ClientInstantValue(FormattedDataSample formatted) => this.Formatted = formatted;

        public FormattedDataSample Formatted { get; }

        public static ClientInstantValue CreateEmpty() => new(null);

        public override string ToString() => this.Formatted?.Text ?? "(empty)";
    }

    /// <summary>
    /// An entity's details: its sections in order. Section 0 is the general section the platform composes: a stack of
    /// two widgets, the entity's properties and its main chart.
    /// </summary>
    public partial class EntityDetails
    {
        public EntityDetails(ClientCompositionContext context)
        {
            this.Context = new ChartContext(context);
            this.MainChart = new Chart(this.Context);
            var general = new EntitySection(0, "General", 0, this.Context);
            general.Content = new StackPanel { Widgets = { new Widget { Content = context?.Entity }, new Widget { Content = this.MainChart } } };
            this.Sections.Add(general);
        }

        public ChartContext Context { get; }

        public List<EntitySection> Sections { get; } = new();

        /// <summary>The chart of the general section.</summary>
        public Chart MainChart { get; }

        public EntitySection CreateNewSection(int order, string title, int type = 0)
        {
            var section = new EntitySection(order, title, type, this.Context);
            this.Sections.Add(section);
            return section;
        }

        /// <summary>A section after the ones already there.</summary>
        public EntitySection CreateNewSection(string title) => this.CreateNewSection(this.Sections.Count == 0 ? 0 : this.Sections.Max(s => s.Order) + 1, title);
    }

    /// <summary>A section of the details: an order, a title and its content.</summary>
    public partial class EntitySection
    {
        private readonly ChartContext context;

        public EntitySection(int order, string title, int type, ChartContext context)
        {
            this.Order = order;
            this.Title = title;
            this.Type = type;
            this.context = context;
        }

        public int Order { get; }

        public string Title { get; }

        public int Type { get; }

        public object Content { get; set; }

        public Chart CreateChart()
        {
            var chart = new Chart(this.context);
            this.Content = chart;
            return chart;
        }
    }

    /// <summary>Widgets shown one above the other.</summary>
    public partial class StackPanel
    {
        public List<Widget> Widgets { get; } = new();
    }

    public partial class Widget
    {
        public object Content { get; set; }
    }

    /// <summary>What charts of one composition share.</summary>
    public partial class ChartContext
    {
        public ChartContext(ClientCompositionContext composition) => this.Composition = composition;

        public ClientCompositionContext Composition { get; }
    }

    /// <summary>A vertical axis: its minimum and unit.</summary>
    public partial class ChartAxis
    {
        public double? Minimum { get; set; }

        public StandardQuantities? Unit { get; set; }
    }

    /// <summary>Something drawn in a chart or group.</summary>
    public abstract partial class ChartItem
    {
    }

    /// <summary>A series drawn in a chart.</summary>
    public partial class ChartScalarTimeSeries : ChartItem
    {
        public ScalarTimeSeries TimeSeries { get; init; }

        public ChartDataStyleType? Style { get; set; }

        public ChartSerieType? SerieType { get; set; }

        public string Color { get; set; }

        public double? Opacity { get; set; }

        public string Title { get; set; }

        public ChartScalarTimeSeries SetRepresentationType(ChartSerieType type)
        {
            this.SerieType = type;
            return this;
        }

        public ChartScalarTimeSeries SetTitle(string title)
        {
            this.Title = title;
            return this;
        }
    }

    /// <summary>An indicator of an entity drawn in a chart.</summary>
    public partial class ChartIndicator : ChartItem
    {
        public string Name { get; init; }

        public object Entity { get; init; }

        public ChartSerieType? SerieType { get; init; }
    }

    /// <summary>The rain of an area on the secondary axis.</summary>
    public partial class ChartRain : ChartItem
    {
        public RainArea Area { get; init; }

        public RainIndicatorPeriod Period { get; init; }
    }

    /// <summary>A horizontal line at a value.</summary>
    public partial class ChartLineAnnotation : ChartItem
    {
        public double Value { get; init; }

        public string Label { get; init; }

        public string Color { get; init; }

        public DashStyle DashStyle { get; init; }
    }

    /// <summary>A band between two values, with or without lines at its bounds.</summary>
    public partial class ChartRangeAnnotation : ChartItem
    {
        public double? Minimum { get; init; }

        public double? Maximum { get; init; }

        public string Label { get; init; }

        public string Color { get; init; }

        public string LineColor { get; init; }

        public bool WithLines { get; init; }

        public Quantity Quantity { get; init; }
    }

    /// <summary>A group of a chart: a name, an axis and what is drawn in it.</summary>
    public partial class ChartGroup
    {
        public ChartGroup(ChartContext context)
        {
            this.Context = context;
            this.VerticalAxis.Add(this.MainVerticalAxis);
        }

        public ChartContext Context { get; }

        public LocalizableString LocalizableName { get; set; }

        public string Name => this.LocalizableName is null ? null : (string)this.LocalizableName;

        public bool SmallHeight { get; private set; }

        public ChartAxis MainVerticalAxis { get; } = new();

        public List<ChartAxis> VerticalAxis { get; } = new();

        public List<ChartItem> Items { get; } = new();

        public ChartGroup SetSmallHeight()
        {
            this.SmallHeight = true;
            return this;
        }

        public ChartGroup SetVerticalAxisUnit(StandardQuantities unit)
        {
            this.MainVerticalAxis.Unit = unit;
            return this;
        }

        public ChartGroup AddTimeSeries(ScalarTimeSeries series, ChartDataStyleType? chartDataStyleType = null, ChartSerieType? chartSerieType = null, string color = null, double? opacity = null, string label = null, bool showLines = false)
        {
            this.Add(series, chartDataStyleType, chartSerieType, color, opacity, label);
            return this;
        }

        /// <summary>The other spelling of the serie type's name.</summary>
        public ChartGroup AddTimeSeries(ScalarTimeSeries series, ChartDataStyleType chartDataStyleType, ChartSerieType serieType)
            => this.AddTimeSeries(series, chartDataStyleType, (ChartSerieType?)serieType);

        public ChartScalarTimeSeries CreateScalarTimeSeries(ScalarTimeSeries series) => this.Add(series, null, null, null, null, null);

        public ChartGroup AddAttachedScalarTimeSeries(IInfluxEntity entity, string tag, ChartDataStyleType? chartDataStyleType, ChartSerieType chartSerieType, string color)
            => this.AddTimeSeries(entity.GetAttachedScalarTimeSeries(tag), chartDataStyleType, chartSerieType, color);

        public ChartGroup AddIndicator(string name, object entity, ChartSerieType? chartSerieType = null)
        {
            this.Items.Add(new ChartIndicator { Name = name, Entity = entity, SerieType = chartSerieType });
            return this;
        }

        public ChartGroup AddRainInSecondaryAxis(RainArea area, RainIndicatorPeriod period)
        {
            this.Items.Add(new ChartRain { Area = area, Period = period });
            return this;
        }

        public ChartGroup AddLineAnnotation(double value, string label = null, string color = null, DashStyle dashStyle = DashStyle.Solid)
        {
            this.Items.Add(new ChartLineAnnotation { Value = value, Label = label, Color = color, DashStyle = dashStyle });
            return this;
        }

        public ChartGroup AddRangeAnnotation(double? minimum, double? maximum, string label, string color, Quantity quantity = null)
        {
            this.Items.Add(new ChartRangeAnnotation { Minimum = minimum, Maximum = maximum, Label = label, Color = color, Quantity = quantity });
            return this;
        }

        public ChartGroup AddRangeAnnotationWithLines(double minimum, double maximum, string label, string color, string lineColor)
        {
            this.Items.Add(new ChartRangeAnnotation { Minimum = minimum, Maximum = maximum, Label = label, Color = color, LineColor = lineColor, WithLines = true });
            return this;
        }

        /// <summary>A null series draws nothing.</summary>
        private ChartScalarTimeSeries Add(ScalarTimeSeries series, ChartDataStyleType? style, ChartSerieType? type, string color, double? opacity, string label)
        {
            var item = new ChartScalarTimeSeries { TimeSeries = series, Style = style, SerieType = type, Color = color, Opacity = opacity, Title = label };
            if (series is not null)
            {
                this.Items.Add(item);
            }

            return item;
        }
    }

    /// <summary>A chart: its groups and what is drawn in the chart itself.</summary>
    public partial class Chart
    {
        public Chart(ChartContext context) => this.Context = context;

        public ChartContext Context { get; }

        public List<ChartGroup> Groups { get; } = new();

        /// <summary>What is drawn in the chart outside its groups.</summary>
        public ChartGroup Own => this.own ??= new ChartGroup(this.Context);

        public TimeSpan? ObservedHorizon { get; set; }

        public bool ShowInvalidData { get; private set; }

        private ChartGroup own;

        public ChartGroup CreateGroup(string name = null)
        {
            var group = new ChartGroup(this.Context) { LocalizableName = name is null ? null : LocalizableString.FromString(name) };
            this.Groups.Add(group);
            return group;
        }

        public Chart AddTimeSeries(ScalarTimeSeries series, ChartDataStyleType? chartDataStyleType = null, ChartSerieType? chartSerieType = null)
        {
            this.Own.AddTimeSeries(series, chartDataStyleType, chartSerieType);
            return this;
        }

        public Chart AddIndicator(string name, object entity)
        {
            this.Own.AddIndicator(name, entity);
            return this;
        }

        /// <summary>The area's rain on the secondary axis of the group (or of the chart); no area draws nothing.</summary>
        public Chart AddRainInSecondaryAxis(RainArea area, RainIndicatorPeriod period = RainIndicatorPeriod.Hour, ChartGroup group = null)
        {
            if (area is not null)
            {
                (group ?? this.Own).AddRainInSecondaryAxis(area, period);
            }

            return this;
        }

        public Chart SetObservedHorizon(TimeSpan horizon)
        {
            this.ObservedHorizon = horizon;
            return this;
        }

        public Chart ShowInvalidDataByDefault()
        {
            this.ShowInvalidData = true;
            return this;
        }
    }

    /// <summary>The general tab of a sensor.</summary>
    public static partial class SensorChartExtensions
    {
        /// <summary>The flow meter's flow with a line at each threshold condition, and the rain of its rain area.</summary>
        public static Chart BuildGeneralTab(this FlowMeter flowMeter, Chart chart, IHierarchyService hierarchy)
        {
            var group = chart.CreateGroup(flowMeter.Name).AddTimeSeries(flowMeter.FlowTimeSeries);
            foreach (var threshold in flowMeter.FlowThresholds ?? new List<SensorThreshold>())
            {
                foreach (var condition in threshold.Conditions)
                {
                    group.AddLineAnnotation(condition.Threshold, threshold.Level.ToString());
                }
            }

            return chart.AddRainInSecondaryAxis(hierarchy?.GetFirstAncestorUsingDefaultHierarchy<RainArea>(flowMeter), RainIndicatorPeriod.Hour);
        }
    }
}
