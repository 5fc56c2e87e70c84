namespace FendaVia.Influx.Monitoring.Sandre
{
    using System.Xml.Serialization;

    /// <summary>
    /// An element whose value is a code of a Sandre code list (the list is named by <see cref="listID"/>), like
    /// <see cref="LocGlobalePointMesureOuvrage"/>.
    /// </summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/Composants/5")]
    public class CodeElement<TCode>
    {
        [XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://xml.sandre.eaufrance.fr/Composants/5", DataType = "integer")]
        public string listID { get; set; }

        [XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://xml.sandre.eaufrance.fr/Composants/5", DataType = "normalizedString")]
        public string listAgencyID { get; set; }

        [XmlText]
        public TCode Value { get; set; }
    }

    /// <summary>Accreditation of an analysis (code list 299).</summary>
    public class AccreAna : CodeElement<CodeType299>
    {
        public AccreAna() => listID = "299";
    }

    /// <summary>Whether the analysis was made in situ (code list 156).</summary>
    public class InSituAnalyse : CodeElement<CodeType156>
    {
        public InSituAnalyse() => listID = "156";
    }

    /// <summary>Quality of the analysis result (code list 414).</summary>
    public class QualRsAnalyse : CodeElement<CodeType414>
    {
        public QualRsAnalyse() => listID = "414";
    }

    /// <summary>Status of the analysis result (code list 461).</summary>
    public class StatutRsAnalyse : CodeElement<CodeType461>
    {
        public StatutRsAnalyse() => listID = "461";
    }

    /// <summary>Finality of an analysis (code list 344).</summary>
    public class FinaliteAnalyse : CodeElement<CodeType344>
    {
        public FinaliteAnalyse() => listID = "344";
    }

    /// <summary>Finality of global comments (code list 344).</summary>
    public class FinaliteComGlobaux : CodeElement<CodeType344>
    {
        public FinaliteComGlobaux() => listID = "344";
    }

    /// <summary>Finality of a structure event (code list 344).</summary>
    public class FinaliteEvenOuvrageAssainissement : CodeElement<CodeType344>
    {
        public FinaliteEvenOuvrageAssainissement() => listID = "344";
    }

    /// <summary>Finality of a measuring point event (code list 344).</summary>
    public class FinaliteEvenPointMesure : CodeElement<CodeType344>
    {
        public FinaliteEvenPointMesure() => listID = "344";
    }

    /// <summary>Type of a measuring point event (code list 279).</summary>
    public class TypeEvenPointMesure : CodeElement<CodeType279>
    {
        public TypeEvenPointMesure() => listID = "279";
    }

    /// <summary>Type of a structure event (code list 279).</summary>
    public class TypeEvenOuvrageAssainissement : CodeElement<CodeType279>
    {
        public TypeEvenOuvrageAssainissement() => listID = "279";
    }

    /// <summary>Type of the downstream structure a discharge goes to (code list 37).</summary>
    public class TypeOuvrageAval : CodeElement<CodeType37>
    {
        public TypeOuvrageAval() => listID = "37";
    }

    /// <summary>Type of a treatment structure (code list 37).</summary>
    public class TypeOuvrageDepollution : CodeElement<CodeType37>
    {
        public TypeOuvrageDepollution() => listID = "37";
    }

    /// <summary>Period a characteristic value is computed over (code list 248).</summary>
    public class PeriodeCalculValeurCaracteristique : CodeElement<CodeType248>
    {
        public PeriodeCalculValeurCaracteristique() => listID = "248";
    }

    /// <summary>Period a characteristic value of a collection system is computed over (code list 248).</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollecteValeurCaracteristiqueRejetPeriodeCalcul : CodeElement<CodeType248>
    {
        public FctAssainSystemeCollecteValeurCaracteristiqueRejetPeriodeCalcul() => listID = "248";
    }

    /// <summary>Remark on an analysis of a treatment structure (code list 155).</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseCdRemAnalyse : CodeElement<CodeType155>
    {
        public FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseCdRemAnalyse() => listID = "155";
    }

    /// <summary>Remark on an analysis of a collection system (code list 155).</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesurePrlvtAnalyseCdRemAnalyse : CodeElement<CodeType155>
    {
        public FctAssainSystemeCollectePointMesurePrlvtAnalyseCdRemAnalyse() => listID = "155";
    }

    /// <summary>Confirmation of an analysis.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ConfirAna
    {
    }

    /// <summary>An element whose value is an identifier, issued by the agency <see cref="schemeAgencyID"/> names.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/Composants/5")]
    public class IdentifierType
    {
        [XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://xml.sandre.eaufrance.fr/Composants/5", DataType = "normalizedString")]
        public string schemeAgencyID { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class CdAgglomerationAssainissement : IdentifierType { }

    public class CdCommune : IdentifierType { }

    public class CdFractionAnalysee : IdentifierType { }

    public class CdIntervenant : IdentifierType { }

    public class CdOuvrageAval : IdentifierType { }

    public class CdOuvrageDepollution : IdentifierType { }

    public class CdParametre : IdentifierType { }

    public class CdSupport : IdentifierType { }

    public class CdSystemeCollecte : IdentifierType { }

    public class CdUniteMesure : IdentifierType { }

    public class NumeroPointMesureOuvrage : IdentifierType { }
}
