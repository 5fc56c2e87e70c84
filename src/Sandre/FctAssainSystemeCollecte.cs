namespace FendaVia.Influx.Monitoring.Sandre;

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class FctAssainSystemeCollecte
{

	private CdSystemeCollecte cdSystemeCollecteField;

	private FctAssainSystemeCollecteLbSystemeCollecte lbSystemeCollecteField;

	private FctAssainSystemeCollecteAgglomerationAssainissement agglomerationAssainissementField;

	private FctAssainSystemeCollectePointMesure[] pointMesureField;

	private FctAssainSystemeCollecteValeurCaracteristiqueRejet[] valeurCaracteristiqueRejetField;

	private FctAssainSystemeCollecteEvenOuvrageAssainissement[] evenOuvrageAssainissementField;

	private FctAssainSystemeCollecteCommentairesGlobaux[] commentairesGlobauxField;

	public CdSystemeCollecte CdSystemeCollecte
	{
		get
		{
			return this.cdSystemeCollecteField;
		}
		set
		{
			this.cdSystemeCollecteField = value;
		}
	}

	public FctAssainSystemeCollecteLbSystemeCollecte LbSystemeCollecte
	{
		get
		{
			return this.lbSystemeCollecteField;
		}
		set
		{
			this.lbSystemeCollecteField = value;
		}
	}

	public FctAssainSystemeCollecteAgglomerationAssainissement AgglomerationAssainissement
	{
		get
		{
			return this.agglomerationAssainissementField;
		}
		set
		{
			this.agglomerationAssainissementField = value;
		}
	}

	[System.Xml.Serialization.XmlElementAttribute("PointMesure")]
	public FctAssainSystemeCollectePointMesure[] PointMesure
	{
		get
		{
			return this.pointMesureField;
		}
		set
		{
			this.pointMesureField = value;
		}
	}

	[System.Xml.Serialization.XmlElementAttribute("ValeurCaracteristiqueRejet")]
	public FctAssainSystemeCollecteValeurCaracteristiqueRejet[] ValeurCaracteristiqueRejet
	{
		get
		{
			return this.valeurCaracteristiqueRejetField;
		}
		set
		{
			this.valeurCaracteristiqueRejetField = value;
		}
	}

	[System.Xml.Serialization.XmlElementAttribute("EvenOuvrageAssainissement")]
	public FctAssainSystemeCollecteEvenOuvrageAssainissement[] EvenOuvrageAssainissement
	{
		get
		{
			return this.evenOuvrageAssainissementField;
		}
		set
		{
			this.evenOuvrageAssainissementField = value;
		}
	}

	[System.Xml.Serialization.XmlElementAttribute("CommentairesGlobaux")]
	public FctAssainSystemeCollecteCommentairesGlobaux[] CommentairesGlobaux
	{
		get
		{
			return this.commentairesGlobauxField;
		}
		set
		{
			this.commentairesGlobauxField = value;
		}
	}
}
