using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.Monitoring.StandardIndicators;

/// <summary>
/// Provides interface for resource to header volume computation handling DMA containing storage tank
/// </summary>
public static class StorageTankIndicatorsComputation
{
	/// <summary>
	/// Compute max stored volume indicator providing result for a basic computation
	/// </summary>
	public static Task<IEnumerable<DataSample<double>>> ComputeMaxStoredVolume(StorageTank instance, IIndicatorComputeContext context)
	{
		// Validate arguments
		ValidationHelper.IsNotNull(instance);
		// Only the arguments are checked. The volume series and interval are left to the builder
		// and computer, and no attached property is needed for the max.
		ValidationHelper.IsNotNull(context);

		// Create indicator compute context specific to storage tank
		ScalarIndicatorContext ic = ScalarIndicatorContextBuilder.Create(context)
																 .RegisterTimeSeries(instance.VolumeTimeSeries)
																 .ShouldBePositive()
																 .UseSamplesComputer(AggregationFunction.Max)
																 .UseSeriesComputer(AggregationFunction.Sum)
																 .BuildIndicatorContext();


		// Use influx indicator computer service to perform computation using default algorithms
		return context.ServiceProvider.GetService<IScalarIndicatorComputer>().ComputeAsync(ic);
	}
	/// <summary>
	/// Compute dynamic stored volume indicator providing result for a basic computation
	/// </summary>
	/// <exception cref="InvalidOperationException"></exception>
	public static Task<IEnumerable<DataSample<double>>> ComputeDynamicStoredVolumeIndicator(StorageTank instance, IIndicatorComputeContext context)
	{
		// Validate arguments
		ValidationHelper.IsNotNull(instance);
		ValidationHelper.IsNotNull(context);
		// Validates the volume series, the interval and the attached property. The null branch
		// below on p is therefore never taken, and the threshold always comes from the property.
		StorageTankCoreIndicatorProperties? p = CheckContextAndGetAttachedProperty(instance, context);

		// declare handler computing dynamic stored volume for each sample using the threshold
		StorageTankComputeDynamicStoredVolume samplesHandler = new(p != null ? p.Threshold : 0);

		// Create indicator compute context specific to storage tank
		ScalarIndicatorContext ic = ScalarIndicatorContextBuilder.Create(context)
																 .RegisterTimeSeries(instance.VolumeTimeSeries)
																 .ShouldBePositive()
																 .UseSamplesComputer(samplesHandler)
																 .UseSeriesComputer(AggregationFunction.Sum)
																 .BuildIndicatorContext();


		// Use influx indicator computer service to perform computation using default algorithms
		return context.ServiceProvider.GetService<IScalarIndicatorComputer>().ComputeAsync(ic);
	}

	/// <summary>
	/// Instant form of the dynamic stored volume. Each series is reduced per sample with the
	/// threshold handler, series are summed, and results are summed into one value named by
	/// resource. Unlike the scalar form, instance and context are not checked for null first, so a
	/// null argument fails inside the helper.
	/// </summary>
	public static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantDynamicStoredVolume(StorageTank instance, IIndicatorComputeContext context, string resource)
	{
		// Throws InvalidOperationException when the volume series or attached property is missing
		// or the interval is reversed.
		StorageTankCoreIndicatorProperties? p = CheckContextAndGetAttachedProperty(instance, context);

		// declare handler computing dynamic stored volume for each sample using the threshold
		StorageTankComputeDynamicStoredVolume samplesHandler = new(p != null ? p.Threshold : 0);

		// Create instant indicator context specific to storage tank
		InstantIndicatorContext ic = InstantIndicatorContextBuilder.Create(context)
																 .RegisterTimeSeries(instance.VolumeTimeSeries)
																 .ShouldBePositive()
																 .UseSamplesComputer(samplesHandler)
																 .UseSeriesComputer(AggregationFunction.Sum)
																 .UseResultsComputer(AggregationFunction.Sum)
																 .BuildIndicatorContext();

		// Use influx indicator computer service to perform computation using default algorithms
		DataSample<double> result = await context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(ic);

		// A single named value tagged with the volume quantity, so the caller always gets a
		// one-element sequence.
		return DoubleNamedValue.Create(resource, result, StandardQuantities.Volume)
							   .AsEnumerable();
	}

	/// <summary>
	/// Instant form of the max stored volume. It takes the maximum sample per series, sums series,
	/// then sums results. It does not require the attached property or check the interval, unlike
	/// the dynamic form.
	/// </summary>
	public static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantMaxStoredVolume(StorageTank instance, IIndicatorComputeContext context, string resource)
	{
		ValidationHelper.IsNotNull(instance);
		ValidationHelper.IsNotNull(context);

		// Create instant indicator context specific to storage tank
		InstantIndicatorContext ic = InstantIndicatorContextBuilder.Create(context)
																   .RegisterTimeSeries(instance.VolumeTimeSeries)
																   .ShouldBePositive()
																   .UseSamplesComputer(AggregationFunction.Max)
																   .UseSeriesComputer(AggregationFunction.Sum)
																   .UseResultsComputer(AggregationFunction.Sum)
																   .BuildIndicatorContext();

		// Use influx indicator computer service to perform computation using default algorithms
		DataSample<double> result = await context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(ic);

		// Same one-element shape as the dynamic instant result, so both instant storage indicators
		// can be consumed the same way.
		return DoubleNamedValue.Create(resource, result, StandardQuantities.Volume)
							   .AsEnumerable();
	}



	/// <summary>
	/// Throws rather than returning null, so callers always get a non-null property despite the
	/// nullable return type. The interval check runs here, so only callers of this helper reject a
	/// start after the end.
	/// </summary>
	private static StorageTankCoreIndicatorProperties? CheckContextAndGetAttachedProperty(StorageTank instance, IIndicatorComputeContext context)
	{
		// Checked before the attached property so a missing series is reported first, even when
		// the property is also absent.
		if (instance.VolumeTimeSeries == null)
			throw new InvalidOperationException($"Storage tank {instance.Id} Volume time series is null.");
		if (context.StartTime > context.EndTime)
			throw new InvalidOperationException($"Invalid interval [start: {context.StartTime}, end: {context.EndTime}].");

		// The threshold for dynamic stored volume comes from this attached property. Without one
		// the entity is rejected instead of computed with a default.
		StorageTankCoreIndicatorProperties? p = instance.GetAttachedProperty<StorageTankCoreIndicatorProperties>();
		if (p == null) throw new InvalidOperationException($"No SteadyFlow property attached to the curent entity {instance.Id}.");
		return p;
	}
}
