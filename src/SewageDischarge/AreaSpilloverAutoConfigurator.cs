/*
 * Creates one area spillover model when the configuration has none, taking its name from resources
 * and its forecast horizon from the GUI singleton settings. Its scheduler is copied from the
 * single indicators settings entity when there is one, and is otherwise an enabled one-day
 * default.
 */
using Influx.Shared.Monitoring.SewageDischarge.Resources;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Monitoring.SewageDischarge.Entities;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

public class AreaSpilloverAutoConfigurator : IConfigurationVersionAutoConfigurator
{
    public void Configure(IAutoConfigurationVersionContext context)
    {
        context.IsNotNull();
        var existingModels = context.Entities.GetAll<AreaSpilloverModel>();
        // Any existing model ends the run, so running the configurator again adds no duplicate and
        // changes no existing model.
        if (existingModels.Count > 0)
	    {
            return;
		}

		var influxRootConfiguration = context.Entities.GetAll<AreaSpilloverIndicatorsSettings>();
		if (influxRootConfiguration.Count > 1)
		{
			throw new InvalidOperationException(
				$"Several {nameof(AreaSpilloverIndicatorsSettings)} found in configuration.");
		}

		var guiSettings = context.Entities.GetSingleton<GuiSettings>();

        // With zero settings entities the scheduler falls back to enabled with a one-day period;
        // with exactly one, its Enable and Period are copied, since more than one has already been
        // rejected above.
        var areaSpilloverModel = new AreaSpilloverModel
        {
            Name = SewageDischargeResources.AreaSpilloverModel,
            ForecastHorizon = guiSettings.DefaultForecast,
            InfluxScheduler = influxRootConfiguration.Count != 1
	            ? new InfluxSchedulerConfiguration
	            {
		            Enable = true,
		            Period = new PeriodSpan(1, PeriodSpanUnit.Day)
	            }
	            : new InfluxSchedulerConfiguration
	            {
		            Enable = influxRootConfiguration[0].InfluxScheduler.Enable,
		            Period = influxRootConfiguration[0].InfluxScheduler.Period
	            },
		};
	    context.AddEntity(areaSpilloverModel);
    }
}
