/*
 * Imports a text file of pump identifiers and fills in missing dynamic-condition settings for each
 * matching pump. SynchronizeAsync first parses the file, then opens a repository on the current
 * configuration version and looks up each identifier among its pumps. For every pump found, it
 * works on a deep clone that carries PumpEventSettings. Each unset between-condition on that clone
 * gets two new model-sourced scalar time series, which are recorded as added entities on the
 * shared result builder. Only clones that gained at least one condition are reported as updated
 * entities.
 */
namespace FendaVia.Influx.Monitoring.Events;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.Serialization;

using Em2s.Configuration;
using Em2s.Metadata;
using Lordetro.Em2s.Configuration.Services;
using Influx.Client;
using Influx.Entities;
using Influx.Monitoring;
using Influx.TimeSeries;
using Em2s;
using Em2s.TimeSeries;

/// <summary>
/// Event dynamic condition import using asset syncronization
/// </summary>
[LocalizableDisplayName(typeof(EventsResourcesUI), nameof(EventsResourcesUI.PumpEventDynamicConditionImport))]
[DataContract(Namespace = "http://schemas.fendavia.example/influx/1.0.0/monitoring")]
public class PumpEventDynamicConditionImport : InfluxEntity, IAssetSynchronizationEntity
{
	public bool RequiresInput => true;

	public Task<AssetProviderSynchronizationResult> SynchronizeAsync(AssetConnectorContext context)
	{
		// Parsing runs before the repository is opened, so a malformed line throws FormatException
		// and nothing is built.
		var pumpIds = ParseFileContent(context.AssetConnectorFileContent);

		List<Pump> updatedEntities = new();

		var builder = AssetProviderSynchronizationResultBuilder.Create();

		var repositoriesFactory = this.ServiceProvider.GetService<IConfigurationRepositoriesFactory>();
		var modelMetadata = ServiceProvider.GetService<IModelMetadata>();

		using (var repository = repositoriesFactory.CreateConfigurationRepositoryFromCurrentVersion())
		{
			var pumps = repository.GetEntities<Pump>(modelMetadata);

			foreach (var assetId in pumpIds)
			{
				// Identifiers with no matching pump are skipped without error; SingleOrDefault
				// throws if two pumps share an identifier.
				var pump = pumps.SingleOrDefault(p => (p.Id == assetId));

				if (pump != null)
				{
					// Changes go to the clone, so the pump held by the repository stays as it was
					// read.
					var updatedEntity = pump.DeepCloneByPreservingReferences();

					var pumpEventSettings = updatedEntity.GetAttachedProperty<PumpEventSettings>();

					if (pumpEventSettings != null)
					{
						// The same builder is passed down so the new time series land in the same
						// synchronization result as the updated pumps.
						bool hasChildEntityChanged = CreatePumpSettingsDynamicCondition(repository, modelMetadata, updatedEntity, pumpEventSettings, builder);

						if (hasChildEntityChanged)
						{
							updatedEntities.Add(updatedEntity);
						}
					}
				}
			}
		}

		// No awaiting happens; the finished result is wrapped in an already completed task.
		return Task.FromResult(builder.WithUpdatedEntities(updatedEntities).Build());
	}

