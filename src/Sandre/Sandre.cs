namespace FendaVia.Influx.Monitoring.Sandre
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://xml.sandre.eaufrance.fr/pmo/1.2")]
    public class LocGlobalePointMesureOuvrage
    {
        private string listIDField;

        private string listAgencyIDField;

        private CodeType47 valueField;

        public LocGlobalePointMesureOuvrage()
        {
            this.listIDField = "47";
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://xml.sandre.eaufrance.fr/Composants/5", DataType="integer")]
        public string listID
        {
            get
            {
                return this.listIDField;
            }
            set
            {
                this.listIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://xml.sandre.eaufrance.fr/Composants/5", DataType="normalizedString")]
        public string listAgencyID
        {
            get
            {
                return this.listAgencyIDField;
            }
            set
            {
                this.listAgencyIDField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public CodeType47 Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/odp/1.2")]
    public class NatureSystTraitementEauxUsees
    {
        private string listIDField;

        private string listAgencyIDField;

        private CodeType25 valueField;

        public NatureSystTraitementEauxUsees()
        {
            this.listIDField = "25";
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://xml.sandre.eaufrance.fr/Composants/5", DataType="integer")]
        public string listID
        {
            get
            {
                return this.listIDField;
            }
            set
            {
                this.listIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://xml.sandre.eaufrance.fr/Composants/5", DataType="normalizedString")]
        public string listAgencyID
        {
            get
            {
                return this.listAgencyIDField;
            }
            set
            {
                this.listAgencyIDField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public CodeType25 Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "TextType", Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComGenealogieGpr))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComGroupeParametres))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AuteurGroupeParametres))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DfGroupeParametres))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbCourtGroupeParametres))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomGroupeParametres))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomTradParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComGenealogieUrf))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComGenealogieFan))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComGenealogieSup))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComGenealogieMet))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComGenealogiePar))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DefPrincipeAnalytique))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MnPrincipeAnalytique))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbPrincipeAnalytique))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExpValeursParSyntheseQual))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DsCalculParSynthese))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomIntUniteMesure))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RefUniteMesure))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AuteurUniteMesure))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DsUniteMesure))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SymUniteMesure))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbUniteMesure))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DefValeursPossiblesParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbValeursPossiblesParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbSynonymeParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomIntSupport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComSupport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AuteurSupport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbSupport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbPolysemeParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbNatureFractionAnalysee))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DesMethode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbLongMethode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IndiceClassementAfnor))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComMethode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReferenceMethode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AuteurMethode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomMethode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomIntFractionAnalysee))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComFractionAnalysee))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AuteurFractionAnalysee))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbFractionAnalysee))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FormuleBruteSubstanceChimique))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomIUPACSubstanceChimique))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CdCASSubstanceChimique))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReferenceParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DfParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbCourtParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AuteurParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomParametre))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomPays))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomCircAdminBassin))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomArrondMunic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComGenealogieCot))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbCanton))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbArrondissement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbRegion))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbDepartement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbCommune))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbPseudoCanton))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComSysCol))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbSystemeCollecte))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComDesserteTerme))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComReglEurAgglo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MetCalcCharge))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MetCalcIndicAgglo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComConformSysCol))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MetCalcIndicSysCol))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComAgloAssain))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProgrammeTravaux))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomAgglomerationAssainissement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DefTypeTraitementFileBoue))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbTypeTraitementFileBoue))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MnTypeTraitementFileBoue))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComOuvrageDepollution))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CarteLocalOuvrageDepollution))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NomOuvrageDepollution))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MetCalcIndicSTEU))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbParametreRigoureux))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MetCalcChargeMaxEntree))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbRapportageEur))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComObligLocPerf))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComObligEurPerf))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DefTypeTraitementFileEau))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbTypeTraitementFileEau))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MnTypeTraitementFileEau))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DefObjectifTraitementSysteme))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbObjectifTraitementSysteme))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MnObjectifTraitementSysteme))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComFile))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConstructeurFile))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComConnexionEquip))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DsEquipement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbEquipement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComGlobaux))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DsEvenOuvrageAssainissement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComValeurCaracteristique))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ValeurCaracteristique))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComConnexion))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DsEvenPointMesure))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComEchantillonEffluent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComOperationPrlvtEffluent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RefOperationPrlvtEffluent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComMesureCdEnvirPrlvtEffluent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RefAnaLabo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RsRefAnalyse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComEtatRsAnalyse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComAnalyse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RefAnalyseProd))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RsAnalyse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComPrlvtEffluent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RefPrlvtEffluentProducteur))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LocPrecisePrlvtEffluent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComPointMesureOuvrage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LbPointMesureOuvrage))]
    public class TextType1
    {
        private string languageField;

        private CodeType780 nilReasonField;

        private bool nilReasonFieldSpecified;

        private string roleField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="language")]
        public string language
        {
            get
            {
                return this.languageField;
            }
            set
            {
                this.languageField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public CodeType780 nilReason
        {
            get
            {
                return this.nilReasonField;
            }
            set
            {
                this.nilReasonField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool nilReasonSpecified
        {
            get
            {
                return this.nilReasonFieldSpecified;
            }
            set
            {
                this.nilReasonFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="normalizedString")]
        public string Role
        {
            get
            {
                return this.roleField;
            }
            set
            {
                this.roleField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
