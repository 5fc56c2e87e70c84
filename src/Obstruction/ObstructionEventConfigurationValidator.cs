/*
 * Fails validation of a configuration version when the blockage or overload event type is absent
 * from the entity store, adding one error for each missing type.
 */
using System;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Monitoring.Obstruction
{
	public sealed class ObstructionEventConfigurationValidator : IConfigurationVersionValidator
	{
		public void Validate(IConfigurationVersionValidationContext context)
		{
			AddErrorOnMissingEvent(context, ObstructionEvent.EventTypeId, ObstructionResourcesUI.EventTypeBlockage);
			AddErrorOnMissingEvent(context, OverloadEvent.EventTypeId, ObstructionResourcesUI.EventTypeOverload );
		}

		private static void AddErrorOnMissingEvent(IConfigurationVersionValidationContext context, Guid eventTypeId, string eventTypeName)
		{
			var eventType = context.EntityStore.TryGet(eventTypeId);
			if (eventType == null)
			{
				// The message names the blockage model and the missing event type, formatted for
				// the current UI culture.
				context.AddError(StringHelper.FormatCurrentUICulture(ObstructionResourcesUI.MissingEventType, ObstructionResourcesUI.BlockageModel, eventTypeName));

			}
		}
	}
}