	/// <summary>
	/// Each of the three settings is created only when it is null, and existing conditions are
	/// kept. The return value is true if any was created. For example, a pump with NominalFlowRange
	/// set but the other two null gets four new series and returns true.
	/// </summary>
	private bool CreatePumpSettingsDynamicCondition(IConfigurationRepository repository,
													   IModelMetadata modelMetadata,
													   Pump pump,
													   PumpEventSettings pumpEventSettings,
													   AssetProviderSynchronizationResultBuilder builder)
	{
		bool hasChildEntityChanged = false;

		var standardQuantities = repository.GetEntities<StandardQuantity>(modelMetadata);

		if (pumpEventSettings.NominalFlowRange == null)
		{
			// The quantity can be null if the repository holds no standard quantity of that type,
			// and the series are then created without one.
			var flowRateStandardQuantity = GetStandardQuantity(standardQuantities,
															   StandardQuantities.FlowRate);

			pumpEventSettings.NominalFlowRange = new PumpEventDynamicConditionBetween()
			{
				MinimumTimeSeries = BuildNewTimeSeries(pump,
													   EventsResourcesUI.NominalFlowRangeMinimumTimeSeries,
													   flowRateStandardQuantity,
													   builder),
				MaximumTimeSeries = BuildNewTimeSeries(pump,
													   EventsResourcesUI.NominalFlowRangeMaximumTimeSeries,
													   flowRateStandardQuantity,
													   builder),
			};

			hasChildEntityChanged = true;
		}

		if (pumpEventSettings.ExpectedDailyFunctioningTimeInHours == null)
		{
			var daysStandardQuantity = GetStandardQuantity(standardQuantities,
														   StandardQuantities.ExtendedDayCount);
			pumpEventSettings.ExpectedDailyFunctioningTimeInHours = new PumpEventDynamicConditionBetween()
			{
				MinimumTimeSeries = BuildNewTimeSeries(pump,
													   EventsResourcesUI.ExpectedDailyFunctioningTimeInHoursMinimumTimeSeries,
													   daysStandardQuantity,
													   builder),
				MaximumTimeSeries = BuildNewTimeSeries(pump,
													   EventsResourcesUI.ExpectedDailyFunctioningTimeInHoursMaximumTimeSeries,
													   daysStandardQuantity,
													   builder),
			};

			hasChildEntityChanged = true;
		}

		// Start-time bounds are created without a quantity.
		if (pumpEventSettings.ExpectedDailyStart == null)
		{
			pumpEventSettings.ExpectedDailyStart = new PumpEventDynamicConditionBetween()
			{
				MinimumTimeSeries = BuildNewTimeSeries(pump,
													   EventsResourcesUI.ExpectedDailyStartMinimumTimeSeries,
													   quantity: null,
													   builder),
				MaximumTimeSeries = BuildNewTimeSeries(pump,
													   EventsResourcesUI.ExpectedDailyStartMaximumTimeSeries,
													   quantity: null,
													   builder),
			};

			hasChildEntityChanged = true;
		}

		return hasChildEntityChanged;
	}

	internal static IList<Guid> ParseFileContent(byte[] fileContent)
	{
		var fileAsString = Encoding.UTF8.GetString(fileContent);
		var lines = fileAsString.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

		var result = new List<Guid>();

		for (int index = 0; index < lines.Length; index++)
		{
			var line = lines[index];
			Guid pumpId;

			if (Guid.TryParse(line, out pumpId))
			{
				result.Add(pumpId);
			}
			else
			{
				throw new FormatException($"Unable to parse GUID on line {index + 1}: '{line}'");
			}
		}

		return result;
	}

	/// <summary>
	/// The series is registered on the builder before it is returned, so the condition and the
	/// added entity are the same instance.
	/// </summary>
	private static ScalarTimeSeries BuildNewTimeSeries(Pump pump,
													   string name,
													   StandardQuantity quantity,
													   AssetProviderSynchronizationResultBuilder builder)
	{
		var timeSeries = new ScalarTimeSeries()
		{
			Parent = pump,
			Name = name,
			Source = new ModelScalarDataSource(),
			Quantity = quantity,
		};

		builder.WithAddedEntity(timeSeries);

		return timeSeries;
	}

	private static StandardQuantity GetStandardQuantity(IEnumerable<StandardQuantity> quantities, StandardQuantities standardQuantitiesEnum)
	{
		// Matches the quantity's Type string against the enum member name; returns null when none
		// match and throws when several do.
		return quantities.SingleOrDefault(quantity => (quantity.Type == standardQuantitiesEnum.ToString()));
	}
}
