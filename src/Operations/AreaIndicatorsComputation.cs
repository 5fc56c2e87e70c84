/*
 * Computes per-area operation indicators for the year around the context end time: operation
 * lengths and counts split by task type or inspection category, twelve-month count series, a
 * per-subarea table, and tables that compare planned with done operations over the year, the
 * current and next month, and the current and next week. Most figures come from filling an
 * OperationCriteria from OperationIndicatorHelper.CreateOperationCriteria with date, status or
 * category filters and passing it to context.GetOperations or to a helper that runs that query.
 * The period tables share one pipeline. A wrapper picks a per-operation measure and a number
 * format. ComputeIndicator then queries planned and done operations. GetValuesPerPeriodByArea or
 * GetLengthValuesPerPeriodByArea buckets them by period, and CreateClientTableValues lays out six
 * rows under five period columns. The GeneralResources period keys link these steps, because rows
 * are read back by key in a fixed column order.
 */
using Influx.Extensions;
using FendaVia.Em2s;
using FendaVia.Em2s.Core.Std;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Communication;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.General;
using FendaVia.Influx.Monitoring.Operation;
using FendaVia.Influx.Operation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Gis.Monitoring;
using FendaVia.Influx.Dashboard;

namespace FendaVia.Influx.Monitoring.Operations;

/// <summary>
/// Metodos de Calculo de Indicadores relacionados con operaciones
/// </summary>
public static class AreaIndicatorsComputation
{
    /// <summary>
    /// Metodo de calculo del indicador Operation Length Done TOTAL AREA
    /// </summary>
    public static async Task<IEnumerable<DoubleNamedValue>> ComputeLengthDoneForThisYearOperations(IArea instance, IIndicatorComputeContext context)
    {
        // The window is one year long and starts at the date MonitoringHelper.GetCurrentYear
        // returns for the context end time. Most methods below use the same start and one-year
        // end.
        DateTime fromDate = MonitoringHelper.GetCurrentYear(context.EndTime);
        DateTime toDate = fromDate.AddYears(1);

        // The total is queried with no task type rather than summed from the three typed figures
        // that follow, so it is a separate query with its own result.
        double totalLengthValue = OperationIndicatorHelper.ComputeLengthOfDoneOperationsByArea(instance, context, fromDate, toDate);
        double totalCleanCampaingLength = OperationIndicatorHelper.ComputeLengthOfDoneOperationsByArea(instance, context, fromDate, toDate, TaskType.Cleaning);
        double totalCleanInpectionLength = OperationIndicatorHelper.ComputeLengthOfDoneOperationsByArea(instance, context, fromDate, toDate, TaskType.Inspection);
        double totalCleanOthersLength = OperationIndicatorHelper.ComputeLengthOfDoneOperationsByArea(instance, context, fromDate, toDate, TaskType.Other);


        // Each length is divided by 1000 and passed to Round(1); 12345 becomes 12.345 before
        // rounding. The method contains no await, so it runs on the caller's thread and returns an
        // already completed task.
        return new List<DoubleNamedValue>
        {
         new DoubleNamedValue(OperationResources.Total, (totalLengthValue / 1000.0).Round(1)),
         new DoubleNamedValue(OperationResources.CleaningCampaign, (totalCleanCampaingLength / 1000.0).Round(1)),
         new DoubleNamedValue(OperationResources.Inspection, (totalCleanInpectionLength / 1000.0).Round(1)),
         new DoubleNamedValue(OperationResources.Others, (totalCleanOthersLength / 1000.0).Round(1))
        };
    }

    /// <summary>
    /// Metodo de calculo del indicador Operation Length Done NETWORK
    /// </summary>
    public static async Task<IEnumerable<DoubleNamedValue>> ComputeNetworkLengthStats(
                    IArea instance,
                    IIndicatorComputeContext context)
    {
        // Unlike the method above, the work runs on a thread-pool thread through Task.Run.
        return await Task.Run(() =>
        {
            DateTime fromDate = MonitoringHelper.GetCurrentYear(context.EndTime);
            DateTime toDate = fromDate.AddYears(1);

            // All five values here are kilometres and, unlike
            // ComputeLengthDoneForThisYearOperations, they are not rounded.
            double totalNetworkLength = (double)OperationIndicatorHelper.ComputeLengthOfTheNetwork(instance, context) / 1000d;
            // These use the completed-operations length helper, whereas
            // ComputeLengthDoneForThisYearOperations uses the done-operations one.
            double cleanNetworkLength = OperationIndicatorHelper.ComputeLengthOfCompletedOperationsByArea(instance, context, fromDate, toDate, TaskType.Cleaning) / 1000d;
            double inspectNetworkLength = OperationIndicatorHelper.ComputeLengthOfCompletedOperationsByArea(instance, context, fromDate, toDate, TaskType.Inspection) / 1000d;

            // With null as the task type, only the inspection category narrows these two queries.
            double networkCorrectiveLength = OperationIndicatorHelper.ComputeLengthOfCompletedOperationsByArea(instance, context, fromDate, toDate, null, InspectionCategory.Corrective) / 1000d;
            double networkOtherLength = OperationIndicatorHelper.ComputeLengthOfCompletedOperationsByArea(instance, context, fromDate, toDate, null, InspectionCategory.Other) / 1000d;

            return new List<DoubleNamedValue>
            {
                new DoubleNamedValue(OperationResources.Total, totalNetworkLength),
                new DoubleNamedValue(OperationResources.NetworkCleanedByTotal, cleanNetworkLength),
                new DoubleNamedValue(OperationResources.NetworkInspectedByTotal, inspectNetworkLength),
                new DoubleNamedValue(OperationResources.NetworkCorrectiveByTotal, networkCorrectiveLength),
                new DoubleNamedValue(OperationResources.NetworkOtherByTotal, networkOtherLength)
            };
        });
    }

