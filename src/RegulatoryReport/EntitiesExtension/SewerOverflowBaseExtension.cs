/*
 * Links one sewer overflow to an optional list of regulatory pollutants, which replace the
 * system-level list when OverrideConfiguration is set. Both links are stored as serializable
 * reference wrappers. The overflow can be resolved from a configuration repository or from an
 * in-memory entity collection. The owning system's properties call Validate and pass in the system
 * pollutant collection, against which the overrides are checked.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Monitoring.RegulatoryReport.EntitiesExtension;

[LocalizableDisplayName(typeof(RegulatoryReportResources), "LogicalPoint")]
[DataContract(Name = nameof(SewerOverflowBaseExtension), Namespace = "http://schemas.example/influx/1.0.0/monitoring")]
public class SewerOverflowBaseExtension
{
    /// <summary>
    /// Creates both wrappers so the public accessors and GetPollutants never see a null wrapper.
    /// </summary>
    public SewerOverflowBaseExtension()
    {
        SewerOverflowReference = new EntityReference<SewerOverflowBase>();
        PollutantsCollection = new EntityCollection<RegulatoryPollutant>();
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "OverrideConfiguration")]
    public bool OverrideConfiguration { get; set; }


    /// <summary>
    /// Besides this attribute, Validate checks the same requirement by hand, but only when
    /// overriding.
    /// </summary>
    [Required(ErrorMessageResourceName = nameof(RegulatoryReportResources.OverflowRequired),
        ErrorMessageResourceType = typeof(RegulatoryReportResources))]
    [DataMember(Name = nameof(Overflow))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "Overflow")]
    EntityReference<SewerOverflowBase> SewerOverflowReference { get; set; }

    public SewerOverflowBase Overflow { get => SewerOverflowReference.Instance; set => SewerOverflowReference.Instance = value; }

    [DataMember(Name = nameof(Pollutants))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "Pollutants")]
    EntityCollection<RegulatoryPollutant> PollutantsCollection { get; set; }

    public IList<RegulatoryPollutant> Pollutants => PollutantsCollection.Collection;

    public RegulatoryPollutant[] GetPollutants(IConfigurationRepository repository) => repository.GetRepositoryEntities(PollutantsCollection);

    public SewerOverflowBase GetOverflow(IConfigurationRepository repository)
    {
        // With no stored Id, the repository is not queried and null is returned.
        if (SewerOverflowReference.Id.HasValue)
        {
            return repository.Get<SewerOverflowBase>(SewerOverflowReference.Id.Value);
        }

        return null;
    }

    /// <summary>
    /// Finds the overflow by Id in an in-memory entity set; returns null when none matches.
    /// </summary>
    public SewerOverflowBase GetOverflow(IReadOnlyCollection<IEntityBase> entities)
    {
        return entities.OfType<SewerOverflowBase>().FirstOrDefault(e => e.Id == SewerOverflowReference.Id);
    }


    public void Validate(IValidationContext context, EntityCollection<RegulatoryPollutant> pollutants)
    {
        // Pollutants without an Id are ignored, both here and in the override list.
        var pollutantIds = pollutants.Where(e => e.Id.HasValue)
            .Select(e => e.Id.Value).ToList();

        // All checks below run only when overriding; without the flag, this method reports
        // nothing, not even a missing overflow.
        if (OverrideConfiguration)
        {
            // Example: overrides {4} against system {4,5} pass, while {6} fails; an empty override
            // list passes, since All on an empty sequence is true.
            var allPollutantsPresent = PollutantsCollection.Where(e => e.Id.HasValue)
                    .Select(e => e.Id.Value).ToList()
                    .All(overflowPollutantId => pollutantIds.Any(pollutantId => pollutantId == overflowPollutantId));

            if (!SewerOverflowReference.Id.HasValue)
            {
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.InvalidProperty, RegulatoryReportResources.OverflowRequired));
            }

            if (!allPollutantsPresent)
            {
                // The message is filled with the overflow reference's Name.
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.InvalidProperty, string.Format(RegulatoryReportResources.OverflowPollutantsMustBeValid, SewerOverflowReference.Name)));
            }
        }
    }
}
