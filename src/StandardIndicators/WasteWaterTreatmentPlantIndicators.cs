/*
 * Registers and computes ten volume indicators for wastewater treatment plants: five scalar
 * indicators that return a series of samples, and five instant indicators that return one named
 * value. Build creates each indicator from a central name, a localized label, the volume quantity
 * and a compute delegate, then hands it to the indicator manager. Every scalar delegate forwards
 * one of the plant's flow time series to ComputeVolume, and every instant delegate forwards one to
 * ComputeVolumeNamedIndicator. Both helpers configure a builder the same way, with positive
 * values, the previous sample and a fresh per-sample volume handler, and the instant helper also
 * sums the results.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.Monitoring.StandardIndicators
{
	using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;

	/// <summary>
	/// Provides standard indicators for Lorlebex Influx applications
	/// </summary>
	public class WasteWaterTreatmentPlantIndicators : IIndicatorFactory
	{
		/// <summary>
		/// Central name of incoming volume indicator.
		/// </summary>
		public const string ComputeIncomingVolumeIndicator = "ComputeIncomingVolume";
		/// <summary>
		/// Central name of instant incoming volume indicator.
		/// </summary>
		public const string InstantComputeIncomingVolumeIndicator = "InstantComputeIncomingVolume";

		/// <summary>
		/// Central name of treated volume indicator.
		/// </summary>
		public const string ComputeTreatedVolumeIndicator = "ComputeTreatedVolume";

		/// <summary>
		/// Central name of Instant treated volume indicator.
		/// </summary>
		public const string InstantComputeTreatedVolumeIndicator = "InstantComputeTreatedVolume";

		/// <summary>
		/// Central name of by pass volume indicator.
		/// </summary>
		public const string ComputeBypassVolumeIndicator = "ComputeBypassVolume";

		/// <summary>
		/// Central name of Instant by pass volume indicator.
		/// </summary>
		public const string InstantComputeBypassVolumeIndicator = "InstantComputeBypassVolume";

		/// <summary>
		/// Central name of spilled volume indicator.
		/// </summary>
		public const string ComputeSpilledVolumeIndicator = "ComputeSpilledVolume";

		/// <summary>
		/// Central name of Instant spilled volume indicator.
		/// </summary>
		public const string InstantComputeSpilledVolumeIndicator = "InstantComputeSpilledVolume";


		/// <summary>
		/// Central name of external income volume indicator.
		/// </summary>
		public const string ComputeExternalIncomeVolumeIndicator = "ComputeExternalIncomeVolume";

		/// <summary>
		/// Central name of Instant external income volume indicator.
		/// </summary>
		public const string InstantComputeExternalIncomeVolumeIndicator = "InstantComputeExternalIncomeVolume";


		/// <summary>
		/// Registers the wastewater treatment plant indicators.
		/// </summary>
		public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
		{
			// Both arguments are checked before any indicator is created; serviceProvider is not
			// used anywhere else in this method.
			ValidationHelper.IsNotNull(indicatorManager);
			ValidationHelper.IsNotNull(serviceProvider);

			// The indicator variable is reassigned for each of the five scalar indicators, so each
			// one is configured and registered before the variable moves on to the next.
			ScalarIndicator indicator = ScalarIndicator.Create<WasteWaterTreatmentPlant>(ComputeIncomingVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeIncomingVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeIncomingVolume);
			// Every scalar indicator gets a one-hour default aggregation period, and it is set
			// before the indicator is registered.
			indicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
			indicatorManager.Register(indicator);

			// Treated volume is computed from TreatedFlowTimeSeries.
			indicator = ScalarIndicator.Create<WasteWaterTreatmentPlant>(ComputeTreatedVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeTreatedVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeTreatedVolume);
			indicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
			indicatorManager.Register(indicator);


			// The bypass name constant is bound to the method ComputeBypassesVolume, so the
			// constant name and the method name differ.
			indicator = ScalarIndicator.Create<WasteWaterTreatmentPlant>(ComputeBypassVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeBypassVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeBypassesVolume);
			indicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
			indicatorManager.Register(indicator);

			// Spilled volume is computed from UpStreamOverflowsTimeSeries; the plant has no
			// separate spill series in this code.
			indicator = ScalarIndicator.Create<WasteWaterTreatmentPlant>(ComputeSpilledVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeSpilledVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeSpilledVolume);
			indicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
			indicatorManager.Register(indicator);

			// The external income name is bound to ComputeExternalInflowVolume, which reads
			// ExternalInflowsTimeSeries.
			indicator = ScalarIndicator.Create<WasteWaterTreatmentPlant>(ComputeExternalIncomeVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeExternalIncomeVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeExternalInflowVolume);
			indicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
			indicatorManager.Register(indicator);



			// Instant indicators reuse the labels of their scalar counterparts but have their own
			// Instant-prefixed names, and none of them gets a default aggregation period.
			InstantIndicator iIndicator = InstantIndicator.Create<WasteWaterTreatmentPlant>(InstantComputeIncomingVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeIncomingVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeIncomingVolumeOverPeriod);
			indicatorManager.Register(iIndicator);

			// Here and in the three registrations below, the instant indicator is created and
			// registered in a single expression, with no local variable.
			indicatorManager.Register(InstantIndicator.Create<WasteWaterTreatmentPlant>(InstantComputeTreatedVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeTreatedVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeTreatedVolumeOverPeriod));

			indicatorManager.Register(InstantIndicator.Create<WasteWaterTreatmentPlant>(InstantComputeBypassVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeBypassVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeBypassesVolumeOverPeriod));
			indicatorManager.Register(InstantIndicator.Create<WasteWaterTreatmentPlant>(InstantComputeSpilledVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeSpilledVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeSpilledVolumeOverPeriod));

			indicatorManager.Register(InstantIndicator.Create<WasteWaterTreatmentPlant>(InstantComputeExternalIncomeVolumeIndicator,
																		  LocalizableString.FromResource(() => IndicatorsResources.ComputeExternalIncomeVolume),
																		  StandardQuantities.Volume,
																		  WasteWaterTreatmentPlantStandardIndicatorComputation.ComputeExternalInflowVolumeOverPeriod));
		}
	}

	/// <summary>
	/// Provides methods used by standard indicators for wastewater treatment plants.
	/// </summary>
	public static class WasteWaterTreatmentPlantStandardIndicatorComputation
	{
		/// <summary>
		/// Computes the incoming volume of the plant from its incoming flow time series.
		/// </summary>
		public static Task<IEnumerable<DataSample<double>>> ComputeIncomingVolume(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			// Each scalar method only picks one time series from the plant and passes it to
			// ComputeVolume; the instance itself is not checked for null before its property is
			// read.
			return ComputeVolume(context, instance.IncommingFlowTimeSeries);
		}

		/// <summary>
		/// Same path as incoming volume, but over the upstream overflows series.
		/// </summary>
		public static Task<IEnumerable<DataSample<double>>> ComputeSpilledVolume(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			return ComputeVolume(context, instance.UpStreamOverflowsTimeSeries);
		}
		public static Task<IEnumerable<DataSample<double>>> ComputeExternalInflowVolume(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			return ComputeVolume(context, instance.ExternalInflowsTimeSeries);
		}
		public static Task<IEnumerable<DataSample<double>>> ComputeTreatedVolume(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			return ComputeVolume(context, instance.TreatedFlowTimeSeries);
		}
		public static Task<IEnumerable<DataSample<double>>> ComputeBypassesVolume(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			return ComputeVolume(context, instance.BypassFlowTimeSeries);
		}

		/// <summary>
		/// Each instant result carries the display name of the volume it computes: incoming,
		/// spilled, external inflow, treated or bypassed.
		/// </summary>
		public static Task<IEnumerable<DoubleNamedValue>> ComputeIncomingVolumeOverPeriod(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			// The display name is read from IndicatorsResources on each call and becomes the name
			// of the single value returned, so every instant result can be told apart by its
			// label.
			return ComputeVolumeNamedIndicator(context, IndicatorsResources.IncomingVolume, instance.IncommingFlowTimeSeries);
		}
		public static Task<IEnumerable<DoubleNamedValue>> ComputeSpilledVolumeOverPeriod(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			return ComputeVolumeNamedIndicator(context, IndicatorsResources.WwtpSpilledVolume, instance.UpStreamOverflowsTimeSeries);
		}
		public static Task<IEnumerable<DoubleNamedValue>> ComputeExternalInflowVolumeOverPeriod(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			return ComputeVolumeNamedIndicator(context, IndicatorsResources.ExternalVolume, instance.ExternalInflowsTimeSeries);
		}
		public static Task<IEnumerable<DoubleNamedValue>> ComputeTreatedVolumeOverPeriod(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			return ComputeVolumeNamedIndicator(context, IndicatorsResources.WwtpTreatedVolume, instance.TreatedFlowTimeSeries);
		}
		public static Task<IEnumerable<DoubleNamedValue>> ComputeBypassesVolumeOverPeriod(WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
		{
			return ComputeVolumeNamedIndicator(context, IndicatorsResources.WwtpByPassVolume, instance.BypassFlowTimeSeries);
		}



		/// <summary>
		/// Shared by all five scalar indicators, so changing the builder chain here changes every
		/// one of them at once.
		/// </summary>
		private static Task<IEnumerable<DataSample<double>>> ComputeVolume(IIndicatorComputeContext context, ScalarTimeSeries timeSeries)
		{
			// A plant without this series yields a completed task with an empty sequence instead
			// of an error, so a missing series produces no samples.
			if (timeSeries == null) return Task.FromResult(Enumerable.Empty<DataSample<double>>());

			// A new handler is created on every call from the same context that feeds the builder,
			// so no handler state carries over between computations or plants.
			WasteWaterTreatmentPlantComputeVolume handler = new(context);

			// Samples must be positive, the sample before the window is requested as well, each
			// series is reduced by the handler, and the series results are combined with Sum.
			ScalarIndicatorContext ic = ScalarIndicatorContextBuilder.Create(context)
																	.RegisterTimeSeries(timeSeries)
																	  .ShouldBePositive()
																	  .IncludePreviousSample()
																	  .UseSamplesComputer(handler)
																	  .UseSeriesComputer(AggregationFunction.Sum)
																	  .BuildIndicatorContext();

			// Use influx indicator computer service to perform computation using default algorithms
			return context.ServiceProvider.GetService<IScalarIndicatorComputer>().ComputeAsync(ic);
		}

		/// <summary>
		/// Same builder chain as ComputeVolume plus a Sum over results, which folds the computation
		/// into one DataSample; unlike ComputeVolume, a null series is not caught here and goes to
		/// the builder as given.
		/// </summary>
		private static async Task<IEnumerable<DoubleNamedValue>> ComputeVolumeNamedIndicator(IIndicatorComputeContext context, string displayName, ScalarTimeSeries timeSeries)
		{
			// A new handler is built for each call, exactly as in ComputeVolume.
			WasteWaterTreatmentPlantComputeVolume handler = new(context);
			// UseResultsComputer(Sum) is what the scalar path lacks: the results are added into
			// one value, for example results of 10 and 5 give 15.
			InstantIndicatorContext ic = InstantIndicatorContextBuilder.Create(context)
																	   .RegisterTimeSeries(timeSeries)
																	   .ShouldBePositive()
																	   .IncludePreviousSample()
																	   .UseSamplesComputer(handler)
																	   .UseSeriesComputer(AggregationFunction.Sum)
																	   .UseResultsComputer(AggregationFunction.Sum)
																	   .BuildIndicatorContext();

			// Use influx indicator computer service to perform computation using default algorithms
			DataSample<double> result = await context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(ic);
			// The single sample is wrapped in a one-element sequence with the display name, and no
			// quantity is passed to Create here.
			return DoubleNamedValue.Create(displayName, result).AsEnumerable();
		}
	}
}