    /// <summary>
    /// The criteria are built fresh on each call. ComputeNumberOfOperationsThisYear then overwrites
    /// their done-date range, so these wrappers contribute only the category and onlyActuators
    /// filters.
    /// </summary>
    internal static Task<IEnumerable<DataSample<double>>> ComputeNumberOfCorrectiveActuatorOperationsThisYear(IArea instance, IIndicatorComputeContext context) =>
    ComputeNumberOfOperationsThisYear(
      instance,
      context,
      OperationIndicatorHelper.CreateOperationCriteria(
        instance,
        context,
        inspectionCategory: InspectionCategory.Corrective,
        onlyActuators: true)
    );

    /// <summary>
    /// Same as the corrective actuator wrapper above, with the Other category.
    /// </summary>
    internal static Task<IEnumerable<DataSample<double>>> ComputeNumberOfOtherActuatorOperationsThisYear(IArea instance, IIndicatorComputeContext context) =>
        ComputeNumberOfOperationsThisYear(
          instance,
          context,
          OperationIndicatorHelper.CreateOperationCriteria(
            instance,
            context,
            inspectionCategory: InspectionCategory.Other,
            onlyActuators: true)
        );

    /// <summary>
    /// Same as the corrective actuator wrapper above, with the Preventive category.
    /// </summary>
    internal static Task<IEnumerable<DataSample<double>>> ComputeNumberOfPreventiveActuatorOperationsThisYear(IArea instance, IIndicatorComputeContext context) =>
    ComputeNumberOfOperationsThisYear(
      instance,
      context,
      OperationIndicatorHelper.CreateOperationCriteria(
        instance,
        context,
        inspectionCategory: InspectionCategory.Preventive,
        onlyActuators: true)
    );

    /// <summary>
    /// The task type is passed positionally as the third argument of CreateOperationCriteria. No
    /// inspection category or actuator filter is set.
    /// </summary>
    internal static Task<IEnumerable<DataSample<double>>> ComputeNumberOfCleaningOperationsThisYear(IArea instance, IIndicatorComputeContext context)
    {
        var criteria = OperationIndicatorHelper.CreateOperationCriteria(
            instance,
            context,
            TaskType.Cleaning);
        return ComputeNumberOfOperationsThisYear(instance, context, criteria);
    }

    internal static Task<IEnumerable<DataSample<double>>> ComputeNumberOfInspectionOperationsThisYear(IArea instance, IIndicatorComputeContext context)
    {
        var criteria = OperationIndicatorHelper.CreateOperationCriteria(
            instance,
            context,
            TaskType.Inspection);
        return ComputeNumberOfOperationsThisYear(instance, context, criteria);
    }

    /// <summary>
    /// The network variants match the actuator wrappers above but leave out onlyActuators, so the
    /// actuator restriction is not requested.
    /// </summary>
    internal static Task<IEnumerable<DataSample<double>>> ComputeNumberOfCorrectiveNetworkOperationsThisYear(IArea instance, IIndicatorComputeContext context) =>
        ComputeNumberOfOperationsThisYear(
          instance,
          context,
          OperationIndicatorHelper.CreateOperationCriteria(
            instance,
            context,
            inspectionCategory: InspectionCategory.Corrective)
        );

    internal static Task<IEnumerable<DataSample<double>>> ComputeNumberOfOtherNetworkOperationsThisYear(IArea instance, IIndicatorComputeContext context) =>
        ComputeNumberOfOperationsThisYear(
          instance,
          context,
          OperationIndicatorHelper.CreateOperationCriteria(
            instance,
            context,
            inspectionCategory: InspectionCategory.Other)
        );

    internal static Task<IEnumerable<DataSample<double>>> ComputeNumberOfPreventiveNetworkOperationsThisYear(IArea instance, IIndicatorComputeContext context) =>
        ComputeNumberOfOperationsThisYear(
         instance,
         context,
         OperationIndicatorHelper.CreateOperationCriteria(
           instance,
           context,
           inspectionCategory: InspectionCategory.Preventive)
       );

    /// <summary>
    /// Counts only operations with status Finished in the one-year done-date window, once with no
    /// task type and once for each of the three task types.
    /// </summary>
    internal static async Task<IEnumerable<DoubleNamedValue>> ComputeDoneThisYearOperations(IArea instance, IIndicatorComputeContext context)
    {
        return await Task.Run(() =>
        {
            {
                DateTime fromDate = MonitoringHelper.GetCurrentYear(context.EndTime);
                DateTime toDate = fromDate.AddYears(1);

                int numberOfTotalOperations = ComputeNumberOfDoneOperationsByArea(instance, context, fromDate, toDate);
                int numberOfCleaningOperations = ComputeNumberOfDoneOperationsByArea(instance, context, fromDate, toDate, TaskType.Cleaning);
                int numberOfInspectionOperations = ComputeNumberOfDoneOperationsByArea(instance, context, fromDate, toDate, TaskType.Inspection);
                int numberOfOtherOperations = ComputeNumberOfDoneOperationsByArea(instance, context, fromDate, toDate, TaskType.Other);

                return new List<DoubleNamedValue>
            {
                new DoubleNamedValue(Monitoring.Operation.OperationResources.Total, numberOfTotalOperations ),
                new DoubleNamedValue(Monitoring.Operation.OperationResources.CleaningCampaign,  numberOfCleaningOperations),
                new DoubleNamedValue(Monitoring.Operation.OperationResources.Inspection,  numberOfInspectionOperations),
                new DoubleNamedValue(Monitoring.Operation.OperationResources.Others,  numberOfOtherOperations)
            };
            }

        });
    }

