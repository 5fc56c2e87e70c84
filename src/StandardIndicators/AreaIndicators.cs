/*
 * Registers four area indicators with an indicator manager: a drain volume scalar, a calendar
 * table of rain accumulation by subarea, and two instant indicators for subarea rain, one of them
 * for the previous day. Each indicator is built from its identifier, a localized display name read
 * from IndicatorsResources, its quantity and a lambda that passes the area and compute context to
 * AreaIndicatorsComputation, which produces the values. Each identifier is the nameof of a
 * resource property, so it equals the matching resource key, and renaming that property changes
 * the identifier.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Immutable;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.Monitoring.StandardIndicators
{
	/// <summary>
	/// Specifies the area indicators.
	/// </summary>
	public class AreaIndicators : IIndicatorFactory
	{
		#region static

		/// <summary>
		/// SubAreaRainYesterday indicator.
		/// </summary>
		public static readonly string SubAreaRainYesterdayIndicator = nameof(IndicatorsResources.SubAreaRainYesterday);

		/// <summary>
		/// SubAreaRain indicator.
		/// </summary>
		public static readonly string SubAreaRainIndicator = nameof(IndicatorsResources.SubAreaRain);
		
		/// <summary>
		/// CalendarRainAccumulationBySubareas indicator.
		/// </summary>
		public static readonly string CalendarRainAccumulationBySubareasIndicator = nameof(IndicatorsResources.CalendarRainAccumulationBySubareas);

        /// <summary>
        /// DrainVolumeArea indicator.
        /// </summary>
        public static readonly string DrainVolumeAreaIndicator = nameof(IndicatorsResources.DrainVolumeArea);

        #endregion
        /// <summary>
        /// Builds indicators of this factory in the specified IIndicatorManager instance.
        /// </summary>
        /// <param name="indicatorManager">The specified indicator manager instance.</param>
        /// <param name="serviceProvider">The specified service provider.</param>
        /// <exception cref="System.ArgumentNullException">indicatorManager</exception>
        public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
		{
			// Both arguments are checked before anything is registered.
			ValidationHelper.IsNotNull(indicatorManager);
			ValidationHelper.IsNotNull(serviceProvider);
			// The lambda only forwards to the computation class; the Func type fixes the signature
			// to an IArea and a context, returning a task of double samples.
			ScalarIndicator drainVolumeArea = ScalarIndicator.Create(DrainVolumeAreaIndicator, LocalizableString.FromResource(() => IndicatorsResources.DrainVolumeArea),
							StandardQuantities.Volume, new Func<IArea, IIndicatorComputeContext, Task<IEnumerable<DataSample<double>>>>((IArea instance, IIndicatorComputeContext context) => { return AreaIndicatorsComputation.ComputeDrainVolume(instance, context); }));
            // Set before Register, which gives drain volume a seven-day default aggregation
            // period, while subarea rain gets one day and the other two keep whatever Create gives
            // them.
            drainVolumeArea.DefaultAggregationPeriod = TimeSpan.FromDays(7.0);
            indicatorManager.Register(drainVolumeArea);
            
			// The table indicator declares three quantities combined with bitwise OR, the same
			// combination the two instant indicators below use, and it is registered without
			// changing any defaults.
			indicatorManager.Register(TableIndicator.Create(CalendarRainAccumulationBySubareasIndicator, LocalizableString.FromResource(() => IndicatorsResources.CalendarRainAccumulationBySubareas), 
							StandardQuantities.RainAccumulation | StandardQuantities.Percentage | StandardQuantities.None, new Func<IArea, IIndicatorComputeContext, Task<TableValues>>((IArea instance, IIndicatorComputeContext context) => { return AreaIndicatorsComputation.ComputeCalendarRainAccumulationBySubareas(instance, context); })));
			
			// Kept in a local so that its default aggregation period can be set to one day before
			// registration.
			InstantIndicator subAreaRain = InstantIndicator.Create(SubAreaRainIndicator, LocalizableString.FromResource(() => IndicatorsResources.SubAreaRain),
							StandardQuantities.RainAccumulation | StandardQuantities.Percentage | StandardQuantities.None, new Func<IArea, IIndicatorComputeContext, Task<IEnumerable<DoubleNamedValue>>>((IArea instance, IIndicatorComputeContext context) => { return AreaIndicatorsComputation.ComputeChildAreaRawRain(instance, context); }));
			subAreaRain.DefaultAggregationPeriod = TimeSpan.FromDays(1.0);
			indicatorManager.Register(subAreaRain);

			// Same shape as the indicator above, but computed by the yesterday variant, and no
			// default aggregation period is set here.
			indicatorManager.Register(InstantIndicator.Create(SubAreaRainYesterdayIndicator, LocalizableString.FromResource(() => IndicatorsResources.SubAreaRainYesterday),
							StandardQuantities.RainAccumulation | StandardQuantities.Percentage | StandardQuantities.None, new Func<IArea, IIndicatorComputeContext, Task<IEnumerable<DoubleNamedValue>>>((IArea instance, IIndicatorComputeContext context) => { return AreaIndicatorsComputation.ComputeChildAreaRawRainYesterday(instance, context); })));
		}
	}
}
