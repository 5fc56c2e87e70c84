/*
 * Holds the forecast result of an area's storage indicators: the area and type string held by the
 * base record, plus two sequences of forecast samples, one for dynamic stored volume and one for
 * maximum stored volume. The text, equality, hash and copy members each extend the base record's
 * version with these two sequences, so a new property must be added to all of them.
 */
using FendaVia.Em2s.TimeSeries.ForecastData;
using System.Text;

namespace FendaVia.Influx.Monitoring.Storage
{
    internal record AreaStorageIndicatorsComputeForecastResult : AreaStorageIndicatorsComputeResultBase
    {
        /// <summary>
        /// Area and Type are set on the base record; no argument is checked, so null sequences are
        /// stored as given.
        /// </summary>
        public AreaStorageIndicatorsComputeForecastResult(IArea area, string type, IEnumerable<ForecastDataSamples<double>> dynamicStoredVolumeForecastSamples, IEnumerable<ForecastDataSamples<double>> maximumStoredVolumeForecastSamples)
        {
            Area = area;
            Type = type;
            DynamicStoredVolumeForecastSamples = dynamicStoredVolumeForecastSamples;
            MaximumStoredVolumeForecastSamples = maximumStoredVolumeForecastSamples;
        }

        public IEnumerable<ForecastDataSamples<double>> DynamicStoredVolumeForecastSamples { get; set; }
        public IEnumerable<ForecastDataSamples<double>> MaximumStoredVolumeForecastSamples { get; set; }

        //----------------------------------------------------------------------------------------

        #region Object override

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(nameof(AreaStorageIndicatorsComputeForecastResult));

            builder.Append(" { ");

            // PrintMembers here always returns true, so the text always ends with a space before
            // the closing brace.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');

            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            // The comma is added only when the base record printed something, so no separator
            // leads an empty base list.
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }

            builder.Append("DynamicStoredVolumeForecastSamples = ");
            // Append(object) writes the sequence's own ToString, not the individual samples.
            builder.Append(DynamicStoredVolumeForecastSamples);            

            builder.Append(", MaximumStoredVolumeForecastSamples = ");
            builder.Append(MaximumStoredVolumeForecastSamples);

            return true;
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running hash by -1521134295 and adds the next member's
            // hash; the arithmetic wraps on overflow in the default unchecked context.
            return (base.GetHashCode() * -1521134295 + EqualityComparer<IEnumerable<ForecastDataSamples<double>>>.Default.GetHashCode(DynamicStoredVolumeForecastSamples)) * -1521134295 + EqualityComparer<IEnumerable<ForecastDataSamples<double>>>.Default.GetHashCode(MaximumStoredVolumeForecastSamples);
        }
        public virtual bool Equals(AreaStorageIndicatorsComputeForecastResult? other)
        {
            // The sequences compare with their own Equals, so two separate collections holding the
            // same samples are unequal unless that collection type overrides Equals.
            return (object)this == other || (base.Equals((AreaStorageIndicatorsComputeResultBase)other) && EqualityComparer<IEnumerable<ForecastDataSamples<double>>>.Default.Equals(DynamicStoredVolumeForecastSamples, other.DynamicStoredVolumeForecastSamples) && EqualityComparer<IEnumerable<ForecastDataSamples<double>>>.Default.Equals(MaximumStoredVolumeForecastSamples, other.MaximumStoredVolumeForecastSamples));
        }

        protected AreaStorageIndicatorsComputeForecastResult(AreaStorageIndicatorsComputeForecastResult original) : base((AreaStorageIndicatorsComputeResultBase)original)
        {
            // Only the references are copied, so a copy made with a with expression shares both
            // sequences with the original.
            DynamicStoredVolumeForecastSamples = original.DynamicStoredVolumeForecastSamples;
            MaximumStoredVolumeForecastSamples = original.MaximumStoredVolumeForecastSamples;
        }
        #endregion 

    }
}
