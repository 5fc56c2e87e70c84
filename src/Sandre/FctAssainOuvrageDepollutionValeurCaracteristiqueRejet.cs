namespace FendaVia.Influx.Monitoring.Sandre;

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class FctAssainOuvrageDepollutionValeurCaracteristiqueRejet
{

	private DateDebutPeriodeReference dateDebutPeriodeReferenceField;

	private DateFinPeriodeReference dateFinPeriodeReferenceField;

	private PeriodeCalculValeurCaracteristique periodeCalculField;

	private FctAssainOuvrageDepollutionValeurCaracteristiqueRejetParametre parametreField;

	private FctAssainOuvrageDepollutionValeurCaracteristiqueRejetSupport supportField;

	private FctAssainOuvrageDepollutionValeurCaracteristiqueRejetDestination destinationField;

	private ValeurCaracteristique valeurCaracteristiqueField;

	private FctAssainOuvrageDepollutionValeurCaracteristiqueRejetUniteMesure uniteMesureField;

	private ComValeurCaracteristique comValeurCaracteristiqueField;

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

	public PeriodeCalculValeurCaracteristique PeriodeCalcul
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

	public FctAssainOuvrageDepollutionValeurCaracteristiqueRejetParametre Parametre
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

	public FctAssainOuvrageDepollutionValeurCaracteristiqueRejetSupport Support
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

	public FctAssainOuvrageDepollutionValeurCaracteristiqueRejetDestination Destination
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

	public FctAssainOuvrageDepollutionValeurCaracteristiqueRejetUniteMesure UniteMesure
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
