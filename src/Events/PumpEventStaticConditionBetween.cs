/*
 * Defines a pump event condition with fixed bounds: a value is verified when it lies between
 * Minimum and Maximum inclusive, whatever the time. GetMinimum and GetMaximum return the same
 * constants for any time. The chart helpers pass each bound through a caller-supplied function
 * before drawing a green range. Validate reports an error when Maximum is below Minimum.
 */
namespace FendaVia.Influx.Monitoring.Events
{
	using Em2s.Configuration;
	using Influx.Client;
	using Em2s;
	using System;
	using System.Runtime.Serialization;

	[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.PumpEventStaticConditionBetween))]
	[DataContract(Namespace = "http://schemas.fendavia.example/influx/1.0.0/monitoring")]
	public class PumpEventStaticConditionBetween : PumpEventConditionBase, IContextualValidatableObject
	{
		[DataMember,
		ConfigurationPersistable]
		[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.Minimum))]
		public double Minimum { get; set; }

		[DataMember,
		ConfigurationPersistable]
		[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.Maximum))]
		public double Maximum { get; set; }

		public void AddRangeAnnotationWithLinesToChartGroup(ChartGroup group, Func<double, double> minRange, Func<double, double> maxRange, string lineName)
		{
			ValidationHelper.IsNotNull(minRange, null);
			ValidationHelper.IsNotNull(maxRange, null);
			ValidationHelper.IsNotNull(group, null);

			// minRange transforms only Minimum and maxRange only Maximum; this variant draws
			// boundary lines as well as the range.
			group.AddRangeAnnotationWithLines(minRange(Minimum), maxRange(Maximum), lineName, Consts.GreenHexCode, Consts.GreenHexCode);
		}

		public void AddRangeAnnotationToChartGroup(ChartGroup group, Func<double, double> minRange, Func<double, double> maxRange, string lineName)
		{
			ValidationHelper.IsNotNull(minRange, null);
			ValidationHelper.IsNotNull(maxRange, null);
			ValidationHelper.IsNotNull(group, null);

			// Draws the range without boundary lines and with no quantity.
			group.AddRangeAnnotation(minRange(Minimum), maxRange(Maximum), lineName, Consts.GreenHexCode, (Quantity)null);
		}

		public override double? GetMinimum(DateTime time) => Minimum;

		public override double? GetMaximum(DateTime time) => Maximum;

		public void Validate(IObjectValidationContext context)
		{
			// Equal bounds are accepted; with Minimum and Maximum both 3, only the value 3 is
			// verified.
			if (this.Maximum < this.Minimum)
			{
				context.AddError(new ObjectValidationError(ObjectValidationErrorType.Error, EventsResourcesUI.MaximumMinimumError));
			}
		}

		protected override bool IsVerified(double value, DateTime time)
		{
			// Both ends are inclusive: with bounds 2 and 5, the values 2 and 5 pass and 5.1 fails.
			// NaN always fails because its comparisons are false.
			return (value >= Minimum) && (value <= Maximum);
		}
	}
}
