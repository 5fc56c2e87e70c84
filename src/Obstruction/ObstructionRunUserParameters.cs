/*
 * Carries the user-chosen parameters for an obstruction run task: a start time, an end time and a
 * collection of per-model parameters. A new instance starts with an empty Models collection, but
 * data contract deserialization does not run the constructor.
 */
using FendaVia.Influx.Entities.Models;
using FendaVia.Influx.Execution.TasksManagement;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Obstruction
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    [ExcludeFromCodeCoverage]
    public class ObstructionRunUserParameters : TaskUserParameters
    {
        public ObstructionRunUserParameters()
        {
            Models = new Collection<ModelUserParameter>();
        }

        [DataMember]
        public DateTime Start { get; set; }

        [DataMember]
        public DateTime End { get; set; }

        [DataMember]
        public Collection<ModelUserParameter> Models { get; set; }
    }
}
