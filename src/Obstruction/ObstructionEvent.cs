/*
 * Defines the event factories that detect pipe blockage and pipe overload on level sensors and
 * build the charts shown with those events. The abstract base implements
 * InitializeEventDependencies. It first registers a chart-building details callback for every
 * definition the subclass exposes. It then visits each SensorWithLevel that has both a matching
 * ObstructionModel and a weather series, and hands it to the subclass hook. ObstructionEvent and
 * OverloadEvent create a dry-weather (Critical) and a wet-weather (Warning) definition in their
 * constructors, so those fields are set before InitializeEventDependencies reads them. Each
 * detector emits a level-to-pipe-diameter ratio while its condition holds under the matching
 * weather state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Events;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.General;

namespace FendaVia.Influx.Monitoring.Obstruction
{
    /// <summary>
    /// Shared base for both event families: it holds the common lookups, the per-sensor
    /// registration loop and the event details chart, and leaves the choice of definitions and
    /// detectors to subclasses.
    /// </summary>
    public abstract class ObstructionModuleEvent : IEntityEventFactory
    {
        /// <summary>
        /// Opacity applied to the dry- and wet-weather threshold lines in the blockage chart group.
        /// </summary>
        const double OpacityValue = 0.7;
        /// <summary>
        /// Width of the time window the event details chart shows, seven days.
        /// </summary>
        readonly TimeSpan observedHorizon = TimeSpan.FromDays(7);

        /// <summary>
        /// Definitions that get the blockage chart as event details content; subclasses build a new
        /// list from fields assigned in their constructor.
        /// </summary>
        protected abstract List<EventDefinition> EventDefinitionsToRegisterForDetailsContent { get; }

        /// <summary>
        /// Called once per sensor that has a matching obstruction model and a non-null weather
        /// series; implementations decide whether to register detectors at all.
        /// </summary>
        protected abstract void RegisterEventDependencies(IEntityEventDependencies dependencies, SensorWithLevel sensor, ObstructionModel obstructionModel, ScalarTimeSeries weatherSeries);

        /// <summary>
        /// Finds the event type by id among the supplied entities; SingleOrDefault also throws if
        /// two event types share the id, and the name is only used in the "not found" message.
        /// </summary>
        public static StandardEventType GetEventType(IReadOnlyCollection<EntityBase> entities, Guid eventTypeId, string eventTypeName)
        {
            var eventType = entities.OfType<StandardEventType>().SingleOrDefault(entity => entity.Id == eventTypeId);

            if (eventType == null)
            {
                throw new InvalidOperationException($"Event type {eventTypeName} has not been found.");
            }

            return eventType;
        }

        /// <summary>
        /// Returns null, which makes callers skip the sensor, when the sensor has no height series
        /// or no RainArea ancestor in the default hierarchy; otherwise returns that area's weather
        /// series.
        /// </summary>
        public static ScalarTimeSeries GetWeatherSeries(SensorWithLevel sensor, IHierarchyService hierarchyService)
        {
            if (sensor.HeightTimeSeries == null)
            {
                return null;
            }

            var linkedWithRainArea = hierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(sensor);
            return linkedWithRainArea == null ? null : linkedWithRainArea.GetWeatherTimeSeries();
        }

        /// <summary>
        /// Builds an Operational definition with Average event and occurrence quantification,
        /// applies the given severity and unit, registers it and returns the registered definition
        /// for later use in detector registration.
        /// </summary>
        public static EventDefinition CreateAndRegisterEventProcessDefinition(Guid eventDefinitionId, StandardEventType eventType, LocalizableString eventTitle, IEventSeverityMethod severity, StandardQuantities quantity)
        {
            return EventDefinition.Create(
                    eventDefinitionId,
                    EventCategory.Operational,
                    eventType,
                    eventTitle,
                    StandardEventQuantificationMethods.Average,
                    StandardEventOccurrenceQuantificationMethods.Average)
                .WithSeverityMethod(severity)
                .WithQuantificationUnit(quantity)
                .Register();
        }


        /// <summary>
        /// Details content is registered for all definitions before any detector, and independently
        /// of whether a sensor later qualifies.
        /// </summary>
        public void InitializeEventDependencies(IExecutionEntityStore store, IEntityEventDependencies dependencies)
        {
            // A deferred LINQ query: it is re-evaluated against store.Entities on each use below
            // and inside the details callbacks.
            var obstructionModels = store.Entities.OfType<ObstructionModel>();
            RegisterEventDetailsContent(obstructionModels, dependencies, EventDefinitionsToRegisterForDetailsContent);

            foreach (var sensor in store.Entities.OfType<SensorWithLevel>())
            {
                // Only the first model whose LevelMeter is this sensor is used; sensors without a
                // model get no detectors.
                var obstructionModel = obstructionModels.FirstOrDefault(m => m.LevelMeter == sensor);
                if (obstructionModel == null)
                {
                    continue;
                }

                // Sensors without a rain-area weather series are skipped, since both detectors
                // need a weather state.
                var weatherSeries = GetWeatherSeries(sensor, dependencies.HierarchyService);
                if (weatherSeries == null)
                {
                    continue;
                }

                RegisterEventDependencies(dependencies, sensor, obstructionModel, weatherSeries);
            }
        }


        /// <summary>
        /// Fills the event chart with up to three groups. Blockage shows the hourly mean level with
        /// threshold indicators and daily rain. Overload shows raw height with pipe-diameter and
        /// maximum-load lines and hourly rain. Duration shows hours per day and weekly rain.
        /// </summary>
        internal void PopulateEventDetailsContent(SensorWithLevel entity, ObstructionModel obstructionModel, Chart obstructionChart)
        {
            // The rain area may be null here; it is passed straight to AddRainInSecondaryAxis for
            // each group.
            var rainArea = entity.GetService<IHierarchyService>().GetFirstAncestorUsingDefaultHierarchy<RainArea>(entity);

            obstructionChart.Name = GeneralResources.Blockage;
            obstructionChart.ObservedHorizon = observedHorizon;

            var obstructionChartMainChart = obstructionChart.CreateGroup(GeneralResources.Blockage);

            obstructionChartMainChart.CreateScalarTimeSeries(obstructionModel.GetHourlyMeanLevelTimeSeries(),
                horizontalLine: ObstructionResourcesUI.HourlyHeight);
            obstructionChartMainChart
                .AddIndicator<SensorWithLevel>(ObstructionIndicators.DryWeatherThresholdName, entity, ChartSerieType.Line, opacity: OpacityValue)
                .AddIndicator<SensorWithLevel>(ObstructionIndicators.WetWeatherThresholdName, entity, ChartSerieType.Line, opacity: OpacityValue)
                .SetVerticalAxisUnit(StandardQuantities.Length);

            obstructionChart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Daily, obstructionChartMainChart);

            // The red line sits at LoadingMaxRatio × PipeDiameter, the same threshold
            // OverloadEvent tests; e.g. ratio 0.8 with diameter 0.5 draws it at 0.4.
            var pipeLoadingGroup = obstructionChart.CreateGroup(GeneralResources.Overload)
                    .AddTimeSeries(entity.HeightTimeSeries)
                    .AddLineAnnotation(obstructionModel.PipeDiameter, ObstructionResourcesUI.PipeDiameter, color: "black")
                    .AddLineAnnotation(obstructionModel.LoadingMaxRatio * obstructionModel.PipeDiameter, ObstructionResourcesUI.PipeMaxLoad, color: "red");

            obstructionChart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Hourly, pipeLoadingGroup);

            // The duration group is added only when the model has an hourly obstruction state
            // series.
            if (obstructionModel.GetHourlyObstructionStateTimeSeries() is not null)
            {
                var obstructionGroup = obstructionChart.CreateGroup(GeneralResources.Duration)
                    .AddIndicator<SensorWithLevel>(ObstructionIndicators.ObstructionHoursPerDayName, entity)
                    .AddIndicator<SensorWithLevel>(ObstructionIndicators.OverloadHoursPerDayName, entity);

                obstructionChart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Weekly, obstructionGroup);
            }
        }

        /// <summary>
        /// Registers one callback per definition; the callback looks up the model for the event's
        /// sensor when details are requested and ignores the event itself.
        /// </summary>
        private void RegisterEventDetailsContent(IEnumerable<ObstructionModel> obstructionModels, IEntityEventDependencies dependencies, IEnumerable<EventDefinition> eventDefinitions)
        {
            foreach (var eventDefinition in eventDefinitions)
            {
                dependencies.RegisterEventDetailsContent(eventDefinition,
                (SensorWithLevel entity, Event _, EntityDetails content) =>
                {
                    var obstructionModel = obstructionModels.FirstOrDefault(m => m.LevelMeter == entity);
                    PopulateEventDetailsContent(entity, obstructionModel, content.MainChart);
                });
            }
        }
    }

    /// <summary>
    /// Blockage events: raised while the model's hourly obstruction state is 1 and the weather flag
    /// matches the definition's dry or wet case.
    /// </summary>
    public class ObstructionEvent : ObstructionModuleEvent
    {
        /// <summary>
        /// Fixed identifiers tying this factory to a stored event type and its two definitions.
        /// </summary>
        internal static readonly Guid EventTypeId = new Guid("AC8E84BA-E6EF-48F2-90C7-9F28A8ABC11D");
        internal static readonly Guid DryWeatherObstructionEventDefinitionId = new Guid("5BE15B50-6DF1-4389-8AC8-9A345F549ED0");
        internal static readonly Guid WetWeatherObstructionEventDefinitionId = new Guid("0FBF80CC-DDD4-4A95-9FB5-6A13DE26E743");

        readonly EventDefinition dryWeatherObstructionEventDefinition;
        readonly EventDefinition wetWeatherObstructionEventDefinition;

        /// <summary>
        /// Throws from GetEventType if the blockage event type is absent from the entities.
        /// </summary>
        public ObstructionEvent(IReadOnlyCollection<EntityBase> entities)
        {
            var eventType = GetEventType(entities, EventTypeId, ObstructionResourcesUI.EventTypeBlockage);
            dryWeatherObstructionEventDefinition = CreateAndRegisterEventProcessDefinition(DryWeatherObstructionEventDefinitionId, eventType, LocalizableString.FromResource(() => ObstructionResourcesUI.DryWeatherBlockage), StandardEventSeverityMethods.Critical, StandardQuantities.Ratio);
            wetWeatherObstructionEventDefinition = CreateAndRegisterEventProcessDefinition(WetWeatherObstructionEventDefinitionId, eventType, LocalizableString.FromResource(() => ObstructionResourcesUI.WetWeatherBlockage), StandardEventSeverityMethods.Warning, StandardQuantities.Ratio);
        }

        protected override List<EventDefinition> EventDefinitionsToRegisterForDetailsContent => new List<EventDefinition> { wetWeatherObstructionEventDefinition, dryWeatherObstructionEventDefinition };

        /// <summary>
        /// Emits a value only when both the state and the weather sample are valid, the state
        /// equals 1, and the weather equals 1 for wet or 0 for dry. Any other weather value yields
        /// no event. The value is hourly mean level / PipeDiameter; e.g. level 0.3 with diameter
        /// 0.6 gives 0.5.
        /// </summary>
        internal static EventData DetectObstructionEvents(EntityEventInstantDataComputeContext context, ObstructionModel obstructionModel, ScalarTimeSeries weatherSerie, bool wetWeather)
        {
            var obstructionState = context.Get(obstructionModel.GetHourlyObstructionStateTimeSeries());
            var weather = context.Get(weatherSerie);

            if (obstructionState.IsValidAndNotMissing() && weather.IsValidAndNotMissing() && obstructionState.Value == 1 &&
                ((wetWeather && weather.Value == 1) || (!wetWeather && weather.Value == 0)))
            {
                var heightSensor = obstructionModel.GetHourlyMeanLevelTimeSeries();

                if (heightSensor != null)
                {
                    // The level is read from the series at context.Time directly rather than
                    // through context.Get, so it is not among the required series.
                    var value = heightSensor.GetDataSample(context.Time);

                    if (value.IsNotMissing())
                    {
                        return EventData.Create(context.Time, value.Value / obstructionModel.PipeDiameter);
                    }
                }
            }

            // An empty sample marks no event at this instant, including when the level series is
            // null or missing.
            return EventData.CreateEmpty(context.Time);
        }

        /// <summary>
        /// Uses ObstructionEventGlobalSettings resolved through the default hierarchy from the
        /// model; a missing or disabled setting registers nothing for this sensor.
        /// </summary>
        protected override void RegisterEventDependencies(IEntityEventDependencies dependencies, SensorWithLevel sensor, ObstructionModel obstructionModel, ScalarTimeSeries weatherSeries)
        {
            var setting = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<ObstructionEventGlobalSettings>(obstructionModel);
            if (setting?.EnableEventComputation != true)
                return;

            // Both dry and wet detectors depend on the same two inputs, the obstruction state and
            // the weather series.
            var requiredTimeSeries = new List<ScalarTimeSeries>
            {
                obstructionModel.GetHourlyObstructionStateTimeSeries(),
                weatherSeries
            };

            // The dry-weather detector; the setting's minimal detection and auto-close durations
            // govern how long the condition must hold before an event opens and how long before it
            // closes.
            dependencies.RegisterEventInstantMethod(sensor, dryWeatherObstructionEventDefinition, (_, context) =>
            {
                return DetectObstructionEvents(context, obstructionModel, weatherSeries, false);
            }, requiredTimeSeries.ToArray())
            .SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
            .SetCloseDuration(setting.AutoCloseDuration);

            // The wet-weather detector, identical except that it requires weather value 1.
            dependencies.RegisterEventInstantMethod(sensor, wetWeatherObstructionEventDefinition, (_, context) =>
            {
                return DetectObstructionEvents(context, obstructionModel, weatherSeries, true);
            }, requiredTimeSeries.ToArray())
            .SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
            .SetCloseDuration(setting.AutoCloseDuration);
        }
    }

    /// <summary>
    /// Overload events: raised while raw height exceeds the model's maximum-load level under the
    /// matching weather state.
    /// </summary>
    public class OverloadEvent : ObstructionModuleEvent
    {
        internal static readonly Guid EventTypeId = new Guid("CFC6BBDB-3C07-4A57-9EF0-5AC97B1BDBC2");
        internal static readonly Guid DryWeatherPipeOverloadingEventDefinitionId = new Guid("5014321A-30A5-403A-8954-DBB6640F672C");
        internal static readonly Guid WetWeatherPipeOverloadingEventDefinitionId = new Guid("C12A2D78-21DF-445F-8C60-9F64890CDBE9");

        readonly EventDefinition dryPipeOverloadingEventDefinition;
        readonly EventDefinition wetPipeOverloadingEventDefinition;

        /// <summary>
        /// Throws from GetEventType if the overload event type is absent from the entities.
        /// </summary>
        public OverloadEvent(IReadOnlyCollection<EntityBase> entities)
        {
            var eventType = GetEventType(entities, EventTypeId, ObstructionResourcesUI.EventTypeOverload);
            dryPipeOverloadingEventDefinition = CreateAndRegisterEventProcessDefinition(DryWeatherPipeOverloadingEventDefinitionId, eventType, LocalizableString.FromResource(() => ObstructionResourcesUI.DryWeatherPipeOverloading), StandardEventSeverityMethods.Critical, StandardQuantities.Ratio);
            wetPipeOverloadingEventDefinition = CreateAndRegisterEventProcessDefinition(WetWeatherPipeOverloadingEventDefinitionId, eventType, LocalizableString.FromResource(() => ObstructionResourcesUI.WetWeatherPipeOverloading), StandardEventSeverityMethods.Warning, StandardQuantities.Ratio);
        }

        protected override List<EventDefinition> EventDefinitionsToRegisterForDetailsContent => new List<EventDefinition> { dryPipeOverloadingEventDefinition, wetPipeOverloadingEventDefinition };

        /// <summary>
        /// Emits height / PipeDiameter when height is strictly above LoadingMaxRatio × PipeDiameter
        /// and the weather flag matches. For example, with ratio 0.8 and diameter 1.0, a height of
        /// 0.85 gives 0.85, while exactly 0.8 gives no event.
        /// </summary>
        internal static EventData DetectPipeOverloadingEvents(SensorWithLevel entity, EntityEventInstantDataComputeContext context, ObstructionModel obstructionModel, ScalarTimeSeries weatherSerie, bool wetWeather)
        {
            var height = context.Get(entity.HeightTimeSeries);
            var weather = context.Get(weatherSerie);

            if (weather.IsValidAndNotMissing() && height.IsValidAndNotMissing() && (height.Value > obstructionModel.LoadingMaxRatio * obstructionModel.PipeDiameter))
            {
                if ((wetWeather && weather.Value == 1) || (!wetWeather && weather.Value == 0))
                {
                    return EventData.Create(context.Time, height.Value / obstructionModel.PipeDiameter);
                }
            }

            return EventData.CreateEmpty(context.Time);
        }

        protected override void RegisterEventDependencies(IEntityEventDependencies dependencies, SensorWithLevel sensor, ObstructionModel obstructionModel, ScalarTimeSeries weatherSeries)
        {
            // Uses PipeOverloadEventGlobalSettings; a missing or disabled setting registers
            // nothing for this sensor.
            var setting = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<PipeOverloadEventGlobalSettings>(obstructionModel);
            if (setting?.EnableEventComputation != true)
                return;

            // Unlike the blockage detector, this one depends on the sensor's raw height series,
            // not on the obstruction state.
            var requiredTimeSeries = new List<ScalarTimeSeries>
            {
                sensor.HeightTimeSeries,
                weatherSeries
            };

            // The entity passed by the framework is forwarded so the height is read from it.
            dependencies.RegisterEventInstantMethod(sensor, dryPipeOverloadingEventDefinition, (entity, context) =>
            {
                return DetectPipeOverloadingEvents(entity, context, obstructionModel, weatherSeries, false);
            }, requiredTimeSeries.ToArray())
            .SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
            .SetCloseDuration(setting.AutoCloseDuration);

            dependencies.RegisterEventInstantMethod(sensor, wetPipeOverloadingEventDefinition, (entity, context) =>
            {
                return DetectPipeOverloadingEvents(entity, context, obstructionModel, weatherSeries, true);
            }, requiredTimeSeries.ToArray())
            .SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
            .SetCloseDuration(setting.AutoCloseDuration);
        }
    }
}