    /// <summary>
    /// Other task-type counterpart of the cleaning and inspection monthly series.
    /// </summary>
    internal static Task<IEnumerable<DataSample<double>>> ComputeNumberOfOtherOperationsThisYear(IArea instance, IIndicatorComputeContext context)
    {
        var criteria = OperationIndicatorHelper.CreateOperationCriteria(
            instance, context, TaskType.Other
        );
        return ComputeNumberOfOperationsThisYear(instance, context, criteria);
    }

    internal static Task<TableValues> ComputeOperationsBySubareasIndicator(IArea instance, IIndicatorComputeContext context)
    {
        return Task.Run(() =>
        {
            // Each descendant area under the default hierarchy becomes one table row, titled with
            // the area name.
            IEnumerable<IArea> subareas = context.GetDescendantsUsingDefaultHierarchy<IArea>(instance);
            var rows = new List<TableRow>();
            // The end time is rounded to a day by RoundDate. The year window is then taken from
            // GetFirstDayOfTheYear of that day.
            DateTime currentDateWithoutTime = context.EndTime.RoundDate(TimeSpan.FromDays(1));
            var startCurrentYear = MonitoringHelper.GetFirstDayOfTheYear(currentDateWithoutTime);
            var endCurrentYear = startCurrentYear.AddYears(1);
            var firstWeekDate = MonitoringHelper.GetFirstDayOfTheWeek(currentDateWithoutTime);
            var endNextWeek = firstWeekDate.AddDays(7);
            // ForEach here maps each subarea to the TableRow its lambda returns, and AddRange
            // collects those rows in subarea order.
            rows.AddRange(subareas.ForEach(area =>
            {
                // The first column is taken from the done-operations length helper and the second
                // from the completed-operations one, both over the same year window. The
                // corrective and preventive figures filter completed operations by category alone.
                double plannedOperations = OperationIndicatorHelper.ComputeLengthOfDoneOperationsByArea(area, context, startCurrentYear, endCurrentYear);
                double completedOperations = OperationIndicatorHelper.ComputeLengthOfCompletedOperationsByArea(area, context, startCurrentYear, endCurrentYear);
                double correctiveOperations = OperationIndicatorHelper.ComputeLengthOfCompletedOperationsByArea(area, context, startCurrentYear, endCurrentYear, null, InspectionCategory.Corrective);
                double preventiveOperations = OperationIndicatorHelper.ComputeLengthOfCompletedOperationsByArea(area, context, startCurrentYear, endCurrentYear, null, InspectionCategory.Preventive);
                var row = new TableRow(area.Name);

                // Lengths are shown in kilometres with LengthFormat. The five Add calls must stay
                // in the order of the five headers built below: three lengths, then completed
                // against planned, then corrective against preventive.
                row.AddValuesWithFormat(OperationIndicatorHelper.LengthFormat, plannedOperations / 1000.0);
                row.AddValuesWithFormat(OperationIndicatorHelper.LengthFormat, completedOperations / 1000.0);
                row.AddValuesWithFormat(OperationIndicatorHelper.LengthFormat, correctiveOperations / 1000.0);
                // AddRatio receives the undivided values; in a ratio the unit cancels, so 3000
                // against 4000 gives the same 3 to 4 as 3 against 4 kilometres.
                row.AddRatio(completedOperations, plannedOperations);
                row.AddRatio(correctiveOperations, preventiveOperations);

                return row;

            }));

            // The header order here is the column order of every row built above.
            return new TableValues(new List<string>() {
                OperationResources.PlannedOperations,
                OperationResources.CompletedOperations,
                OperationResources.CorrectiveOperations,
                OperationResources.CompletedPlannedRatio,
                OperationResources.CorrectivePreventiveRatio,
            }, rows);
        });


    }

    /// <summary>
    /// When type is null, no task type is passed to CreateOperationCriteria. The method group
    /// ComputeSumAggregationOperationsByArea supplies the one-per-operation measure.
    /// </summary>
    internal static Task<TableValues> ComputeSumAggregationOperationsByArea(IArea instance, IIndicatorComputeContext context, TaskType? type = null)
    {
        return ComputeIndicator(instance, context, ComputeSumAggregationOperationsByArea, OperationIndicatorHelper.NumberOfOperationsFormat, type);
    }

    /// <summary>
    /// Fixed-type variant for cleaning operations.
    /// </summary>
    internal static Task<TableValues> ComputeCleanSumAggregationOperationsByArea(IArea instance, IIndicatorComputeContext context)
    {
        return ComputeIndicator(instance, context, ComputeSumAggregationOperationsByArea, OperationIndicatorHelper.NumberOfOperationsFormat, TaskType.Cleaning);
    }

    internal static Task<TableValues> ComputeInspectSumAggregationOperationsByArea(IArea instance, IIndicatorComputeContext context)
    {
        return ComputeIndicator(instance, context, ComputeSumAggregationOperationsByArea, OperationIndicatorHelper.NumberOfOperationsFormat, TaskType.Inspection);
    }

    /// <summary>
    /// Length variant: each operation contributes its length in kilometres, formatted with
    /// LengthFormat.
    /// </summary>
    internal static Task<TableValues> ComputeSumAggregationOperationsLengthByArea(IArea instance, IIndicatorComputeContext context, TaskType? type = null)
    {
        return ComputeIndicator(instance, context, ComputeSumAggregationOperationsLengthByArea, OperationIndicatorHelper.LengthFormat, type);
    }

    internal static Task<TableValues> ComputeCleanSumAggregationOperationsLengthByArea(IArea instance, IIndicatorComputeContext context)
    {
        return ComputeIndicator(instance, context, ComputeSumAggregationOperationsLengthByArea, OperationIndicatorHelper.LengthFormat, TaskType.Cleaning);
    }

