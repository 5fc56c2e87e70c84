using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.TimeSeries;
using Lordetro.Em2s.Application.TimeSeries;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Obstruction;

/// <summary>Contains all the setup settings required to run obstruction ratio computation.</summary>
[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(ObstructionResourcesUI), nameof(ObstructionResourcesUI.BlockageComputationSettings))]
public class ObstructionComputationSettings : InfluxSettingsEntity, IPerformanceModel
{
    /// <summary>
    /// Defaults run the computation once a day with the scheduler enabled.
    /// </summary>
    public ObstructionComputationSettings()
    {
        InfluxScheduler = new InfluxSchedulerConfiguration()
        {
            Period = new PeriodSpan(1, PeriodSpanUnit.Days),
            Enable = true,
        };

        // Both references are created with isCalculated set to true: they refer to calculated series.
        ExecutionFaultTimeSeriesReference = new ScalarTimeSeriesReference(isCalculated: true);
        PerformanceTimeSeriesReference = new ScalarTimeSeriesReference(isCalculated: true);

        // The fault series is created with a model data source so faults can be recorded before
        // any save creates the embedded series.
        ExecutionFaultTimeSeries = new ScalarTimeSeries()
        {
            Name = ObstructionResourcesUI.ExecutionFaultTimeSeries,
            Source = new ModelScalarDataSource(),
        };
        // The performance series is created without a name here and created again with the entity
        // name on save.
        PerformanceTimeSeriesReference.CreatePerformanceTimeSeries(null);
    }

    #region Settings properties

    /// <summary>Gets or sets the inflxu scheduler configuration.</summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(ObstructionResourcesUI), nameof(ObstructionResourcesUI.Scheduler))]
    [Required]
    public InfluxSchedulerConfiguration InfluxScheduler { get; set; }

    /// <summary>Gets or sets a value indicating whether an initial compute shall be performed at startup.</summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(ObstructionResourcesUI), nameof(ObstructionResourcesUI.RunImmediatelyAfterStartup))]
    public bool RunImmediatelyAfterStartup { get; set; }

    #endregion

    #region Settings properties for monitoring the module run status

    /// <summary>Gets or sets the reference to the time series that is used to monitor the execution status in real time.</summary>
    [DataMember(Name = nameof(ExecutionFaultTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(ObstructionResourcesUI), nameof(ObstructionResourcesUI.ExecutionFaultTimeSeries))]
    protected ScalarTimeSeriesReference ExecutionFaultTimeSeriesReference { get; set; }

    /// <summary>Gets the time series that is used to monitor the execution status in real time.</summary>
    public ScalarTimeSeries ExecutionFaultTimeSeries { get => ExecutionFaultTimeSeriesReference.Instance; set => ExecutionFaultTimeSeriesReference.Instance = value; }

    #endregion

    #region Settings properties for monitoring the module performance

    /// <summary>Gets or sets the reference to the time series that is used to monitor module performance.</summary>
    [DataMember(Name = nameof(PerformanceTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(ObstructionResourcesUI), nameof(ObstructionResourcesUI.PerformanceTimeSeries))]
    protected ScalarTimeSeriesReference PerformanceTimeSeriesReference { get; set; }

    /// <summary>Gets the time series that is used to monitor the module performance.</summary>
    public ScalarTimeSeries PerformanceTimeSeries { get => PerformanceTimeSeriesReference.Instance; set => PerformanceTimeSeriesReference.Instance = value; }

    #endregion

    /// <summary>Save fault state.</summary>
    /// <param name="time">UTC time used for recording fault status.</param>
    /// <param name="fault">Fault state (true, false).</param>
    /// <param name="computeDispatcherFactory">computeDispatcherFactory to record whith observeCompute.</param>
    public void SaveModelFaultTimeSeries(DateTime time, bool fault, IComputeDispatcherFactory computeDispatcherFactory)
    {
        // Nothing is recorded when no fault series is set.
        if (ExecutionFaultTimeSeries != null)
        {
            using var dispatcher = computeDispatcherFactory.Create(this.Name);

            // A fault is written as 1 and a normal run as 0, at the given time.
            DataSample<double> s = InfluxDataSampleHelper.CreateRaw<double>(time, fault ? 1 : 0, true);
            ExecutionFaultTimeSeries.Source.SaveDataSample(s);
            // The observed compute spans a single instant, start and end both equal to time.
            dispatcher.AppendObservedCompute(time, time, ExecutionFaultTimeSeries);
        }
    }

    /// <inheritdoc />
    protected override void OnValidate(ICollection<ObjectValidationError> errors)
    {
        // Check if null
        InfluxConfigurationHelper.CheckEntityReferenceIsNotNull(this, errors, ExecutionFaultTimeSeriesReference);
    }

    /// <inheritdoc />
    protected override void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
    {
        // The base save runs first, before the embedded series are created or deleted.
        base.OnSaveInfluxEntity(context);

        // Time series embarquée dans le module utilisé pour indiquer les erreurs d'exécution
        ExecutionFaultTimeSeriesReference.CreateOrDeleteEmbeddedTimeSeries(ObstructionResourcesUI.ExecutionFaultTimeSeries, lastDayDataOnly: true);

        // The performance series is created with the entity name, so it follows the name at each
        // save.
        PerformanceTimeSeriesReference.CreatePerformanceTimeSeries(this.Name);
    }
}
