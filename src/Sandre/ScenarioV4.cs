using System;
using System.Xml.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FctAssainScenarioEmetteur {

        private CdIntervenant cdIntervenantField;

        private NomIntervenant nomIntervenantField;

        private MnIntervenant mnIntervenantField;

        private BpIntervenant bpIntervenantField;

        private ImmoIntervenant immoIntervenantField;

        private RueIntervenant rueIntervenantField;

        private LieuIntervenant lieuIntervenantField;

        private VilleIntervenant villeIntervenantField;

        private FctAssainScenarioEmetteurService serviceField;

        private FctAssainScenarioEmetteurContact contactField;

        public CdIntervenant CdIntervenant {
            get {
                return this.cdIntervenantField;
            }
            set {
                this.cdIntervenantField = value;
            }
        }

        public NomIntervenant NomIntervenant {
            get {
                return this.nomIntervenantField;
            }
            set {
                this.nomIntervenantField = value;
            }
        }

        public MnIntervenant MnIntervenant {
            get {
                return this.mnIntervenantField;
            }
            set {
                this.mnIntervenantField = value;
            }
        }

        public BpIntervenant BpIntervenant {
            get {
                return this.bpIntervenantField;
            }
            set {
                this.bpIntervenantField = value;
            }
        }

        public ImmoIntervenant ImmoIntervenant {
            get {
                return this.immoIntervenantField;
            }
            set {
                this.immoIntervenantField = value;
            }
        }

        public RueIntervenant RueIntervenant {
            get {
                return this.rueIntervenantField;
            }
            set {
                this.rueIntervenantField = value;
            }
        }

        public LieuIntervenant LieuIntervenant {
            get {
                return this.lieuIntervenantField;
            }
            set {
                this.lieuIntervenantField = value;
            }
        }

        public VilleIntervenant VilleIntervenant {
            get {
                return this.villeIntervenantField;
            }
            set {
                this.villeIntervenantField = value;
            }
        }

        public FctAssainScenarioEmetteurService Service {
            get {
                return this.serviceField;
            }
            set {
                this.serviceField = value;
            }
        }

        public FctAssainScenarioEmetteurContact Contact {
            get {
                return this.contactField;
            }
            set {
                this.contactField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FctAssainScenarioDestinataire {

        private CdIntervenant cdIntervenantField;

        private NomIntervenant nomIntervenantField;

        private MnIntervenant mnIntervenantField;

        private BpIntervenant bpIntervenantField;

        private ImmoIntervenant immoIntervenantField;

        private RueIntervenant rueIntervenantField;

        private LieuIntervenant lieuIntervenantField;

        private VilleIntervenant villeIntervenantField;

        private FctAssainScenarioDestinataireService serviceField;

        private FctAssainScenarioDestinataireContact contactField;

        public CdIntervenant CdIntervenant {
            get {
                return this.cdIntervenantField;
            }
            set {
                this.cdIntervenantField = value;
            }
        }

        public NomIntervenant NomIntervenant {
            get {
                return this.nomIntervenantField;
            }
            set {
                this.nomIntervenantField = value;
            }
        }

        public MnIntervenant MnIntervenant {
            get {
                return this.mnIntervenantField;
            }
            set {
                this.mnIntervenantField = value;
            }
        }

        public BpIntervenant BpIntervenant {
            get {
                return this.bpIntervenantField;
            }
            set {
                this.bpIntervenantField = value;
            }
        }

        public ImmoIntervenant ImmoIntervenant {
            get {
                return this.immoIntervenantField;
            }
            set {
                this.immoIntervenantField = value;
            }
        }

        public RueIntervenant RueIntervenant {
            get {
                return this.rueIntervenantField;
            }
            set {
                this.rueIntervenantField = value;
            }
        }

        public LieuIntervenant LieuIntervenant {
            get {
                return this.lieuIntervenantField;
            }
            set {
                this.lieuIntervenantField = value;
            }
        }

        public VilleIntervenant VilleIntervenant {
            get {
                return this.villeIntervenantField;
            }
            set {
                this.villeIntervenantField = value;
            }
        }

        public FctAssainScenarioDestinataireService Service {
            get {
                return this.serviceField;
            }
            set {
                this.serviceField = value;
            }
        }

        public FctAssainScenarioDestinataireContact Contact {
            get {
                return this.contactField;
            }
            set {
                this.contactField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FctAssainOuvrageDepollution {

        private CdOuvrageDepollution cdOuvrageDepollutionField;

        private TypeOuvrageDepollution typeOuvrageDepollutionField;

        private FctAssainOuvrageDepollutionNomOuvrageDepollution nomOuvrageDepollutionField;

        private FctAssainOuvrageDepollutionCommune communeField;

        private NatureSystTraitementEauxUsees natureSystTraitementEauxUseesField;

        private FctAssainOuvrageDepollutionMaitreDOuvrage maitreDOuvrageField;

        private FctAssainOuvrageDepollutionExploitant exploitantField;

        private FctAssainOuvrageDepollutionPointMesure[] pointMesureField;

        private FctAssainOuvrageDepollutionValeurCaracteristiqueRejet[] valeurCaracteristiqueRejetField;

        private FctAssainOuvrageDepollutionEvenOuvrageAssainissement[] evenOuvrageAssainissementField;

        private FctAssainOuvrageDepollutionCommentairesGlobaux[] commentairesGlobauxField;

        public CdOuvrageDepollution CdOuvrageDepollution {
            get {
                return this.cdOuvrageDepollutionField;
            }
            set {
                this.cdOuvrageDepollutionField = value;
            }
        }

        public TypeOuvrageDepollution TypeOuvrageDepollution {
            get {
                return this.typeOuvrageDepollutionField;
            }
            set {
                this.typeOuvrageDepollutionField = value;
            }
        }

        public FctAssainOuvrageDepollutionNomOuvrageDepollution NomOuvrageDepollution {
            get {
                return this.nomOuvrageDepollutionField;
            }
            set {
                this.nomOuvrageDepollutionField = value;
            }
        }

        public FctAssainOuvrageDepollutionCommune Commune {
            get {
                return this.communeField;
            }
            set {
                this.communeField = value;
            }
        }

        public NatureSystTraitementEauxUsees NatureSystTraitementEauxUsees {
            get {
                return this.natureSystTraitementEauxUseesField;
            }
            set {
                this.natureSystTraitementEauxUseesField = value;
            }
        }

        public FctAssainOuvrageDepollutionMaitreDOuvrage MaitreDOuvrage {
            get {
                return this.maitreDOuvrageField;
            }
            set {
                this.maitreDOuvrageField = value;
            }
        }

        public FctAssainOuvrageDepollutionExploitant Exploitant {
            get {
                return this.exploitantField;
            }
            set {
                this.exploitantField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PointMesure")]
        public FctAssainOuvrageDepollutionPointMesure[] PointMesure {
            get {
                return this.pointMesureField;
            }
            set {
                this.pointMesureField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ValeurCaracteristiqueRejet")]
        public FctAssainOuvrageDepollutionValeurCaracteristiqueRejet[] ValeurCaracteristiqueRejet {
            get {
                return this.valeurCaracteristiqueRejetField;
            }
            set {
                this.valeurCaracteristiqueRejetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EvenOuvrageAssainissement")]
        public FctAssainOuvrageDepollutionEvenOuvrageAssainissement[] EvenOuvrageAssainissement {
            get {
                return this.evenOuvrageAssainissementField;
            }
            set {
                this.evenOuvrageAssainissementField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CommentairesGlobaux")]
        public FctAssainOuvrageDepollutionCommentairesGlobaux[] CommentairesGlobaux {
            get {
                return this.commentairesGlobauxField;
            }
            set {
                this.commentairesGlobauxField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FctAssainOuvrageDepollutionPointMesure {

        private NumeroPointMesureOuvrage numeroPointMesureField;

        private LbPointMesureOuvrage lbPointMesureField;

        private LocGlobalePointMesureOuvrage locGlobalePointMesureField;

        private ComPointMesureOuvrage comPointMesureField;

        private FctAssainOuvrageDepollutionPointMesurePrlvt[] prlvtField;

        private FctAssainOuvrageDepollutionPointMesureEvenPointMesure[] evenPointMesureField;

        public NumeroPointMesureOuvrage NumeroPointMesure {
            get {
                return this.numeroPointMesureField;
            }
            set {
                this.numeroPointMesureField = value;
            }
        }

        public LbPointMesureOuvrage LbPointMesure {
            get {
                return this.lbPointMesureField;
            }
            set {
                this.lbPointMesureField = value;
            }
        }

        public LocGlobalePointMesureOuvrage LocGlobalePointMesure {
            get {
                return this.locGlobalePointMesureField;
            }
            set {
                this.locGlobalePointMesureField = value;
            }
        }

        public ComPointMesureOuvrage ComPointMesure {
            get {
                return this.comPointMesureField;
            }
            set {
                this.comPointMesureField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Prlvt")]
        public FctAssainOuvrageDepollutionPointMesurePrlvt[] Prlvt {
            get {
                return this.prlvtField;
            }
            set {
                this.prlvtField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EvenPointMesure")]
        public FctAssainOuvrageDepollutionPointMesureEvenPointMesure[] EvenPointMesure {
            get {
                return this.evenPointMesureField;
            }
            set {
                this.evenPointMesureField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvt {

        private DatePrlvtEffluent datePrlvtField;

        private HeurePrlvtEffluent heurePrlvtField;

        private DureePrlvtEffluent dureePrlvtField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtPreleveur preleveurField;

        private ConfirAna conformitePrlvtField;

        private AccreAna accrePrlvtField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtSupport supportField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyse[] analyseField;

        public DatePrlvtEffluent DatePrlvt {
            get {
                return this.datePrlvtField;
            }
            set {
                this.datePrlvtField = value;
            }
        }

        public HeurePrlvtEffluent HeurePrlvt {
            get {
                return this.heurePrlvtField;
            }
            set {
                this.heurePrlvtField = value;
            }
        }

        public DureePrlvtEffluent DureePrlvt {
            get {
                return this.dureePrlvtField;
            }
            set {
                this.dureePrlvtField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtPreleveur Preleveur {
            get {
                return this.preleveurField;
            }
            set {
                this.preleveurField = value;
            }
        }

        public ConfirAna ConformitePrlvt {
            get {
                return this.conformitePrlvtField;
            }
            set {
                this.conformitePrlvtField = value;
            }
        }

        public AccreAna AccrePrlvt {
            get {
                return this.accrePrlvtField;
            }
            set {
                this.accrePrlvtField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtSupport Support {
            get {
                return this.supportField;
            }
            set {
                this.supportField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Analyse")]
        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyse[] Analyse {
            get {
                return this.analyseField;
            }
            set {
                this.analyseField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtAnalyse {

        private System.DateTime dateReceptionEchantillonField;

        private bool dateReceptionEchantillonFieldSpecified;

        private System.DateTime heureReceptionEchantillonField;

        private bool heureReceptionEchantillonFieldSpecified;

        private DateAnalyse dateAnalyseField;

        private HeureAnalyse heureAnalyseField;

        private RsAnalyse rsAnalyseField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseCdRemAnalyse cdRemAnalyseField;

        private InSituAnalyse inSituAnalyseField;

        private StatutRsAnalyse statutRsAnalyseField;

        private QualRsAnalyse qualRsAnalyseField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseFractionAnalysee fractionAnalyseeField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseMethodeAna methodeAnaField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseParametre parametreField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseUniteMesure uniteMesureField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseLaboratoire laboratoireField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseProducteur producteurField;

        private FinaliteAnalyse finaliteAnalyseField;

        private LDAna lDAnaField;

        private LQAna lQAnaField;

        private LSAna lSAnaField;

        private AccreAna accreAnaField;

        private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseAgreAna agreAnaField;

        private bool agreAnaFieldSpecified;

        private IncertAna incertAnaField;

        private ComAnalyse comAnaField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime DateReceptionEchantillon {
            get {
                return this.dateReceptionEchantillonField;
            }
            set {
                this.dateReceptionEchantillonField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateReceptionEchantillonSpecified {
            get {
                return this.dateReceptionEchantillonFieldSpecified;
            }
            set {
                this.dateReceptionEchantillonFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="time")]
        public System.DateTime HeureReceptionEchantillon {
            get {
                return this.heureReceptionEchantillonField;
            }
            set {
                this.heureReceptionEchantillonField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HeureReceptionEchantillonSpecified {
            get {
                return this.heureReceptionEchantillonFieldSpecified;
            }
            set {
                this.heureReceptionEchantillonFieldSpecified = value;
            }
        }

        public DateAnalyse DateAnalyse {
            get {
                return this.dateAnalyseField;
            }
            set {
                this.dateAnalyseField = value;
            }
        }

        public HeureAnalyse HeureAnalyse {
            get {
                return this.heureAnalyseField;
            }
            set {
                this.heureAnalyseField = value;
            }
        }

        public RsAnalyse RsAnalyse {
            get {
                return this.rsAnalyseField;
            }
            set {
                this.rsAnalyseField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseCdRemAnalyse CdRemAnalyse {
            get {
                return this.cdRemAnalyseField;
            }
            set {
                this.cdRemAnalyseField = value;
            }
        }

        public InSituAnalyse InSituAnalyse {
            get {
                return this.inSituAnalyseField;
            }
            set {
                this.inSituAnalyseField = value;
            }
        }

        public StatutRsAnalyse StatutRsAnalyse {
            get {
                return this.statutRsAnalyseField;
            }
            set {
                this.statutRsAnalyseField = value;
            }
        }

        public QualRsAnalyse QualRsAnalyse {
            get {
                return this.qualRsAnalyseField;
            }
            set {
                this.qualRsAnalyseField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseFractionAnalysee FractionAnalysee {
            get {
                return this.fractionAnalyseeField;
            }
            set {
                this.fractionAnalyseeField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseMethodeAna MethodeAna {
            get {
                return this.methodeAnaField;
            }
            set {
                this.methodeAnaField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseParametre Parametre {
            get {
                return this.parametreField;
            }
            set {
                this.parametreField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseUniteMesure UniteMesure {
            get {
                return this.uniteMesureField;
            }
            set {
                this.uniteMesureField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseLaboratoire Laboratoire {
            get {
                return this.laboratoireField;
            }
            set {
                this.laboratoireField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseProducteur Producteur {
            get {
                return this.producteurField;
            }
            set {
                this.producteurField = value;
            }
        }

        public FinaliteAnalyse FinaliteAnalyse {
            get {
                return this.finaliteAnalyseField;
            }
            set {
                this.finaliteAnalyseField = value;
            }
        }

        public LDAna LDAna {
            get {
                return this.lDAnaField;
            }
            set {
                this.lDAnaField = value;
            }
        }

        public LQAna LQAna {
            get {
                return this.lQAnaField;
            }
            set {
                this.lQAnaField = value;
            }
        }

        public LSAna LSAna {
            get {
                return this.lSAnaField;
            }
            set {
                this.lSAnaField = value;
            }
        }

        public AccreAna AccreAna {
            get {
               return this.accreAnaField;
            }
            set {
                this.accreAnaField = value;
            }
        }

        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseAgreAna AgreAna {
            get {
                return this.agreAnaField;
            }
            set {
                this.agreAnaField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AgreAnaSpecified {
            get {
                return this.agreAnaFieldSpecified;
            }
            set {
                this.agreAnaFieldSpecified = value;
            }
        }

        public IncertAna IncertAna {
            get {
                return this.incertAnaField;
            }
            set {
                this.incertAnaField = value;
            }
        }

        public ComAnalyse ComAna {
            get {
              return this.comAnaField;
            }
            set {
                this.comAnaField = value;
            }
        }
    }
}
