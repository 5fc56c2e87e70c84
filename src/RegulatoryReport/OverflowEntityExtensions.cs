/*
 * Adds regulatory charts to the details panel of a sewer overflow. PopulateClientEntityDetails
 * looks up the overflow's regulatory record through the lookups in RegulatorEntityExtension. Only
 * when that record exists does it add a section charting volume, duration and dry-weather and
 * wet-weather overflow days. It then takes the pollutant list from the regulatory properties of
 * the collection sewage system that lists this overflow, or else from the sewage system that lists
 * it. With that list it adds a second section showing daily rainfall and each pollutant's daily
 * mass.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.General;
using FendaVia.Influx.Monitoring.RegulatoryReport.Entities;

namespace FendaVia.Influx.Monitoring.RegulatoryReport;
internal class OverflowEntityExtensions : IClientEntityDetailsContent
{
    public void PopulateClientEntityDetails(ClientCompositionContext context, EntityDetails details)
    {
        var entities = context.EntityStore.Entities;

        // The cast assumes this content runs only for overflow entities; any other entity type
        // throws InvalidCastException here.
        var overflow = (SewerOverflowBase)context.Entity;

        var regulatoryOverflowEntity = overflow.GetRegulatoryEntity(entities);

        // Without the regulatory record nothing is added, so the pollutant section is skipped too,
        // even if pollutant records exist.
        if (regulatoryOverflowEntity is not null)
        {
            var chart = details
                .CreateNewSection(RegulatoryReportResources.RegulatoryData)
                .CreateChart()
                .SetObservedHorizon(TimeSpan.FromDays(7))
                ;

            chart.CreateGroup()
                    .AddTimeSeries(regulatoryOverflowEntity.OverflowVolumeTimeSeries, ChartDataStyleType.Area)
                ;

            chart.CreateGroup()
                .AddTimeSeries(regulatoryOverflowEntity.OverflowDurationTimeSeries, ChartDataStyleType.Area);

            // Dry-weather and wet-weather day flags share one group and are told apart only by the
            // red and orange fill.
            chart.CreateGroup()
                    .AddTimeSeries(regulatoryOverflowEntity.IsDryWeatherOverflowDayTimeSeries, ChartDataStyleType.Area, color: "Red")
                    .AddTimeSeries(regulatoryOverflowEntity.IsWetWeatherOverflowDayTimeSeries, ChartDataStyleType.Area, color: "Orange");
            CreateChartPolluantSection(context, details, overflow, entities);
        }

    }

    private static void CreateChartPolluantSection(ClientCompositionContext context, EntityDetails details, SewerOverflowBase overflow, IEnumerable<EntityBase> entities)
    {
        var collectionSewageSystems = context.EntityStore.Entities.OfType<CollectionSewageSystem>();

        var regulatoryCollectionSewageSystemProperty = collectionSewageSystems?.Select(css => css.GetAttachedProperty<CollectionSewageSystemRegulatoryProperties>());

        // SingleOrDefault throws if two collection sewage systems both list this overflow; a null
        // property set compares as false and is ignored.
        var regulatoryCollectionSewageSystemProperties = regulatoryCollectionSewageSystemProperty?.SingleOrDefault(e => e?.Overflows.Any(o => o.Overflow?.Id == overflow.Id) == true);


        var regulatoryPollutants = new List<RegulatoryPollutant>();

        //on récupère les polluants du reseau
        if (regulatoryCollectionSewageSystemProperties is not null && regulatoryCollectionSewageSystemProperties.Pollutants.Any())
        {
            // Pollutants with an empty Guid Id are dropped. A property set that exists but lists
            // no pollutants falls through to the sewage-system lookup below.
            regulatoryPollutants = regulatoryCollectionSewageSystemProperties.Pollutants.Where(e => e.Id != Guid.Empty).ToList();
        }
        else
        {
            //sinon on regarde si c'est un système d'assainissement 
            //récupère la liste des réseau qui contienne la surverse
            //si le systeme d'assainissement a des polluants on les ajoute
            var sewageSystem = entities.OfType<SewageSystem>()
              .SingleOrDefault(e => e.Overflows.Any(o => o.Overflow?.Id == overflow.Id));
            if (sewageSystem is not null && sewageSystem.Pollutants.Count > 0)
            {
                regulatoryPollutants.AddRange(sewageSystem.Pollutants.Where(e => e.Id != Guid.Empty));
            }
        }


        // When neither source yields a pollutant, the whole pollutant section is omitted.
        if (!regulatoryPollutants.Any()) return;

        // The rain area may be null when the overflow has no RainArea ancestor in the default
        // hierarchy; it is passed on as it is.
        var rainArea = context.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(overflow);

        BuildPollutantSection(details, overflow, regulatoryPollutants, rainArea, entities);
    }

    private static void BuildPollutantSection(EntityDetails details, SewerOverflowBase overflow, List<RegulatoryPollutant> pollutants, RainArea? rainArea, IEnumerable<EntityBase> entities)
    {

        if (pollutants.Count > 0)
        {

            var polluantChartSection = details.CreateNewSection(RegulatoryReportResources.RegulatoryPollutants)
             .CreateChart()
             .SetObservedHorizon(TimeSpan.FromDays(7))
             ;

            var rainChartGroup = polluantChartSection.CreateGroup(GeneralResources.Rainfall)
;
            // Daily rainfall goes on a secondary axis of the same chart, so the pollutant masses
            // keep their own scale.
            polluantChartSection.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Daily, rainChartGroup);

            foreach (var regularoryPollutant in pollutants)
            {
                // The record is found by the tag built from the pollutant name, so a pollutant
                // whose record was never created is skipped rather than shown as an empty group.
                var regulatoryOverflow = overflow.GetRegulatoryPollutantEntity(regularoryPollutant, entities);
                if (regulatoryOverflow is not null)
                {

                    polluantChartSection.CreateGroup(regularoryPollutant.Name)
                             .AddTimeSeries(regulatoryOverflow.DailyMassTimeSeries, ChartDataStyleType.Area)
                        ;
                }

            }
        }
    }

}
