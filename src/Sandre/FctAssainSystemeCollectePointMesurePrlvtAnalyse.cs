namespace FendaVia.Influx.Monitoring.Sandre;

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class FctAssainSystemeCollectePointMesurePrlvtAnalyse
{

	private System.DateTime dateReceptionEchantillonField;

	private bool dateReceptionEchantillonFieldSpecified;

	private System.DateTime heureReceptionEchantillonField;

	private bool heureReceptionEchantillonFieldSpecified;

	private DateAnalyse dateAnalyseField;

	private HeureAnalyse heureAnalyseField;

	private RsAnalyse rsAnalyseField;

	private FctAssainSystemeCollectePointMesurePrlvtAnalyseCdRemAnalyse cdRemAnalyseField;

	private InSituAnalyse inSituAnalyseField;

	private StatutRsAnalyse statutRsAnalyseField;

	private QualRsAnalyse qualRsAnalyseField;

	private FctAssainSystemeCollectePointMesurePrlvtAnalyseFractionAnalysee fractionAnalyseeField;

	private FctAssainSystemeCollectePointMesurePrlvtAnalyseMethodeAna methodeAnaField;

	private FctAssainSystemeCollectePointMesurePrlvtAnalyseParametre parametreField;

	private FctAssainSystemeCollectePointMesurePrlvtAnalyseUniteMesure uniteMesureField;

	private FctAssainSystemeCollectePointMesurePrlvtAnalyseLaboratoire laboratoireField;

	private FctAssainSystemeCollectePointMesurePrlvtAnalyseProducteur producteurField;

	private FinaliteAnalyse finaliteAnalyseField;

	private LDAna lDAnaField;

	private LQAna lQAnaField;

	private LSAna lSAnaField;

	private AccreAna accreAnaField;

	private FctAssainSystemeCollectePointMesurePrlvtAnalyseAgreAna agreAnaField;

	private bool agreAnaFieldSpecified;

	private IncertAna incertAnaField;

	private ComAnalyse comAnaField;

	[System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
	public System.DateTime DateReceptionEchantillon
	{
		get
		{
			return this.dateReceptionEchantillonField;
		}
		set
		{
			this.dateReceptionEchantillonField = value;
		}
	}

	[System.Xml.Serialization.XmlIgnoreAttribute()]
	public bool DateReceptionEchantillonSpecified
	{
		get
		{
			return this.dateReceptionEchantillonFieldSpecified;
		}
		set
		{
			this.dateReceptionEchantillonFieldSpecified = value;
		}
	}

	[System.Xml.Serialization.XmlElementAttribute(DataType = "time")]
	public System.DateTime HeureReceptionEchantillon
	{
		get
		{
			return this.heureReceptionEchantillonField;
		}
		set
		{
			this.heureReceptionEchantillonField = value;
		}
	}

	[System.Xml.Serialization.XmlIgnoreAttribute()]
	public bool HeureReceptionEchantillonSpecified
	{
		get
		{
			return this.heureReceptionEchantillonFieldSpecified;
		}
		set
		{
			this.heureReceptionEchantillonFieldSpecified = value;
		}
	}

	public DateAnalyse DateAnalyse
	{
		get
		{
			return this.dateAnalyseField;
		}
		set
		{
			this.dateAnalyseField = value;
		}
	}

	public HeureAnalyse HeureAnalyse
	{
		get
		{
			return this.heureAnalyseField;
		}
		set
		{
			this.heureAnalyseField = value;
		}
	}

	public RsAnalyse RsAnalyse
	{
		get
		{
			return this.rsAnalyseField;
		}
		set
		{
			this.rsAnalyseField = value;
		}
	}

	public FctAssainSystemeCollectePointMesurePrlvtAnalyseCdRemAnalyse CdRemAnalyse
	{
		get
		{
			return this.cdRemAnalyseField;
		}
		set
		{
			this.cdRemAnalyseField = value;
		}
	}

	public InSituAnalyse InSituAnalyse
	{
		get
		{
			return this.inSituAnalyseField;
		}
		set
		{
			this.inSituAnalyseField = value;
		}
	}

	public StatutRsAnalyse StatutRsAnalyse
	{
		get
		{
			return this.statutRsAnalyseField;
		}
		set
		{
			this.statutRsAnalyseField = value;
		}
	}

	public QualRsAnalyse QualRsAnalyse
	{
		get
		{
			return this.qualRsAnalyseField;
		}
		set
		{
			this.qualRsAnalyseField = value;
		}
	}

	public FctAssainSystemeCollectePointMesurePrlvtAnalyseFractionAnalysee FractionAnalysee
	{
		get
		{
			return this.fractionAnalyseeField;
		}
		set
		{
			this.fractionAnalyseeField = value;
		}
	}

	public FctAssainSystemeCollectePointMesurePrlvtAnalyseMethodeAna MethodeAna
	{
		get
		{
			return this.methodeAnaField;
		}
		set
		{
			this.methodeAnaField = value;
		}
	}

	public FctAssainSystemeCollectePointMesurePrlvtAnalyseParametre Parametre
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

	public FctAssainSystemeCollectePointMesurePrlvtAnalyseUniteMesure UniteMesure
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

	public FctAssainSystemeCollectePointMesurePrlvtAnalyseLaboratoire Laboratoire
	{
		get
		{
			return this.laboratoireField;
		}
		set
		{
			this.laboratoireField = value;
		}
	}

	public FctAssainSystemeCollectePointMesurePrlvtAnalyseProducteur Producteur
	{
		get
		{
			return this.producteurField;
		}
		set
		{
			this.producteurField = value;
		}
	}

	public FinaliteAnalyse FinaliteAnalyse
	{
		get
		{
			return this.finaliteAnalyseField;
		}
		set
		{
			this.finaliteAnalyseField = value;
		}
	}

	public LDAna LDAna
	{
		get
		{
			return this.lDAnaField;
		}
		set
		{
			this.lDAnaField = value;
		}
	}

	public LQAna LQAna
	{
		get
		{
			return this.lQAnaField;
		}
		set
		{
			this.lQAnaField = value;
		}
	}

	public LSAna LSAna
	{
		get
		{
			return this.lSAnaField;
		}
		set
		{
			this.lSAnaField = value;
		}
	}

	public AccreAna AccreAna
	{
		get
		{
			return this.accreAnaField;
		}
		set
		{
			this.accreAnaField = value;
		}
	}

	public FctAssainSystemeCollectePointMesurePrlvtAnalyseAgreAna AgreAna
	{
		get
		{
			return this.agreAnaField;
		}
		set
		{
			this.agreAnaField = value;
		}
	}

	[System.Xml.Serialization.XmlIgnoreAttribute()]
	public bool AgreAnaSpecified
	{
		get
		{
			return this.agreAnaFieldSpecified;
		}
		set
		{
			this.agreAnaFieldSpecified = value;
		}
	}

	public IncertAna IncertAna
	{
		get
		{
			return this.incertAnaField;
		}
		set
		{
			this.incertAnaField = value;
		}
	}

	public ComAnalyse ComAna
	{
		get
		{
			return this.comAnaField;
		}
		set
		{
			this.comAnaField = value;
		}
	}
}
