/*
 * During configuration, makes sure every CollectionSystemBase entity carries two attached volume
 * series, one for the dynamic stored volume and one for the maximum stored volume. Configure first
 * looks up the standard volume quantity and stops when it is missing. It then hands the areas to
 * the private helper, which gets or creates each series by tag and fills in the model source and
 * quantity through the IfNotConfigured calls.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.UnitsOfMeasure;
using FendaVia.Influx.AutoConfigurators;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;
using TimeSeries = FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Storage
{
    /// <summary>
    /// Auto-configures the stored volume attached series of the areas of the Monitoring Module.
    /// </summary>
    public sealed class AreaEntityAutoConfigurator : IConfigurationVersionAutoConfigurator
    {
        #region --- Fields ---

         /// <summary>
         /// These tags are the keys passed to GetOrCreateAttachedSeries. They are internal so other
         /// code in the assembly can name the same series.
         /// </summary>
         internal static readonly string AreaDynamicStoredVolumeTag = "AreaDynamicStoredVolume";
         internal static readonly string AreaMaxStoredVolumeTag = "AreaMaxStoredVolume";
        #endregion --- Fields ---
        #region --- Public Methods ---

        /// <inheritdoc />
        public void Configure(IAutoConfigurationVersionContext context)
        {
            var areas = context.Entities.OfType<CollectionSystemBase>();
            var volume = context.GetQuantity(StandardQuantities.Volume);
            // Without a volume quantity, no series is created for any area.
            if (volume == null)
                return;

            RegisterAttachedSeries(context, areas, volume);
            
        }


        #endregion --- Public Methods ---
        #region --- Private Methods ---
        /// <summary>
        /// Each entity is handled independently; an empty sequence registers nothing.
        /// </summary>
        private void RegisterAttachedSeries(IAutoConfigurationVersionContext context,
            IEnumerable<InfluxEntity> entities, StandardQuantity volumeQuantity)
        {
            foreach (var entity in entities)
            {
                // The chained calls act on the returned series, whether it was just created or
                // already existed.
                context.GetOrCreateAttachedSeries(entity, AreaDynamicStoredVolumeTag,
                        StorageResources.DynamicTanksVolume)
                    .AssignModelSourceIfNotConfigured()
                    .AssignStandardQuantityIfNotConfigured(volumeQuantity);
                context.GetOrCreateAttachedSeries(entity, AreaMaxStoredVolumeTag,
                        StorageResources.TanksMaximumStoredVolume)
                    .AssignModelSourceIfNotConfigured()
                    .AssignStandardQuantityIfNotConfigured(volumeQuantity);
               
            }
        }

        #endregion --- Private Methods ---
    }
}
