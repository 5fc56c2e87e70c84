namespace FendaVia.Influx.Monitoring.Sandre {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="DateType", Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCreGroupeParametres))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCreUniteMesure))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCreationSupport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCreationMethode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCreationFractionAnalysee))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCreationParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateModificationCot))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DatePassage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateConformAgglo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateEcheanceAgglo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinIndicAgglo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebIndicAgglo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateConformSysCol))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateEcheanceSysCol))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinIndicSysCol))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebIndicSysCol))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateArreteAgloAssain))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateValidAutosurv))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateMAJSTEU))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateMiseHorServiceOuvrageDepollution))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateMiseServiceOuvrageDepollution))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinIndicSTEU))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebIndicSTEU))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinObligLocPerf))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebObligLocPerf))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateConformSTEU))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateEcheanceSTEU))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinObligEurPerf))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebObligEurPerf))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDinValidArreteAutor))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateArreteAutorDecl))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinValidChargeRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebValidChargeRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinValiditeCapaciteNom))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebValiditeCapaciteNom))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinFonctionMO))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebFonctionMO))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinValiditeValNom))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebValiditeValNom))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinValiditeCapacites))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebValiditeCapacites))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinFonctionExploitant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebFonctionExploitant))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinUtilisation))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebutUtilisation))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateMiseHorServiceFile))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateMiseServiceFile))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateMiseHorServiceConnexionEquip))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateMiseServiceConnexionEquip))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinComGlobaux))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebComGlobaux))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateEvenOuvrageAssainissement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinPeriodeReference))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebutPeriodeReference))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateRetraitConnexion))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCreationConnexion))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateEvenPointMesure))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateConstitutionEchantillon))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateFinOperationPrlvtEffluent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateDebOperationPrlvtEffluent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateMesureCdEnvirPrlvtEffluent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateAnalyse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DatePrlvtEffluent))]
    public class DateType1 {
        
        private string languageField;
        
        private CodeType780 nilReasonField;
        
        private bool nilReasonFieldSpecified;
        
        private string roleField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="language")]
        public string language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public CodeType780 nilReason {
            get {
                return this.nilReasonField;
            }
            set {
                this.nilReasonField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool nilReasonSpecified {
            get {
                return this.nilReasonFieldSpecified;
            }
            set {
                this.nilReasonFieldSpecified = value;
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
