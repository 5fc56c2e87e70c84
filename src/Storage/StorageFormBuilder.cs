/*
 * Declares form metadata for two storage setting types, allowing reading and writing of all their
 * fields and showing one property of each: the scheduler setting and the virtual storage tank
 * flag.
 */
using Lordetro.Em2s.Configuration.Services;

namespace FendaVia.Influx.Monitoring.Storage
{
	public class StorageFormBuilder : IFormMetadataBuilder
	{
		/// <summary>
		/// Configures the specified service.
		/// </summary>
		/// <param name="service">The service.</param>
		public void Configure(IFormMetadataService service)
		{
			service.ForType<AreaStorageIndicatorsSetting>(AllFieldsBehavior.Read | AllFieldsBehavior.Write).Show(e => e.InfluxScheduler);
			service.ForType<StorageIndicatorsVirtualSettings>(AllFieldsBehavior.Read | AllFieldsBehavior.Write).Show(e => e.UseVirtualStorageTankForAreaIndicators);
		}
	}
}
