namespace FendaVia.Influx.Monitoring.Sandre;

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class FctAssainSystemeCollectePointMesurePrlvt
{

	private DatePrlvtEffluent datePrlvtField;

	private HeurePrlvtEffluent heurePrlvtField;

	private DureePrlvtEffluent dureePrlvtField;

	private FctAssainSystemeCollectePointMesurePrlvtPreleveur preleveurField;

	private ConfirAna conformitePrlvtField;

	private AccreAna accrePrlvtField;

	private FctAssainSystemeCollectePointMesurePrlvtSupport supportField;

	private FctAssainSystemeCollectePointMesurePrlvtAnalyse[] analyseField;

	public DatePrlvtEffluent DatePrlvt
	{
		get
		{
			return this.datePrlvtField;
		}
		set
		{
			this.datePrlvtField = value;
		}
	}

	public HeurePrlvtEffluent HeurePrlvt
	{
		get
		{
			return this.heurePrlvtField;
		}
		set
		{
			this.heurePrlvtField = value;
		}
	}

	public DureePrlvtEffluent DureePrlvt
	{
		get
		{
			return this.dureePrlvtField;
		}
		set
		{
			this.dureePrlvtField = value;
		}
	}

	public FctAssainSystemeCollectePointMesurePrlvtPreleveur Preleveur
	{
		get
		{
			return this.preleveurField;
		}
		set
		{
			this.preleveurField = value;
		}
	}

	public ConfirAna ConformitePrlvt
	{
		get
		{
			return this.conformitePrlvtField;
		}
		set
		{
			this.conformitePrlvtField = value;
		}
	}

	public AccreAna AccrePrlvt
	{
		get
		{
			return this.accrePrlvtField;
		}
		set
		{
			this.accrePrlvtField = value;
		}
	}

	public FctAssainSystemeCollectePointMesurePrlvtSupport Support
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

	[System.Xml.Serialization.XmlElementAttribute("Analyse")]
	public FctAssainSystemeCollectePointMesurePrlvtAnalyse[] Analyse
	{
		get
		{
			return this.analyseField;
		}
		set
		{
			this.analyseField = value;
		}
	}
}
