/*
 * Describes an abstract structure entity with a required code of at most 12 characters, a list of
 * measuring points and a list of wastes. The code and the waste list are persisted directly, while
 * measuring points are kept in a private entity collection serialized under the name
 * MeasuringPoints and read through the MeasuringPoints property. Two validation overrides add
 * checks after the base ones: one caps the name at 60 characters, the other requires each
 * measuring point to carry Sandre properties with a name and a code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Monitoring.Sandre
{
	/// <summary>
	/// Structure
	/// </summary>
	[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
	[LocalizableDisplayName(typeof(SandreResource), "Structure")]
	public abstract class Structure : InfluxEntity
	{
		/// <summary>
		/// Initialize a new instance of the <see cref="Structure"/> class.
		/// </summary>
		public Structure()
		{
			MeasuringPointsCollection = new EntityCollection<InfluxEntity>();
			WasteCollection = new List<SandreWaste>();
		}

		/// <summary>
		/// Gets or sets the code of the structure
		/// </summary>
		[DataMember]
		[MaxLength(12)]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "StructureCode")]
		[Required]
		public string Code { get; set; }

		/// <summary>
		/// Gets the list of measuring points
		/// </summary>
		public IList<InfluxEntity> MeasuringPoints
		{
			get
			{
				// Exposes the list held by the private collection; with no setter, callers can
				// change its items but cannot replace the collection itself.
				return MeasuringPointsCollection.Collection;
			}
		}

		/// <summary>
		/// Gets or sets the list of wastes
		/// </summary>
		[DataMember]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "WasteCollection")]
		public List<SandreWaste> WasteCollection { get; set; }

		/// <summary>
		/// Gets or sets the comment
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// Gets the list of measuring point
		/// </summary>
		[DataMember(Name = "MeasuringPoints")]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "MeasuringPoints")]
		private EntityCollection<InfluxEntity> MeasuringPointsCollection { get; set; }

		/// <inheritdoc />
		protected override void OnValidate(IObjectValidationContext context)
		{
			base.OnValidate(context);
			// Null or empty names skip the check; a 61-character name adds one StringTooLong error
			// reporting the limit 60, while exactly 60 passes.
			if (!String.IsNullOrEmpty(Name))
			{
				if (Name.Length > 60)
				{
					context.AddError(new ObjectValidationError(ObjectValidationErrorType.Content, StringHelper.FormatInvariantCulture(SandreResource.StringTooLong, SandreResource.Name, 60)));
				}
			}
		}

		/// <inheritdoc />
		protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
		{
			base.OnValidate(context);
			// Errors accumulate rather than stopping at the first: a point lacking both name and
			// code adds two errors, and a point with no Sandre properties adds one and skips the
			// name and code checks.
			foreach (var item in MeasuringPoints)
			{
				var sandreProperties = item.GetAttachedProperty<SandreProperties>();
				if (sandreProperties == null)
				{
					context.AddError(new ObjectValidationError(ObjectValidationErrorType.Content, StringHelper.FormatCurrentCulture(SandreResource.EntityMissingSandreProperty, item.Name)));
				}
				else
				{
					if (string.IsNullOrWhiteSpace(sandreProperties.Name))
					{
						context.AddError(new ObjectValidationError(ObjectValidationErrorType.Content, StringHelper.FormatCurrentCulture(SandreResource.NameRequiredForMeasuringPoint, item.Name)));
					}

					if (string.IsNullOrWhiteSpace(sandreProperties.Code))
					{
						context.AddError(new ObjectValidationError(ObjectValidationErrorType.Content, StringHelper.FormatCurrentCulture(SandreResource.CodeRequiredForMeasuringPoint, item.Name)));
					}
				}
			}
		}
	}
}
