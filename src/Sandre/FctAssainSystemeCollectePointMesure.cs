namespace FendaVia.Influx.Monitoring.Sandre;

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class FctAssainSystemeCollectePointMesure
{

	private NumeroPointMesureOuvrage numeroPointMesureField;

	private LbPointMesureOuvrage lbPointMesureField;

	private LocGlobalePointMesureOuvrage locGlobalePointMesureField;

	private ComPointMesureOuvrage comPointMesureField;

	private FctAssainSystemeCollectePointMesurePrlvt[] prlvtField;

	private FctAssainSystemeCollectePointMesureEvenPointMesure[] evenPointMesureField;

	public NumeroPointMesureOuvrage NumeroPointMesure
	{
		get
		{
			return this.numeroPointMesureField;
		}
		set
		{
			this.numeroPointMesureField = value;
		}
	}

	public LbPointMesureOuvrage LbPointMesure
	{
		get
		{
			return this.lbPointMesureField;
		}
		set
		{
			this.lbPointMesureField = value;
		}
	}

	public LocGlobalePointMesureOuvrage LocGlobalePointMesure
	{
		get
		{
			return this.locGlobalePointMesureField;
		}
		set
		{
			this.locGlobalePointMesureField = value;
		}
	}

	public ComPointMesureOuvrage ComPointMesure
	{
		get
		{
			return this.comPointMesureField;
		}
		set
		{
			this.comPointMesureField = value;
		}
	}

	[System.Xml.Serialization.XmlElementAttribute("Prlvt")]
	public FctAssainSystemeCollectePointMesurePrlvt[] Prlvt
	{
		get
		{
			return this.prlvtField;
		}
		set
		{
			this.prlvtField = value;
		}
	}

	[System.Xml.Serialization.XmlElementAttribute("EvenPointMesure")]
	public FctAssainSystemeCollectePointMesureEvenPointMesure[] EvenPointMesure
	{
		get
		{
			return this.evenPointMesureField;
		}
		set
		{
			this.evenPointMesureField = value;
		}
	}
}
