/*
 * Declares how the blockage model's properties appear in the configuration form. The enable switch
 * stands alone at the top. It is followed by an inputs group with the level meter, the pipe
 * diameter and three ratios, then by a group for the dry-weather profile parameters.
 */
using Lordetro.Em2s.Configuration.Services;
using FendaVia.Em2s;
using FendaVia.Influx;
using FendaVia.Influx.Monitoring;

namespace FendaVia.Influx.Monitoring.Obstruction
{
  /// <summary>
  /// Définit les métadonnées associées aux propriétés des types des modèles
  /// </summary>
  public class ObstructionConfigurationFormBuilder : IFormMetadataBuilder
  {
    /// <summary>
    /// Initializes the specified metadata service.
    /// </summary>
    /// <param name="metadataService">The metadata service.</param>
    public void Configure(IFormMetadataService metadataService)
    {
      ValidationHelper.IsNotNull(metadataService);

      // The Show calls are chained, so a property belongs to the group opened by the nearest
      // BeginGroup before it and closed by the next EndGroup.
      var obstructionMetadata = metadataService.ForType<Obstruction.ObstructionModel>();
      obstructionMetadata
        .Show(e => e.Enable)
        .BeginGroup(MonitoringResources.Inputs)
        .Show(e => e.LevelMeter)
        .Show(e => e.PipeDiameter)
        .Show(e => e.DryWeatherMaxLevelRatio)
        .Show(e => e.WetWeatherMaxLevelRatio)
        .Show(e => e.LoadingMaxRatio)
        .EndGroup()
        .BeginGroup(MonitoringResources.BlockageDryWeatherProfileParameters)
        .Show(e => e.HistoricComputeDepthDays)
        .Show(e => e.LevelLimits)
        .Show(e => e.MaxAllowedGap)
        .Show(e => e.Occurences)
        .EndGroup();
    }
  }
}