    internal static Task<TableValues> ComputeInspectSumAggregationOperationsLengthByArea(IArea instance, IIndicatorComputeContext context)
    {
        return ComputeIndicator(instance, context, ComputeSumAggregationOperationsLengthByArea, OperationIndicatorHelper.LengthFormat, TaskType.Inspection);
    }

    /// <summary>
    /// Unlike the count and length entry points, this one takes no type parameter and always passes
    /// none.
    /// </summary>
    internal static Task<TableValues> ComputeSumAggregationInterventionsByArea(IArea instance, IIndicatorComputeContext context)
    {
        return ComputeIndicator(instance, context, ComputeSumAggregationInterventionsByArea, OperationIndicatorHelper.NumberOfOperationsFormat);
    }

    internal static Task<TableValues> ComputeCleanSumAggregationInterventionsByArea(IArea instance, IIndicatorComputeContext context)
    {
        return ComputeIndicator(instance, context, ComputeSumAggregationInterventionsByArea, OperationIndicatorHelper.NumberOfOperationsFormat, TaskType.Cleaning);
    }

    internal static Task<TableValues> ComputeInspectSumAggregationInterventionsByArea(IArea instance, IIndicatorComputeContext context)
    {
        return ComputeIndicator(instance, context, ComputeSumAggregationInterventionsByArea, OperationIndicatorHelper.NumberOfOperationsFormat, TaskType.Inspection);
    }

    /// <summary>
    /// Builds the six-row period table from computationMethod. It produces planned and done sums
    /// and their ratio, then corrective and preventive done sums and their ratio, all for the same
    /// optional task type.
    /// </summary>
    private static Task<TableValues> ComputeIndicator(
          IArea instance,
          IIndicatorComputeContext context,
          Func<IIndicatorComputeContext, OperationCriteria, Dictionary<string, double>> computationMethod,
          string format,
          TaskType? type = null)
    {
        return Task.Run(() =>
        {
            // currentDateWithoutTime holds the GetCurrentYear value of the unrounded end time. The
            // period buckets downstream derive their own year start from the day-rounded end time.
            DateTime currentDateWithoutTime = MonitoringHelper.GetCurrentYear(context.EndTime);
            // The query range runs one year plus one extra month from that start. This lets the
            // next-month and next-week buckets still find operations when they fall after the
            // year's end, for example a December end time whose next month is January.
            DateTime endOfRange = currentDateWithoutTime.AddYears(1).AddMonths(1);

            // Planned figures are selected by planning date. Because this path sets
            // FromPlanningDate, QueryOperations keys each operation by its planning date instead
            // of its done date.
            Dictionary<string, double> plannedOperations = ComputeSumAggregationPlannedOperationsByArea(instance, context, currentDateWithoutTime, endOfRange, computationMethod, type);

            // The done, corrective and preventive sums are narrowed to the same task type as the
            // planned sum.
            Dictionary<string, double> operationsDone = ComputeSumAggregationOperationsDoneByArea(instance, context, currentDateWithoutTime, endOfRange, computationMethod, type: type);
            // Every key read here exists, because both per-period helpers always fill all five
            // GeneralResources keys. CalculateRatio receives the done value first and the planned
            // value second, and returns the display string.
            Dictionary<string, string> completedPlannedRatio = new()
            {
                { GeneralResources.Year, OperationIndicatorHelper.CalculateRatio(operationsDone[GeneralResources.Year], plannedOperations[GeneralResources.Year]) },
                { GeneralResources.CurrentMonth, OperationIndicatorHelper.CalculateRatio(operationsDone[GeneralResources.CurrentMonth], plannedOperations[GeneralResources.CurrentMonth]) },
                { GeneralResources.CurrentWeek, OperationIndicatorHelper.CalculateRatio(operationsDone[GeneralResources.CurrentWeek], plannedOperations[GeneralResources.CurrentWeek]) },
                { GeneralResources.NextWeek, OperationIndicatorHelper.CalculateRatio(operationsDone[GeneralResources.NextWeek], plannedOperations[GeneralResources.NextWeek]) },
                { GeneralResources.NextMonth, OperationIndicatorHelper.CalculateRatio(operationsDone[GeneralResources.NextMonth], plannedOperations[GeneralResources.NextMonth]) }
        };

            // The corrective and preventive sums also use done dates and keep the same task type,
            // so they are subsets of the done figures.
            Dictionary<string, double> correctiveOperations = ComputeSumAggregationOperationsDoneByArea(instance, context, currentDateWithoutTime, endOfRange, computationMethod, inspectionCategory: InspectionCategory.Corrective, type: type);
            Dictionary<string, double> preventiveOperations = ComputeSumAggregationOperationsDoneByArea(instance, context, currentDateWithoutTime, endOfRange, computationMethod, inspectionCategory: InspectionCategory.Preventive, type: type);

            // Corrective is the first argument of each ratio and preventive the second.
            Dictionary<string, string> correctivePreventiveRatio = new()
        {
                { GeneralResources.Year, OperationIndicatorHelper.CalculateRatio(correctiveOperations[GeneralResources.Year], preventiveOperations[GeneralResources.Year]) },
                { GeneralResources.CurrentMonth, OperationIndicatorHelper.CalculateRatio(correctiveOperations[GeneralResources.CurrentMonth], preventiveOperations[GeneralResources.CurrentMonth]) },
                { GeneralResources.CurrentWeek, OperationIndicatorHelper.CalculateRatio(correctiveOperations[GeneralResources.CurrentWeek], preventiveOperations[GeneralResources.CurrentWeek]) },
                { GeneralResources.NextWeek, OperationIndicatorHelper.CalculateRatio(correctiveOperations[GeneralResources.NextWeek], preventiveOperations[GeneralResources.NextWeek]) },
                { GeneralResources.NextMonth, OperationIndicatorHelper.CalculateRatio(correctiveOperations[GeneralResources.NextMonth], preventiveOperations[GeneralResources.NextMonth]) }
        };


            // Arguments follow the parameter order, which is not the row order.
            // CreateClientTableValues places preventive operations before the
            // corrective-preventive ratio.
            return CreateClientTableValues(
                plannedOperations,
                operationsDone,
                completedPlannedRatio,
                correctiveOperations,
                correctivePreventiveRatio,
                preventiveOperations,
                format
                );
        });

    }

