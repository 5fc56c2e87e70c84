using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <summary>
    /// Gets or sets an Interface for the management of Sandre.
    /// </summary>
    public interface ISandreManager
    {
        /// <summary>
        /// Gets the structure events for the given context.
        /// </summary>
        /// <param name="context">The context from which we need specific events</param>
        /// <returns>A list of StructureEvents</returns>
        StructureEvents GetStructureEvents(StructureEventsContext context);

        /// <summary>
        /// Deletes the structure event of the given event time series at the given date.
        /// </summary>
        /// <param name="eventTimeSeriesId">The identifier of the event time series</param>
        /// <param name="date">DateTime of the event</param>
        void DeleteStructureEvent(Guid eventTimeSeriesId, DateTime date);

        /// <summary>
        /// Lock a specific base time serie (account, scenariostore).
        /// </summary>
        /// <param name="request">Time serie to lock</param>
        Task LockSeriesAsync(LockSeriesUpdateRequest request, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Gets the lock information for the corresponding scenario.
        /// </summary>
        /// <param name="scenarioId">The identifier for the corresponding scenario.</param>
        /// <returns>Lock information</returns>
        Task<LockInformation> GetLockSeriesAsync(Guid scenarioId, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Creates StructureEvents from a specific context
        /// </summary>
        /// <param name="context">The context from which we need specific events</param>
        Task CreateStructureEventsAsync(CreateStructureEventContext context);

        /// <summary>
        /// Gets if the user is currently able to add structure events or not (and why).
        /// </summary>
        /// <param name="context">The context from which we need specific events</param>
        CanAddStructureEventResult CanAddStructureEvents(CanAddStructureEventContext context);

        /// <summary>
        /// Returns the measuring points of the entity with the given identifier.
        /// </summary>
        List<MeasuringPoint> GetMeasuringPoints(Guid entityId);
    }
}
