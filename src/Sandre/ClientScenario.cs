/*
 * Builds a serializable client view of a scenario entity. The constructor copies identity, name,
 * description and period, and turns the scenario's structures into comment entries carrying only
 * code and name. Every setter is private, so values are fixed once built, though the Comments list
 * itself stays mutable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;

namespace FendaVia.Influx.Monitoring.Sandre
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    public class ClientScenario
    {
        public ClientScenario(Scenario entity)
        {
            Id = entity.Id;
            Name = entity.Name;
            Description = entity.Description;
            Period = entity.Period;
            // Each entry starts with a null Comment. ToList takes a snapshot here, so later reads
            // of Comments never enumerate entity.Structures again.
            Comments = entity.Structures.SelectNonNull(str => new StructureComment
            {
                Code = str.Code,
                Name = str.Name,
                Comment = null
            }).ToList();
        }

        [DataMember]
        public Guid Id { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Description { get; private set; }

        [DataMember]
        public ReportPeriod Period { get; private set; }

        [DataMember]
        public IList<StructureComment> Comments { get; private set; }
    }
}