    /// <summary>
    /// Lays out six rows under five period columns. Numeric rows use numberFormat, and the ratio
    /// rows are added as text because their values are already strings.
    /// </summary>
    private static TableValues CreateClientTableValues(
        Dictionary<string, double> plannedOperations,
        Dictionary<string, double> operationsDone,
        Dictionary<string, string> completedPlannedRatio,
        Dictionary<string, double> correctiveOperations,
        Dictionary<string, string> correctivePreventiveRatio,
        Dictionary<string, double> preventiveOperations,
        string numberFormat)
    {
        // This column list must stay in the order in which both ConvertToClientRow overloads add
        // their values.
        return new TableValues(
            new List<string>() { GeneralResources.Year, GeneralResources.CurrentMonth, GeneralResources.CurrentWeek, GeneralResources.NextWeek, GeneralResources.NextMonth },
            new List<TableRow>() {
                ConvertToClientRow(OperationResources.PlannedOperations, plannedOperations, format:numberFormat),
                ConvertToClientRow(OperationResources.CompletedOperations, operationsDone, format:numberFormat),
                ConvertToClientRow(OperationResources.CompletedPlannedRatio, completedPlannedRatio),
                ConvertToClientRow(OperationResources.CorrectiveOperations, correctiveOperations, format:numberFormat),
                ConvertToClientRow(OperationResources.PreventiveOperations, preventiveOperations, format:numberFormat),
                ConvertToClientRow(OperationResources.CorrectivePreventiveRatio, correctivePreventiveRatio)
        });
    }

    /// <summary>
    /// Reads the five period keys in column order. A dictionary missing any of them makes the
    /// indexer throw KeyNotFoundException.
    /// </summary>
    private static TableRow ConvertToClientRow(string rowName, Dictionary<string, double> valuesByTimePeriod, string format)
    {
        var tr = new TableRow(rowName);

        tr.AddValuesWithFormat(format, valuesByTimePeriod[GeneralResources.Year]);
        tr.AddValuesWithFormat(format, valuesByTimePeriod[GeneralResources.CurrentMonth]);
        tr.AddValuesWithFormat(format, valuesByTimePeriod[GeneralResources.CurrentWeek]);
        tr.AddValuesWithFormat(format, valuesByTimePeriod[GeneralResources.NextWeek]);
        tr.AddValuesWithFormat(format, valuesByTimePeriod[GeneralResources.NextMonth]);

        return tr;
    }

    /// <summary>
    /// Text counterpart for the ratio dictionaries, reading the keys in the same column order.
    /// </summary>
    private static TableRow ConvertToClientRow(string rowName, Dictionary<string, string> valuesByTimePeriod)
    {
        var tr = new TableRow(rowName);

        tr.AddText(valuesByTimePeriod[GeneralResources.Year]);
        tr.AddText(valuesByTimePeriod[GeneralResources.CurrentMonth]);
        tr.AddText(valuesByTimePeriod[GeneralResources.CurrentWeek]);
        tr.AddText(valuesByTimePeriod[GeneralResources.NextWeek]);
        tr.AddText(valuesByTimePeriod[GeneralResources.NextMonth]);

        return tr;
    }

    /// <summary>
    /// Done figures: sets the done-date range to the query range. It then assigns the category as
    /// given, null included, replacing whatever CreateOperationCriteria set there.
    /// </summary>
    private static Dictionary<string, double> ComputeSumAggregationOperationsDoneByArea(
    IArea instance,
    IIndicatorComputeContext context,
    DateTime fromDate,
    DateTime toDate,
    Func<IIndicatorComputeContext, OperationCriteria, Dictionary<string, double>> computationMethod,
    InspectionCategory? inspectionCategory = null,
    TaskType? type = null)
    {
        OperationCriteria operationCriteria = OperationIndicatorHelper.CreateOperationCriteria(
            instance,
            context,
            type);

        operationCriteria.FromDoneDate = fromDate;
        operationCriteria.ToDoneDate = toDate;
        operationCriteria.InspectionCategory = inspectionCategory;

        return computationMethod.Invoke(context, operationCriteria);
    }

    /// <summary>
    /// Planned figures: only the planning-date range is set. That FromPlanningDate value is what
    /// QueryOperations checks to key operations by planning date.
    /// </summary>
    private static Dictionary<string, double> ComputeSumAggregationPlannedOperationsByArea(
        IArea instance,
        IIndicatorComputeContext context,
        DateTime fromDate,
        DateTime toDate,
        Func<IIndicatorComputeContext, OperationCriteria, Dictionary<string, double>> computationMethod,
        TaskType? type)

    {
        OperationCriteria operationCriteria = OperationIndicatorHelper.CreateOperationCriteria(
        instance,
        context,
        type);
        operationCriteria.FromPlanningDate = fromDate;
        operationCriteria.ToPlaningDate = toDate;
        return computationMethod.Invoke(context, operationCriteria);
    }

    /// <summary>
    /// Example: operations of 1500 m and 2300 m in the current week map to 1.5 and 2.3, and the
    /// current-week sum is 3.8.
    /// </summary>
    private static Dictionary<string, double> ComputeSumAggregationOperationsLengthByArea(IIndicatorComputeContext context, OperationCriteria criteria)
    {
        // Lengths are queried in metres and summed in kilometres.
        return GetLengthValuesPerPeriodByArea(QueryOperations(context, criteria).Select(o => new KeyValuePair<DateTime?, double>(o.Key, o.Value.Length / 1000.0)), context);
    }

