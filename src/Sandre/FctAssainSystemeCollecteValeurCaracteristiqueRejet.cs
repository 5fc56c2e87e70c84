namespace FendaVia.Influx.Monitoring.Sandre
{
	using System.Xml.Serialization;

	/// <remarks/>
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	public class FctAssainSystemeCollecteValeurCaracteristiqueRejet
	{
		private DateDebutPeriodeReference dateDebutPeriodeReferenceField;

		private DateFinPeriodeReference dateFinPeriodeReferenceField;

		private FctAssainSystemeCollecteValeurCaracteristiqueRejetPeriodeCalcul periodeCalculField;

		private FctAssainSystemeCollecteValeurCaracteristiqueRejetParametre parametreField;

		private FctAssainSystemeCollecteValeurCaracteristiqueRejetSupport supportField;

		private FctAssainSystemeCollecteValeurCaracteristiqueRejetDestination destinationField;

		private ValeurCaracteristique valeurCaracteristiqueField;

		private FctAssainSystemeCollecteValeurCaracteristiqueRejetUniteMesure uniteMesureField;

		private ComValeurCaracteristique comValeurCaracteristiqueField;

		/// <remarks/>
		public DateDebutPeriodeReference DateDebutPeriodeReference
		{
			get
			{
				return this.dateDebutPeriodeReferenceField;
			}
			set
			{
				this.dateDebutPeriodeReferenceField = value;
			}
		}

		/// <remarks/>
		public DateFinPeriodeReference DateFinPeriodeReference
		{
			get
			{
				return this.dateFinPeriodeReferenceField;
			}
			set
			{
				this.dateFinPeriodeReferenceField = value;
			}
		}

		/// <remarks/>
		public FctAssainSystemeCollecteValeurCaracteristiqueRejetPeriodeCalcul PeriodeCalcul
		{
			get
			{
				return this.periodeCalculField;
			}
			set
			{
				this.periodeCalculField = value;
			}
		}

		/// <remarks/>
		public FctAssainSystemeCollecteValeurCaracteristiqueRejetParametre Parametre
		{
			get
			{
				return this.parametreField;
			}
			set
			{
				this.parametreField = value;
			}
		}

		/// <remarks/>
		public FctAssainSystemeCollecteValeurCaracteristiqueRejetSupport Support
		{
			get
			{
				return this.supportField;
			}
			set
			{
				this.supportField = value;
			}
		}

		/// <remarks/>
		public FctAssainSystemeCollecteValeurCaracteristiqueRejetDestination Destination
		{
			get
			{
				return this.destinationField;
			}
			set
			{
				this.destinationField = value;
			}
		}

		/// <remarks/>
		public ValeurCaracteristique ValeurCaracteristique
		{
			get
			{
				return this.valeurCaracteristiqueField;
			}
			set
			{
				this.valeurCaracteristiqueField = value;
			}
		}

		/// <remarks/>
		public FctAssainSystemeCollecteValeurCaracteristiqueRejetUniteMesure UniteMesure
		{
			get
			{
				return this.uniteMesureField;
			}
			set
			{
				this.uniteMesureField = value;
			}
		}

		/// <remarks/>
		public ComValeurCaracteristique ComValeurCaracteristique
		{
			get
			{
				return this.comValeurCaracteristiqueField;
			}
			set
			{
				this.comValeurCaracteristiqueField = value;
			}
		}
	}
}
