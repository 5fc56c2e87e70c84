// Stand-in for the platform (FendaVia.Influx.Client): the chart members the regulatory composers call: stacked groups,
// series created with their style and type, their colour and a title with a subtitle.
namespace FendaVia.Influx.Client
{
    public partial class ChartGroup
    {
        /// <summary>Whether the group's series are stacked.</summary>
        public bool IsStacked { get; private set; }

        public ChartGroup EnableStackingChart()
        {
            this.IsStacked = true;
            return this;
        }

        public ChartScalarTimeSeries CreateScalarTimeSeries(ScalarTimeSeries series, ChartDataStyleType? chartDataStyleType = null, ChartSerieType? chartSerieType = null)
        {
            var created = this.CreateScalarTimeSeries(series);
            created.Style = chartDataStyleType;
            created.SerieType = chartSerieType;
            return created;
        }
    }

    public partial class ChartScalarTimeSeries
    {
        public ChartScalarTimeSeries SetColor(string color)
        {
            this.Color = color;
            return this;
        }

        /// <summary>The title, with the subtitle after it.</summary>
        public ChartScalarTimeSeries SetTitle(string title, string subtitle) => this.SetTitle(string.IsNullOrEmpty(subtitle) ? title : $"{title} ({subtitle})");
    }
}
