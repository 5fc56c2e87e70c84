/*
 * Creates and finds the regulatory records attached to plants, overflows and flow meters. Each
 * record is identified by a string tag. The base record uses RegulatoryTag, per-pollutant records
 * append the pollutant name, and plant records insert either "Efficiency" or a flow type before
 * that name. The GetOrCreate methods write these records inside a save-changes context, and the
 * Get methods rebuild the same tags to read them back from an entity list, so the tag builders
 * must stay identical on both sides. The plant method first fans out to its connected overflows
 * and flow meters, then adds its own per-pollutant records.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.RegulatoryReport.Entities;
using FendaVia.Influx.Monitoring.RegulatoryReport.EntitiesExtension;

namespace FendaVia.Influx.Monitoring.RegulatoryReport;
using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;

public static class RegulatorEntityExtension
{
    public const string RegulatoryTag = "RegulatoryReports";
    public const string RegulatoryCreator = "RegulatoryReports";

    /// <summary>
    /// Returns without doing anything when the plant, the context or the pollutant list is null.
    /// </summary>
    public static void GetOrCreateRegulatoryInformation(this WasteWaterTreatmentPlant wwtp, IInfluxEntitySaveChangesContext context, IEnumerable<RegulatoryPollutant> pollutants)
    {
        if (wwtp is null || context is null || pollutants is null) return;
        var repository = context.Repository;

        var overflows = context.GetEntities<SewerOverflowBase>();

        var flows = context.GetEntities<FlowMeter>();

        // Attaches the plant's base regulatory record under RegulatoryTag, the same tag that
        // GetRegulatoryEntity for plants rebuilds to find it.
        context.GetOrCreateAttachedEntity<RegulatoryWasteWaterTreatmentPlant>(wwtp, RegulatoryTag, RegulatoryReportResources.RegulatoryData);

        // Each connected overflow and flow meter gets its own base and per-pollutant records
        // through the overload that matches its element type.
        wwtp
            .UpStreamOverflows
            .ForEach(overflow =>
           {
               overflow.GetOrCreateRegulatoryInformation(context, pollutants);
           });

        wwtp
         .Inflows
         .ForEach(flow =>
        {
            flow.GetOrCreateRegulatoryInformation(context, pollutants);
        });

        wwtp
         .Outflows
         .ForEach(flow =>
        {
            flow.GetOrCreateRegulatoryInformation(context, pollutants);
        });

        wwtp
         .ByPasses
         .ForEach(flow =>
        {
            flow.GetOrCreateRegulatoryInformation(context, pollutants);
        });


        wwtp.ExternalInflows
       .ForEach(flow =>
       {
           flow.GetOrCreateRegulatoryInformation(context, pollutants);
       });

        // The efficiency record is created only when the plant has outflows or upstream overflows.
        // The Count checks below assume these collections are not null.
        var hasOutflowsOrUpstreamOverflows = wwtp.Outflows?.Any() == true ? true : wwtp.UpStreamOverflows?.Any() == true ? true : false;

        // For each pollutant, plant-level records are added only for flow categories that have
        // members; a plant with no inflows gets no Inflow record for that pollutant.
        foreach (var pollutant in pollutants)
        {
            if (hasOutflowsOrUpstreamOverflows)
            {
                // For a pollutant named X the tag is RegulatoryReports_Efficiency_X, which is what
                // GetRegulatoryEfficiency rebuilds to find it.
                var tag = GetWWTPRegulatoryEfficiencyTag(pollutant);
                var title = RegulatoryReportResources.RegulatoryEfficiency.FormatCurrentUICulture(pollutant.Name);
                var efficiencyRegulatoryWWTP = context.GetOrCreateAttachedEntity<RegulatoryPollutantEfficiencyWasteWaterTreatmentPlant>(wwtp, tag, title);
                // The pollutant is set on the returned record each time this runs, not only when
                // the record is first created.
                efficiencyRegulatoryWWTP.Pollutant = pollutant;
            }
            if (wwtp.UpStreamOverflows.Count > 0)
            {
                GetOrCreateRegulatoryPollutantInformation(wwtp,
                   context,
                   pollutant,
                   RegulatoryReportResources.UpStreamOverflows,
                   FlowType.UpstreamOverflow);
            }

            if (wwtp.Inflows.Count > 0)
            {
                GetOrCreateRegulatoryPollutantInformation(wwtp, context,
                    pollutant,
                    RegulatoryReportResources.Inflows,
                    FlowType.Inflow);
            }

            if (wwtp.Outflows.Count > 0)
            {
                GetOrCreateRegulatoryPollutantInformation(wwtp,
                  context,
                  pollutant,
                  RegulatoryReportResources.Outflows,
                  FlowType.Outflow);
            }

            if (wwtp.ByPasses.Count > 0)
            {
                GetOrCreateRegulatoryPollutantInformation(wwtp, context,
                     pollutant,
                     RegulatoryReportResources.ByPasses,
                     FlowType.ByPass);
            }

            if (wwtp.ExternalInflows.Count > 0)
            {
                GetOrCreateRegulatoryPollutantInformation(wwtp, context,
                    pollutant,
                    RegulatoryReportResources.ExternalInflows,
                    FlowType.ExternalInflow);
            }
        }

    }

    /// <summary>
    /// Overflows get a RegulatoryOverflow base record and one RegulatoryPollutantOverflow per
    /// pollutant.
    /// </summary>
    public static void GetOrCreateRegulatoryInformation(this SewerOverflowBase entity, IInfluxEntitySaveChangesContext context, IEnumerable<RegulatoryPollutant> pollutants)
    {

        GetOrCreatePlatformRegulatoryInformation<SewerOverflowBase, RegulatoryOverflow, RegulatoryPollutantOverflow>(entity, context, pollutants);
    }

    /// <summary>
    /// Flow meters get a RegulatoryFlowmeter base record and one RegulatoryPollutantFlowmeter per
    /// pollutant.
    /// </summary>
    public static void GetOrCreateRegulatoryInformation(this FlowMeter entity, IInfluxEntitySaveChangesContext context, IEnumerable<RegulatoryPollutant> pollutants)
    {

        GetOrCreatePlatformRegulatoryInformation<FlowMeter, RegulatoryFlowmeter, RegulatoryPollutantFlowmeter>(entity, context, pollutants);
    }
    public static string GetRegulatoryTag(this RegulatoryPollutant pollutant)
    {
        // For a pollutant named X this gives RegulatoryReports_X. The tag depends only on the
        // name, so two pollutants with the same name map to the same tag, and a renamed pollutant
        // no longer produces the tag of its earlier records.
        return RegulatoryTag + "_" + pollutant.Name;
    }
    public static RegulatoryFlowmeter? GetRegulatoryEntity(this FlowMeter entity,
IEnumerable<EntityBase> entities)
    {
        // Only the tag is supplied for the lookup, with an empty title; it must equal
        // RegulatoryTag as used when the base record was created.
        var entityTagInfo = AttachedEntityTag.Create(RegulatoryTag, LocalizableString.Empty);
        return entity.GetAttachedEntity<RegulatoryFlowmeter>(entities, entityTagInfo);
    }

    public static RegulatoryOverflow? GetRegulatoryEntity(this SewerOverflowBase entity,
        IEnumerable<EntityBase> entities)
    {
        var entityTagInfo = AttachedEntityTag.Create(RegulatoryTag, LocalizableString.Empty);
        return entity.GetAttachedEntity<RegulatoryOverflow>(entities, entityTagInfo);
    }

    public static RegulatoryPollutantFlowmeter? GetRegulatoryPollutantEntity(this FlowMeter entity,
              RegulatoryPollutant pollutant,
              IEnumerable<EntityBase> entities)
    {
        var tag = pollutant.GetRegulatoryTag();
        var entityTagInfo = AttachedEntityTag.Create(tag, LocalizableString.Empty);
        return entity.GetAttachedEntity<RegulatoryPollutantFlowmeter>(entities, entityTagInfo);
    }



    public static RegulatoryPollutantOverflow? GetRegulatoryPollutantEntity(this SewerOverflowBase entity,
            RegulatoryPollutant pollutant,
            IEnumerable<EntityBase> entities)
    {
        // Uses the same name-based tag as the creation loop in
        // GetOrCreatePlatformRegulatoryInformation, so the two must change together.
        var tag = pollutant.GetRegulatoryTag();
        var entityTagInfo = AttachedEntityTag.Create(tag, LocalizableString.Empty);

        return entity.GetAttachedEntity<RegulatoryPollutantOverflow>(entities, entityTagInfo);
    }


    public static RegulatoryWasteWaterTreatmentPlant? GetRegulatoryEntity(this WasteWaterTreatmentPlant entity,
        IEnumerable<EntityBase> entities)
    {
        var entityTagInfo = AttachedEntityTag.Create(RegulatoryTag, LocalizableString.Empty);
        return entity.GetAttachedEntity<RegulatoryWasteWaterTreatmentPlant>(entities, entityTagInfo);
    }

    public static RegulatoryPollutantEfficiencyWasteWaterTreatmentPlant? GetRegulatoryEfficiency(this WasteWaterTreatmentPlant entity,
        RegulatoryPollutant pollutant,
        IEnumerable<EntityBase> entities)
    {
        // Rebuilds the efficiency tag with the same helper that the plant creation loop uses.
        var tag = GetWWTPRegulatoryEfficiencyTag(pollutant);
        var entityTagInfo = AttachedEntityTag.Create(tag, LocalizableString.Empty);
        return entity.GetAttachedEntity<RegulatoryPollutantEfficiencyWasteWaterTreatmentPlant>(entities, entityTagInfo);
    }

    public static RegulatoryPollutantWasteWaterTreatmentPlant? GetRegulatoryPollutantEntity(this WasteWaterTreatmentPlant entity,
            FlowType flowType,
            RegulatoryPollutant pollutant,
            IEnumerable<EntityBase> entities)
    {

        // The tag combines flow type and pollutant name, so one plant holds a separate record for
        // each pollutant in each flow category.
        var tag = GetWWTPRegulatoryPollutantWithFlowTypeTag(flowType, pollutant);
        var entityTagInfo = AttachedEntityTag.Create(tag, LocalizableString.Empty);
        return entity.GetAttachedEntity<RegulatoryPollutantWasteWaterTreatmentPlant>(entities, entityTagInfo);
    }

    internal static string GetWWTPRegulatoryPollutantWithFlowTypeTag(FlowType flowType, RegulatoryPollutant pollutant)
    {
        // For a pollutant named X this gives RegulatoryReports_, then the flow type's ToString
        // text, then _X.
        return $"{RegulatoryTag}_{flowType.ToString()}_{pollutant.Name}";
    }

    internal static string GetWWTPRegulatoryEfficiencyTag(RegulatoryPollutant pollutant)
    {
        return RegulatoryTag + "_Efficiency_" + pollutant.Name;
    }
    internal static IEnumerable<SewerOverflowBase> GetOverflows(this List<SewerOverflowBaseExtension> overflows, IReadOnlyCollection<IEntityBase> entities)
    {
        // Entries whose overflow cannot be resolved from the entities are dropped. The query is
        // deferred and runs again each time the result is enumerated.
        return overflows.Select(o => o.GetOverflow(entities))
                   .Where(e => e is not null);
    }


    private static void GetOrCreatePlatformRegulatoryInformation<TEntity, TAttachedEntity, TPollutantAttachedEntity>(TEntity entity, IInfluxEntitySaveChangesContext context, IEnumerable<RegulatoryPollutant> pollutants) where TEntity : InfluxEntity where TAttachedEntity : InfluxEntity where TPollutantAttachedEntity : RegulatoryPollutantAttachedEntity<TEntity>
    {
        // A null entity or context returns early; the pollutant list is enumerated as given.
        if (entity is null || context is null) return;
        // The base record is created before the per-pollutant ones, under RegulatoryTag with the
        // RegulatoryData title.
        context.GetOrCreateAttachedEntity<TAttachedEntity>(entity, RegulatoryTag, RegulatoryReportResources.RegulatoryData);

        foreach (var pollutant in pollutants)
        {
            var tag = pollutant.GetRegulatoryTag();
            var title = RegulatoryReportResources.RegulatoryPollutantData.FormatCurrentUICulture(pollutant.Name);
            // The constraint on TPollutantAttachedEntity ties it to TEntity and makes its
            // Pollutant property available here.
            var pollutantPlatform = context.GetOrCreateAttachedEntity<TPollutantAttachedEntity>(entity, tag, title);
            pollutantPlatform.Pollutant = pollutant;
        }


    }

    /// <summary>
    /// Get or create a <see cref="RegulatoryPollutantWasteWaterTreatmentPlant"/> for the specified <paramref name="wwtp" />.
    /// The pollutant <paramref name="regulatoryPollutantName"/>.
    /// </summary>
    /// <param name="wwtp">The waste water treatment plant.</param>
    /// <param name="context">The save changes context.</param>
    /// <param name="pollutant">The pollutant.</param>
    /// <param name="regulatoryPollutantName">The regulatory flowmeter pollutant name.</param>
    /// <param name="flowType">The flow type.</param>
    private static void GetOrCreateRegulatoryPollutantInformation(this WasteWaterTreatmentPlant wwtp,
     IInfluxEntitySaveChangesContext context,
     RegulatoryPollutant pollutant,
     string regulatoryPollutantName,
     FlowType flowType)
    {

        // The title is built from the localized flow-category name passed in, while the tag uses
        // the FlowType value, so changing the resource text leaves the tag unchanged.
        var tag = GetWWTPRegulatoryPollutantWithFlowTypeTag(flowType, pollutant);
        var title = RegulatoryReportResources.RegulatoryWWTPPollutantData.FormatCurrentUICulture(regulatoryPollutantName, pollutant.Name);
        var regulatoryWWtp = context.GetOrCreateAttachedEntity<RegulatoryPollutantWasteWaterTreatmentPlant>(wwtp, tag, title);
        regulatoryWWtp.Pollutant = pollutant;
        // The flow type is stored on the record as well as being encoded in its tag.
        regulatoryWWtp.FlowType = flowType;
    }

}