    /// <summary>
    /// Each operation contributes 1, but GetValuesPerPeriodByArea counts entries and ignores the
    /// values. An operation with no date falls in no period.
    /// </summary>
    private static Dictionary<string, double> ComputeSumAggregationOperationsByArea(IIndicatorComputeContext context, OperationCriteria criteria)
    {
        return GetValuesPerPeriodByArea(QueryOperations(context, criteria).Select(o => new KeyValuePair<DateTime?, double>(o.Key, 1)), context);
    }

    /// <summary>
    /// DistinctBy keeps the first operation for each pair of element and calendar day, dropping the
    /// time of day. Three operations on one element on one day plus one on the next day therefore
    /// count as two. Operations without a date collapse per element under a null day, and they
    /// count in no period anyway.
    /// </summary>
    private static Dictionary<string, double> ComputeSumAggregationInterventionsByArea(IIndicatorComputeContext context, OperationCriteria criteria)
    {
        // One intervention is one visit: the operations on one element on one day.
        return GetValuesPerPeriodByArea(QueryOperations(context, criteria).DistinctBy(o => (o.Value.ElementId, o.Key?.Date)).Select(o => new KeyValuePair<DateTime?, double>(o.Key, 1)), context);
    }

    /// <summary>
    /// The operations the criteria select, each keyed by the date the criteria filter on: the planning date for planned
    /// figures, else the done date.
    /// </summary>
    private static IEnumerable<KeyValuePair<DateTime?, Influx.Operation.Operation>> QueryOperations(IIndicatorComputeContext context, OperationCriteria criteria)
        => context.GetOperations(criteria).Select(o => new KeyValuePair<DateTime?, Influx.Operation.Operation>(criteria.FromPlanningDate.HasValue ? o.PlanningDate : o.DoneDate, o));

    /// <summary>
    /// Sums kilometre values into five half-open windows: the year, the current and next month, and
    /// the current and next week. Each window is summed first and then passed to Round(1). The
    /// windows overlap, so one operation can count in the year, a month and a week at once. An
    /// operation exactly at a window's end counts in the following window. A null date fails every
    /// comparison and counts nowhere. data is enumerated once per window, so its Select and any
    /// DistinctBy rerun over the fetched operations five times.
    /// </summary>
    private static Dictionary<string, double> GetLengthValuesPerPeriodByArea(IEnumerable<KeyValuePair<DateTime?, double>> data, IIndicatorComputeContext context)
    {

        // These windows come from the day-rounded end time. They must stay identical to those in
        // GetValuesPerPeriodByArea, or the count and length tables would cover different periods.
        DateTime roundedDate = context.EndTime.RoundDate(TimeSpan.FromDays(1));
        var startCurrentYear = MonitoringHelper.GetCurrentYear(roundedDate);
        var endCurrentYear = startCurrentYear.AddYears(1);

        var startCurrentMonth = MonitoringHelper.GetFirstDayOfTheMonth(roundedDate);
        var startNextMonth = startCurrentMonth.AddMonths(1);
        var endNextMonth = startNextMonth.AddMonths(1);

        var startCurrentWeek = MonitoringHelper.GetFirstDayOfTheWeek(roundedDate);
        var endCurrentWeek = startCurrentWeek.AddDays(7);
        var endNextWeek = endCurrentWeek.AddDays(7);

        var valuesPerYear = (data.Where(d => d.Key >= startCurrentYear && d.Key < endCurrentYear)
                .Select(d => d.Value)).Sum().Round(1);

        var valuesPerMonth = (data.Where(d => d.Key >= startCurrentMonth && d.Key < startNextMonth)
                .Select(d => d.Value)).Sum().Round(1);

        // Next month runs from the first day of next month up to the first day of the month after
        // it.
        var valuesPerNextMonth = (data.Where(d => d.Key >= startNextMonth && d.Key < endNextMonth)
            .Select(d => d.Value)).Sum().Round(1);

        var valuesPerCurrentWeek = (data.Where(d => d.Key >= startCurrentWeek && d.Key < endCurrentWeek)
            .Select(d => d.Value)).Sum().Round(1);

        // Next week starts where the current week ends, covering days 7 to 13 after the week
        // start.
        var valuesPerNextWeek = (data.Where(d => d.Key >= endCurrentWeek && d.Key < endNextWeek)
            .Select(d => d.Value)).Sum().Round(1);

        return new Dictionary<string, double>()
        {
            { GeneralResources.Year, valuesPerYear },
            { GeneralResources.CurrentMonth, valuesPerMonth },
            { GeneralResources.CurrentWeek, valuesPerCurrentWeek },
            { GeneralResources.NextWeek, valuesPerNextWeek },
            { GeneralResources.NextMonth, valuesPerNextMonth }
        };
    }

