/*
 * Describes a subcontractor entity persisted in configuration, identified by a required code of at
 * most 17 characters and holding service, contact and postal address fields. Each text field's
 * length limit comes from its MaxLength attribute, while the inherited name is checked in the
 * validation override, which caps it at 115 characters after the base checks run.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Monitoring.Sandre
{
	[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
	[LocalizableDisplayName(typeof(SandreResource), "SubContractor")]
	public class SubContractor : InfluxEntity
	{
		/// <inheritdoc />
		[Required]
		[DataMember]
		[MaxLength(17)]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "SiretCode")]
		public string Code { get; set; }

		[DataMember]
		[MaxLength(115)]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "Service")]
		public string Service { get; set; }

		[DataMember]
		[MaxLength(35)]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "ContactName")]
		public string ContactName { get; set; }

		/// <summary>
		/// Unlike the other text fields here, the contact mail carries no length limit.
		/// </summary>
		[DataMember]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "ContactMail")]
		public string ContactMail { get; set; }

		[DataMember]
		[MaxLength(24)]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "Building")]
		public string Building { get; set; }

		[DataMember]
		[MaxLength(35)]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "PostDetail")]
		public string PostDetail { get; set; }

		[DataMember]
		[MaxLength(35)]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "Street")]
		public string Street { get; set; }

		[DataMember]
		[MaxLength(35)]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "City")]
		public string City { get; set; }

		[DataMember]
		[MaxLength(35)]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "Locality")]
		public string Locality { get; set; }

		/// <inheritdoc />
		protected override void OnValidate(IObjectValidationContext context)
		{
			base.OnValidate(context);
			if (!String.IsNullOrEmpty(Name))
			{
				// Only non-empty names are measured; a 116-character name adds one StringTooLong
				// error reporting the limit 115, and exactly 115 passes.
				if (Name.Length > 115)
				{
					context.AddError(new ObjectValidationError(ObjectValidationErrorType.Content, StringHelper.FormatInvariantCulture(SandreResource.StringTooLong, SandreResource.Name, 115)));
				}
			}
		}
	}
}
