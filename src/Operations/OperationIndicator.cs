/*
 * Holds string constants used as indicator names for operations, cleaning campaigns, inspections
 * and interventions, including their lengths, done and pending counts, and a done ratio. The class
 * only carries these constants and has no behavior.
 */
using System.Diagnostics.CodeAnalysis;

namespace FendaVia.Influx.Monitoring.Operations
{
    /// <summary>
    /// Provides constants for indicator names.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "EM2S models are too big.")]
    public class OperationIndicator
    {
        /// <summary>
        /// nameof yields the identifier text, so each such constant's value equals its own name
        /// (Operation is "Operation"); renaming a constant therefore also changes the name it
        /// supplies.
        /// </summary>
        public const string Operation = nameof(Operation);
        public const string OperationLength = nameof(OperationLength);
        public const string CleaningCampaign = nameof(CleaningCampaign);
        public const string CleaningCampaignLength = nameof(CleaningCampaignLength);
        public const string Inspection = nameof(Inspection);
        /// <summary>
        /// This value is a literal rather than nameof, so its text does not follow the constant's
        /// name; any code that matches indicator names must use this exact string.
        /// </summary>
        public const string InspectionLength = "InspectionnLength";
        public const string OperationsDone = nameof(OperationsDone);
        public const string OperationsPending = nameof(OperationsPending);
        public const string CleaningCampaignsDone = nameof(CleaningCampaignsDone);
        public const string MaintenanceDone = nameof(MaintenanceDone);
        public const string OthersDone = nameof(OthersDone);
        public const string InspectionsDone = nameof(InspectionsDone);
        public const string CleaningCampaignsPending = nameof(CleaningCampaignsPending);
        public const string MaintenancePending = nameof(MaintenancePending);
        public const string OthersPending = nameof(OthersPending);
        public const string InspectionsPending = nameof(InspectionsPending);
        public const string OperationsDoneRatio = nameof(OperationsDoneRatio);

        // Intervention
        public const string Intervention = nameof(Intervention);
        public const string InterventionInspection = nameof(InterventionInspection);
        public const string InterventionCleaningCampaign = nameof(InterventionCleaningCampaign);
    }
}