    /// <summary>
    /// Uses the same windows as the length version but counts entries and ignores their values; the
    /// counts are stored as doubles. Example: four operations in the year window, two of them in
    /// the current week, give Year 4 and CurrentWeek 2.
    /// </summary>
    private static Dictionary<string, double> GetValuesPerPeriodByArea(IEnumerable<KeyValuePair<DateTime?, double>> data, IIndicatorComputeContext context)
    {

        DateTime roundedDate = context.EndTime.RoundDate(TimeSpan.FromDays(1));
        var startCurrentYear = MonitoringHelper.GetCurrentYear(roundedDate);
        var endCurrentYear = startCurrentYear.AddYears(1);

        var startCurrentMonth = MonitoringHelper.GetFirstDayOfTheMonth(roundedDate);
        var startNextMonth = startCurrentMonth.AddMonths(1);
        var endNextMonth = startNextMonth.AddMonths(1);

        var startCurrentWeek = MonitoringHelper.GetFirstDayOfTheWeek(roundedDate);
        var endCurrentWeek = startCurrentWeek.AddDays(7);
        var endNextWeek = endCurrentWeek.AddDays(7);

        var valuesPerYear = data.Count(d => d.Key >= startCurrentYear && d.Key < endCurrentYear);
        var valuesPerMonth = data.Count(d => d.Key >= startCurrentMonth && d.Key < startNextMonth);
        var valuesPerNextMonth = data.Count(d => d.Key >= startNextMonth && d.Key < endNextMonth);
        var valuesPerCurrentWeek = data.Count(d => d.Key >= startCurrentWeek && d.Key < endCurrentWeek);
        var valuesPerNextWeek = data.Count(d => d.Key >= endCurrentWeek && d.Key < endNextWeek);

        return new Dictionary<string, double>()
        {
            { GeneralResources.Year, valuesPerYear },
            { GeneralResources.CurrentMonth, valuesPerMonth },
            { GeneralResources.CurrentWeek, valuesPerCurrentWeek },
            { GeneralResources.NextWeek, valuesPerNextWeek },
            { GeneralResources.NextMonth, valuesPerNextMonth }
        };
    }

    /// <summary>
    /// Compares finished cleaning operations on the area's inlets with the number of those inlets,
    /// over the year's done-date window.
    /// </summary>
    internal static async Task<IEnumerable<DoubleNamedValue>> ComputeCleanedInletsRatio(IArea instance, IIndicatorComputeContext context)
    {
        return await Task.Run(() =>
        {
            DateTime fromDate = MonitoringHelper.GetCurrentYear(context.EndTime);
            DateTime toDate = fromDate.AddYears(1);
            var polygons = OperationIndicatorHelper.GetPolygonsByArea(instance, context);
            var criteria = OperationIndicatorHelper.CreateElementCriteria(instance, context);
            criteria.ElementType = ElementType.Inlets;

            // Inlets are the elements returned by element criteria scoped to the area with
            // ElementType set to Inlets.
            Element[] inlets = context.GetElements(criteria);
            var numberOfInlets = inlets.Length;

            OperationCriteria operationCriteria = OperationIndicatorHelper.CreateOperationCriteria(
                instance,
                context,
                TaskType.Cleaning);

            operationCriteria.FromDoneDate = fromDate;
            operationCriteria.ToDoneDate = toDate;
            // Only operations with status Finished count.
            operationCriteria.Status = "Finished";


            var operations = context.GetOperations(operationCriteria);
            // An operation counts when its ElementId equals some inlet's ExternalId. Operations
            // are counted, not distinct inlets: with 4 inlets, one cleaned twice and one once, the
            // count is 3 and the ratio 0.75, and repeated cleanings can push the ratio above 1.
            var cleaningOperations = operations.Where(op => inlets.Any(e => e.ExternalId == op.ElementId)).Count();

            // With no inlets the ratio is 0 instead of a division by zero. The double cast keeps
            // the division from being an integer division.
            return new List<DoubleNamedValue>
            {
                new DoubleNamedValue(OperationResources.TotalNumberOfInlets, numberOfInlets),
                new DoubleNamedValue(OperationResources.CleanedInletsRatio,  numberOfInlets == 0 ? 0 : (double)cleaningOperations / numberOfInlets)
            };
        });
    }

    /// <summary>
    /// Summarises actuator works for the year: done works by category, planned preventive works,
    /// and the ratio of corrective to preventive done works.
    /// </summary>
    internal static async Task<IEnumerable<DoubleNamedValue>> ComputeActuatorsForThisYearOperations(
        IArea instance, IIndicatorComputeContext context)
    {
        return await Task.Run(() =>
        {
            DateTime fromDate = MonitoringHelper.GetCurrentYear(context.EndTime);
            DateTime toDate = fromDate.AddYears(1);


            // Done works are fetched by done date with no status filter, unlike the Finished-only
            // counts elsewhere in this class.
            OperationCriteria operationCriteria = OperationIndicatorHelper.CreateOperationCriteria(instance, context, onlyActuators: true);

            operationCriteria.FromDoneDate = fromDate;
            operationCriteria.ToDoneDate = toDate;

            Influx.Operation.Operation[] operations = context.GetOperations(operationCriteria);
            // The total counts every category, so it can exceed preventive plus corrective when
            // works of other categories exist.
            var numberOfTotalOperations = operations.Length;
            var numberOfPreventiveOperations = operations.Count(w => w.InspectionCategory == InspectionCategory.Preventive);
            var numberOfCorrectiveOperations = operations.Count(w => w.InspectionCategory == InspectionCategory.Corrective);

            // A second criteria object keeps the planning-date filter apart from the done-date
            // query above. It selects preventive works by planning date.
            OperationCriteria operationPlannedCriteria = OperationIndicatorHelper.CreateOperationCriteria(instance, context, onlyActuators: true);
            operationPlannedCriteria.InspectionCategory = InspectionCategory.Preventive;
            operationPlannedCriteria.FromPlanningDate = fromDate;
            operationPlannedCriteria.ToPlaningDate = toDate;

            Influx.Operation.Operation[] plannedPreventiveOperations = context.GetOperations(operationPlannedCriteria);

            var numberOfPreventivePlannedOperations = plannedPreventiveOperations.Count();

            // Example: 6 corrective and 4 preventive done works give a ratio of 1.5. With no
            // preventive done works, the ratio is 0.
            return new List<DoubleNamedValue>
            {
                new DoubleNamedValue(OperationResources.PreventiveWorksPlanned,  numberOfPreventivePlannedOperations),
                new DoubleNamedValue(OperationResources.PreventiveWorksDone,  numberOfPreventiveOperations),
                new DoubleNamedValue(OperationResources.CorrectiveWorksDone,  numberOfCorrectiveOperations),
                new DoubleNamedValue(OperationResources.TotalWorksDone,  numberOfTotalOperations),
                new DoubleNamedValue(OperationResources.CorrectivePreventiveRatio,  numberOfPreventiveOperations == 0 ? 0 : (double)numberOfCorrectiveOperations / numberOfPreventiveOperations)
            };
        });
    }

