/*
 * Base record holding area and type; protected setters leave assigning them to derived
 * constructors.
 */
namespace FendaVia.Influx.Monitoring.Storage
{
    internal abstract record AreaStorageIndicatorsComputeResultBase
    {
        protected AreaStorageIndicatorsComputeResultBase()
        {
        }

        public IArea Area { get; protected set; }

        public string Type { get; protected set; }
    }
}
