namespace FendaVia.Influx.Monitoring.Sandre {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PrenomContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProfilContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DepIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AdresseContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AdresseEtrangereContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VilleContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FonctionContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TelephoneContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PortableContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FaxContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MelContact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MnIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomInternationalIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AuteurIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CommentairesIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActivitesIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(URLWebIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ImmoIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RueIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LieuIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BpIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CdCedexIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CPIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VilleIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomEntr))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomEtab))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbNAF))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomService))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CdService))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomScenario))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReferenceFichier))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReferenceFichierEnvoi))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DescriptifErreur))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LocationErreur))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Jeton))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomSI))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VersionSI))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AdresseIP))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class TextType {
        
        private string languageField;
        
        private string roleField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="language")]
        public string language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="normalizedString")]
        public string Role {
            get {
                return this.roleField;
            }
            set {
                this.roleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