    /// <summary>
    /// Writes the done-date window into the criteria passed in, overwriting any range already
    /// there. Each caller therefore builds a fresh criteria object per call.
    /// </summary>
    internal static async Task<IEnumerable<DataSample<double>>> ComputeNumberOfOperationsThisYear(
        IArea instance,
        IIndicatorComputeContext context,
        OperationCriteria criteria)
    {
        return await Task.Run(() =>
        {
            // The window starts at GetBillingDayOfTheYear for one minute before the end time. This
            // moves an end time lying exactly on a boundary to the instant before it. The 1 is
            // passed as given.
            DateTime fromDate = MonitoringHelper.GetBillingDayOfTheYear(context.EndTime.AddMinutes(-1), 1);
            DateTime toDate = fromDate.AddYears(1);

            criteria.FromDoneDate = fromDate;
            criteria.ToDoneDate = toDate;

            Influx.Operation.Operation[] operations = context.GetOperations(criteria);
            // The monthly samples are labelled with the year of the window start.
            return GroupMonthly(operations, fromDate);
        });
    }

    /// <summary>
    /// Always returns twelve samples, January to December, each at midnight UTC on the first of the
    /// month, with 0 for months that have no operations.
    /// </summary>
    internal static IEnumerable<DataSample<double>> GroupMonthly(Influx.Operation.Operation[] operations, DateTime initialYearDate)
    {
        // Grouping uses only the month of op.Date. If the window does not start in January, an
        // operation in March of the next calendar year is labelled March of initialYearDate's
        // year.
        var totalPerMonth = from op in operations
                            group op by op.Date.Month into g
                            select new DataSample<double>(new DateTime(initialYearDate.Year, g.Key, 1, 0, 0, 0, DateTimeKind.Utc), g.Count());

        var allMonths = new List<DataSample<double>>();
        for (int i = 1; i <= 12; i++)
        {
            // totalPerMonth is a deferred query, so each FirstOrDefault groups the operations
            // again, once for every month.
            var currentMonth = totalPerMonth.FirstOrDefault(d => d.Time.Month == i);
            allMonths.Add(currentMonth ?? new DataSample<double>(new DateTime(initialYearDate.Year, i, 1, 0, 0, 0, DateTimeKind.Utc), 0));
        }

        return allMonths;
    }

    /// <summary>
    /// Counts finished operations in the done-date window, narrowed to a task type when one is
    /// given. This supplies the counts for ComputeDoneThisYearOperations.
    /// </summary>
    private static int ComputeNumberOfDoneOperationsByArea(IArea instance, IIndicatorComputeContext context, DateTime fromDate, DateTime toDate, TaskType? operationType = null)
    {
        OperationCriteria operationCriteria = OperationIndicatorHelper.CreateOperationCriteria(instance, context, operationType);
        operationCriteria.FromDoneDate = fromDate;
        operationCriteria.ToDoneDate = toDate;
        operationCriteria.Status = "Finished";

        return context.GetOperations(operationCriteria).Length;
    }

    /* Statics */
    public static readonly string LengthOfOperationsDoneThisYearName = "LengthOfOperationsPlannedThisYear";
    /// <summary>
    /// These are indicator name strings. Being static readonly rather than const, they are read at
    /// run time instead of being compiled into other assemblies that use them.
    /// </summary>
    public static readonly string NetworkLengthStatsName = "NetworkLengthStats";
    public static readonly string NumberOfActuatorCorrectiveOperationsThisYearName = "NumberOfActuatorCorrectiveOperationsThisYear";
    public static readonly string NumberOfActuatorOtherOperationsThisYearName = "NumberOfActuatorOtherOperationsThisYear";
    public static readonly string NumberOfActuatorPreventiveOperationsThisYearName = "NumberOfActuatorPreventiveOperationsThisYear";
    public static readonly string NumberOfCleaningOperationsThisYearName = "NumberOfCleaningOperationsThisYear";
    public static readonly string NumberOfInspectionOperationsThisYearName = "NumberOfInspectionOperationsThisYear";
    public static readonly string NumberOfNetworkCorrectiveOperationsThisYearName = "NumberOfNetworkCorrectiveOperationsThisYear";
    public static readonly string NumberOfNetworkOtherOperationsThisYearName = "NumberOfNetworkOtherOperationsThisYear";
    public static readonly string NumberOfNetworkPreventiveOperationsThisYearName = "NumberOfNetworkPreventiveOperationsThisYear";
    /// <summary>
    /// The value reads Planned while the field name reads Done. Code reading this field receives
    /// the value exactly as written.
    /// </summary>
    public static readonly string NumberOfOperationsDoneThisYearName = "NumberOfOperationsPlannedThisYear";
    public static readonly string NumberOfOtherOperationsThisYearName = "NumberOfOtherOperationsThisYear";
    public static readonly string OperationLengthBySubareasName = "OperationLenghtBySubareas";
    public static readonly string OthersName = "Others";
    public static readonly string OthersLengthName = "OthersLength";
    public static readonly string InterventionOtherName = "InterventionOther";

    /// <summary>
    /// Names for the cleaned-inlets and actuator indicators computed above.
    /// </summary>
    public static readonly string CleanedInletsStatsName = "CleanedInletsStats";
    public static readonly string ActuatorsName = "Actuators";
}
