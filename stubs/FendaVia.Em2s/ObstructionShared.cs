// Stand-in for the platform (FendaVia.Em2s.TimeSeries): series references' embedded series and the data sources that
// save samples into their series, as the Obstruction module's entities call them.
namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>A calculated reference holds a series of its own (embedded in its owner), created when the owner is saved.</summary>
    public partial class ScalarTimeSeriesReference
    {
        /// <summary>The series that records how long the owner's computations take, named after the owner.</summary>
        public void CreatePerformanceTimeSeries(string name)
        {
            this.Instance ??= new ScalarTimeSeries { Source = new ModelScalarDataSource() };
            this.Instance.Name = name;
        }

        /// <summary>For a calculated reference, the embedded series of the name when it has none yet.</summary>
        public void CreateOrDeleteEmbeddedTimeSeries(string name, bool lastDayDataOnly)
        {
            if (this.IsCalculated)
            {
                this.Instance ??= new ScalarTimeSeries { Name = name, Source = new ModelScalarDataSource() };
            }
        }
    }

    /// <summary>Where a series' samples come from: saving samples through it stores them in its series.</summary>
    public abstract partial class ScalarDataSource
    {
        /// <summary>The series the source belongs to (set when the source is given to a series).</summary>
        public ScalarTimeSeries Series { get; internal set; }

        public void SaveDataSamples(IEnumerable<DataSample<double>> samples, DateTime storeTime)
            => this.Series.Write(samples.Select(s => new DataSample<double>(s.Time, s.Value, s.IsValid, s.Quality, s.IsMissing) { Period = s.Period, StoreTime = storeTime }));

        public void SaveDataSample(DataSample<double> sample) => this.SaveDataSamples(new[] { sample }, sample.StoreTime);

        /// <summary>The kind of source: "Model", "Manual".</summary>
        public override string ToString() => this.GetType().Name.Replace(nameof(ScalarDataSource), string.Empty);
    }

    public partial class ModelScalarDataSource : ScalarDataSource
    {
    }

    public partial class ManualScalarDataSource : ScalarDataSource
    {
    }
}
