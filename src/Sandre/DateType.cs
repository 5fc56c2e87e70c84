namespace FendaVia.Influx.Monitoring.Sandre {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCreationIntervenant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebActEntr))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinActEntr))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebActEtab))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinActEtab))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCreationFichier))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebutReference))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinReference))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DateType {
        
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
