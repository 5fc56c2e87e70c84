namespace FendaVia.Influx.Monitoring.Sandre;

[System.Xml.Serialization.XmlIncludeAttribute(typeof(PasParPhyQuant))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BorneBasseParPhyQuant))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BorneHauteParPhyQuant))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(PasParHydQuant))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BorneBasseParHydQuant))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BorneHauteParHydQuant))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ChargeBruteAgglo))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ValIndicAgglo))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NbDeversoirOrage))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ValIndicSysCol))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SomCapaNom))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SomChrgMaxEntree))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CoordYOuvrageDepollution))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CoordXOuvrageDepollution))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ValIndicSTEU))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ChargeMaxEntreeSTEU))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NbMesuresLocPerf))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(FluxMaxSortieLocPerf))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ValeurMaxSortieLocPerf))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ConMaxSortieLocPerf))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(RdtSystemeLocPerf))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NbMesuresEurPerf))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ValeurMaxSortieEurPerf))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ConMaxSortieEurPerf))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(RdtSystemeEurPerf))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ChargeRefPar))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CapaciteNom))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CcMaxSortie))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(RdtEliminitionMax))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(FluxNomMaxEntree))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DebitReference))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DebitHorairePointeTempsPluie))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DebitMoyJourTempsPluie))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DebitHorairePointeTempsSec))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DebitMoyenJourTempsSec))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(EffluentAmontConnexionEquip))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ProportionEffluent))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ProportionEffluentAmont))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MesureCdEnvirPrlvtEffluent))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LDAna))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LQAna))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LSAna))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(IncertAna))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DureePrlvtEffluent))]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
public class NumericType
{

    private string valueField;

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

[System.Xml.Serialization.XmlIncludeAttribute(typeof(HeureConstitutionEchantillon))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(HeureMesureCdEnvirPrlvtEffluent))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(HeureAnalyse))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(HeurePrlvtEffluent))]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
public class TimeType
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
