/*
 * Computes an instantaneous value as the sum of one set of scalar series minus the sum of another.
 * OnInitializeDependencies registers both lists as inputs. Compute then returns a missing sample
 * if any input lacks a value at the requested time. Otherwise it adds and subtracts each input's
 * value and merges the validity and quality of all the samples it read. Both lists are persisted
 * through private EntityCollection data members, and the public IList properties expose those
 * collections' Collection.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.TimeSeries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Monitoring.General
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(GeneralResources), nameof(GeneralResources.SteadyFlowComputeMethod))]
    public class SteadyFlowComputeMethod : InstantComputeMethodBase<double>
    {
        /// <summary>
        /// Initialises both collections so the public list properties can be used before any series
        /// is added.
        /// </summary>
        public SteadyFlowComputeMethod()
        {
            InputTimeSeriesToAddCollection = new EntityCollection<ScalarTimeSeries>();
            InputTimeSeriesToSubstractCollection = new EntityCollection<ScalarTimeSeries>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, because the AddRange calls need the
        /// collections to exist.
        /// </summary>
        public SteadyFlowComputeMethod(
            IEnumerable<ScalarTimeSeries> timeSeriesToAdd,
            IEnumerable<ScalarTimeSeries> timeSeriesToSubstract) : this()
        {
            InputTimeSeriesToAdd.AddRange(timeSeriesToAdd);
            InputTimeSeriesToSubstract.AddRange(timeSeriesToSubstract);
        }

        public IList<ScalarTimeSeries> InputTimeSeriesToAdd { get => InputTimeSeriesToAddCollection.Collection; }
        public IList<ScalarTimeSeries> InputTimeSeriesToSubstract { get => InputTimeSeriesToSubstractCollection.Collection; }


        /// <summary>
        /// DataContractSerializer does not run constructors, so after deserialization this holds
        /// whatever the InputTimeSeriesToAdd data member supplied.
        /// </summary>
        [DataMember(Name = "InputTimeSeriesToAdd")]
        [ConfigurationPersistable]
        private EntityCollection<ScalarTimeSeries> InputTimeSeriesToAddCollection { get; set; } = null!;

        [DataMember(Name = "InputTimeSeriesToSubstract")]
        [ConfigurationPersistable]
        private EntityCollection<ScalarTimeSeries> InputTimeSeriesToSubstractCollection { get; set; } = null!;

        /// <summary>
        /// Both lists are registered together; the compute method uses the same series whether a
        /// series is added or subtracted.
        /// </summary>
        protected override void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesObjectDependencies dependencies)
        {
            base.OnInitializeDependencies(entities, dependencies);

            var timeSeriesInputs = InputTimeSeriesToAdd.ToList();
            timeSeriesInputs.AddRange(InputTimeSeriesToSubstract);

            dependencies.RegisterInputs(timeSeriesInputs);
        }

        public override DataSample<double> Compute(
            TimeSeriesInputsDataSamples inputDataSamples,
            DateTime time,
            IInstantComputeContext computeContext)
        {
            // Same combined list as the registered inputs, so any series that can change the sum
            // is checked for a missing value.
            var timeSeriesInputs = new List<ScalarTimeSeries>(InputTimeSeriesToAdd);
            timeSeriesInputs.AddRange(InputTimeSeriesToSubstract);

            // Check if at least on dependency lack a value for the required time...
            if (inputDataSamples.HasMissingValues(time, timeSeriesInputs))
            {
                return InfluxDataSampleHelper.CreateMissing<double>(time);
            }

            // Collects every sample read, in add-then-subtract order, so validity and quality
            // reflect all inputs.
            var inputsSamples = new List<DataSample<double>>();
            // Example: add series at 5.0 and 3.0, subtract series at 2.0, gives 0 + 5 + 3 − 2 =
            // 6.0.
            var computedValue = 0.0;

            foreach (var timeSeries in InputTimeSeriesToAdd)
            {
                // The missing-value check above has already passed for this series and time, so
                // the sample's Value is used directly.
                var dataSample = inputDataSamples.Get(timeSeries, time);
                computedValue += dataSample.Value;

                inputsSamples.Add(dataSample);
            }

            foreach (var timeSeries in InputTimeSeriesToSubstract)
            {
                // Subtracted series lower the sum but still count toward the merged validity and
                // quality.
                var dataSample = inputDataSamples.Get(timeSeries, time);
                computedValue -= dataSample.Value;

                inputsSamples.Add(dataSample);
            }

            // Merge validity and quality....
            return InfluxDataSampleHelper.CreateRaw(
                time, 
                computedValue, 
                ComputeMethodHelper.GetMergedValidity(inputsSamples), 
                DataSampleQualityMethod.Compute(inputsSamples));
        }
    }
}
