/*
 * Holds the name of the default operation view as a string constant; the class has no state or
 * behavior.
 */
using System.Diagnostics.CodeAnalysis;

namespace FendaVia.Influx.Monitoring.Operations
{
    /// <summary>
    /// Provides constants for view names.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated on generic code.")]
    internal class OperationView
    {
        public const string DefaultOperationView = "OperationView";
    }
}
