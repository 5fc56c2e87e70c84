/*
 * Maps the FCT_ASSAIN exchange for XmlSerializer. FctAssain is the root: a scenario header, then
 * repeated treatment-structure elements, then repeated collection-system elements. Each nested
 * element is its own class, and its properties name the child elements in the order they are
 * written. Shared shapes (a party, a support, a parameter, a unit, a fraction, a destination,
 * global comments, a service, a contact) are declared once as named types and then subclassed as
 * empty anonymous types, one per element name of the exchange, so each keeps its own type while
 * reusing the members. Leaf values are the Sandre element classes (code lists, identifiers, text,
 * dates), which carry their own namespaces.
 */
namespace FendaVia.Influx.Monitoring.Sandre
{
    using System.Xml.Serialization;

    /// <summary>The FCT_ASSAIN exchange: the scenario header, the treatment structures and the collection systems.</summary>
    [XmlRoot(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssain
    {
        /// <summary>
        /// No attribute is set, so the element is named after the property, Scenario, and lies in
        /// the fct_assain/4 namespace of its class. A null Scenario is left out of the output
        /// rather than written as an empty element.
        /// </summary>
        public FctAssainScenario Scenario { get; set; }

        /// <summary>
        /// XmlElement on an array writes each item as a sibling OuvrageDepollution element directly
        /// under the root, with no wrapper. Without it the serializer would wrap all items in one
        /// outer element named after the property. A null or empty array writes nothing.
        /// </summary>
        [XmlElement("OuvrageDepollution")]
        public FctAssainOuvrageDepollution[] OuvrageDepollution { get; set; }

        /// <summary>
        /// Uses the same flattening as OuvrageDepollution. Because it is declared after it, every
        /// collection-system element follows every treatment-structure element: two structures and
        /// one system give OuvrageDepollution, OuvrageDepollution, SystemeCollecte.
        /// </summary>
        [XmlElement("SystemeCollecte")]
        public FctAssainSystemeCollecte[] SystemeCollecte { get; set; }
    }

    /// <summary>The scenario header: code, name and version, file date, reference period, issuer and recipient.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainScenario
    {
        /// <summary>
        /// The three scenario identity elements use the anonymous TextType1 subclasses declared
        /// further down in this namespace. They do not use the Composants class of similar name:
        /// NomScenario derives from TextType, not TextType1.
        /// </summary>
        public FctAssainScenarioCodeScenario CodeScenario { get; set; }

        public FctAssainScenarioNomScenario NomScenario { get; set; }

        public FctAssainScenarioVersionScenario VersionScenario { get; set; }

        /// <summary>
        /// The header dates use the Composants/1 classes built on DateType, while the event and
        /// global-comment dates use DateType1 classes from Composants/5. Swapping one for the other
        /// changes the XML type, not just the name.
        /// </summary>
        public DateCreationFichier DateCreationFichier { get; set; }

        /// <summary>
        /// DateDebutReference and DateFinReference are not DateDebutPeriodeReference and
        /// DateFinPeriodeReference, which are DateType1 classes in Composants/5.
        /// </summary>
        public DateDebutReference DateDebutReference { get; set; }

        public DateFinReference DateFinReference { get; set; }

        /// <summary>
        /// The property gives the element name, so the element is written as Emetteur although its
        /// type is FctAssainScenarioEmetteur. It comes after the reference dates because of the
        /// declaration order.
        /// </summary>
        public FctAssainScenarioEmetteur Emetteur { get; set; }

        public FctAssainScenarioDestinataire Destinataire { get; set; }
    }

    /// <summary>The municipality of a treatment structure.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionCommune
    {
        /// <summary>
        /// CdCommune is an IdentifierType: its text is the code, and schemeAgencyID, when set, is
        /// written as an attribute qualified with the Composants/5 namespace. LbCommune, a
        /// TextType1 element, follows it.
        /// </summary>
        public CdCommune CdCommune { get; set; }

        public LbCommune LbCommune { get; set; }
    }

    /// <summary>An event on a treatment structure.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionEvenOuvrageAssainissement
    {
        /// <summary>
        /// Written in declaration order: date, type, Finalite, then the description. Moving a
        /// property changes the element order of every structure event.
        /// </summary>
        public DateEvenOuvrageAssainissement DateEvenOuvrageAssainissement { get; set; }

        /// <summary>
        /// TypeEvenOuvrageAssainissement sets listID to 279 in its constructor, so each new
        /// instance carries that code list id without the caller setting it.
        /// </summary>
        public TypeEvenOuvrageAssainissement TypeEvenOuvrageAssainissement { get; set; }

        /// <summary>
        /// Written as Finalite, after the property. FinaliteEvenOuvrageAssainissement sets listID
        /// to 344 in its constructor, and on read the serializer builds the object through that
        /// constructor, so listID stays 344 when the incoming element has no listID attribute.
        /// </summary>
        public FinaliteEvenOuvrageAssainissement Finalite { get; set; }

        public DsEvenOuvrageAssainissement DsEvenOuvrageAssainissement { get; set; }
    }

    /// <summary>An event on a measuring point of a collection system.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesureEvenPointMesure
    {
        /// <summary>
        /// Same layout as the structure event, with the point-measure classes: TypeEvenPointMesure
        /// uses code list 279 and FinaliteEvenPointMesure uses code list 344.
        /// </summary>
        public DateEvenPointMesure DateEvenPointMesure { get; set; }

        public TypeEvenPointMesure TypeEvenPointMesure { get; set; }

        public FinaliteEvenPointMesure Finalite { get; set; }

        public DsEvenPointMesure DsEvenPointMesure { get; set; }
    }

    /// <summary>The sanitation agglomeration of a collection system.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollecteAgglomerationAssainissement
    {
        /// <summary>
        /// The identifier comes first and the name second. NomAgglomerationAssainissement derives
        /// from TextType1 in Composants/5.
        /// </summary>
        public CdAgglomerationAssainissement CdAgglomerationAssainissement { get; set; }

        public NomAgglomerationAssainissement NomAgglomerationAssainissement { get; set; }
    }

    /// <summary>A party (issuer, lab, operator...) given by its code and name.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class IntervenantElement
    {
        /// <summary>
        /// IntervenantElement is a named type, not anonymous, so its shape exists once. The six
        /// anonymous subclasses below inherit CdIntervenant and NomIntervenant, and the serializer
        /// writes inherited members before any member a subclass would add.
        /// </summary>
        public CdIntervenant CdIntervenant { get; set; }

        /// <summary>
        /// NomIntervenant is a TextType element of Composants/1, unlike the TextType1 names used
        /// elsewhere in this exchange.
        /// </summary>
        public NomIntervenant NomIntervenant { get; set; }
    }

    /// <summary>The support (medium) of a sample or value, by its code.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class SupportElement
    {
        /// <summary>
        /// SupportElement, ParametreElement, UniteMesureElement and FractionAnalyseeElement each
        /// hold one IdentifierType code and nothing else. An instance whose code is null serializes
        /// as an empty element, while a null instance is omitted.
        /// </summary>
        public CdSupport CdSupport { get; set; }
    }

    /// <summary>A Sandre parameter, by its code.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class ParametreElement
    {
        public CdParametre CdParametre { get; set; }
    }

    /// <summary>A unit of measure, by its code.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class UniteMesureElement
    {
        public CdUniteMesure CdUniteMesure { get; set; }
    }

    /// <summary>The analysed fraction, by its code.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FractionAnalyseeElement
    {
        public CdFractionAnalysee CdFractionAnalysee { get; set; }
    }

    /// <summary>Where a discharge goes: the type and code of the downstream structure.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class DestinationElement
    {
        /// <summary>
        /// TypeOuvrageAval sets listID to 37, the same list as TypeOuvrageDepollution.
        /// CdOuvrageAval is a plain identifier with an optional schemeAgencyID.
        /// </summary>
        public TypeOuvrageAval TypeOuvrageAval { get; set; }

        public CdOuvrageAval CdOuvrageAval { get; set; }
    }

    /// <summary>A global comment on a structure over a period.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class CommentairesGlobauxElement
    {
        /// <summary>
        /// The element names come from the properties (DateDebPeriode, DateFinPeriode,
        /// Commentaires), not from their types DateDebComGlobaux, DateFinComGlobaux and ComGlobaux.
        /// The start is written before the end because of the declaration order here.
        /// </summary>
        public FinaliteComGlobaux Finalite { get; set; }

        public DateDebComGlobaux DateDebPeriode { get; set; }

        public DateFinComGlobaux DateFinPeriode { get; set; }

        public ComGlobaux Commentaires { get; set; }
    }

    /// <summary>The service of a party, by its name.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class ServiceElement
    {
        public NomService NomService { get; set; }
    }

    /// <summary>The contact of a party: mail and name.</summary>
    [XmlType(Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class ContactElement
    {
        /// <summary>
        /// Mail is written before the name, the reverse of the code-then-name order of
        /// IntervenantElement. Both are Composants/1 TextType elements.
        /// </summary>
        public MelContact MelContact { get; set; }

        public NomContact NomContact { get; set; }
    }

    // The anonymous elements of the exchange that have the shape of a shared element.
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionMaitreDOuvrage : IntervenantElement { }
    /// <summary>
    /// Each subclass adds no member, so it serializes exactly as its base and differs only in type
    /// identity. Each keeps its own anonymous type in the fct_assain/4 namespace.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionExploitant : IntervenantElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseLaboratoire : IntervenantElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseProducteur : IntervenantElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesurePrlvtAnalyseLaboratoire : IntervenantElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesurePrlvtAnalyseProducteur : IntervenantElement { }

    /// <summary>
    /// There are four support subclasses, two under OuvrageDepollution names and two under
    /// SystemeCollecte names. Each writes a single CdSupport element.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtSupport : SupportElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesurePrlvtSupport : SupportElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionValeurCaracteristiqueRejetSupport : SupportElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollecteValeurCaracteristiqueRejetSupport : SupportElement { }

    /// <summary>
    /// The parameter subclasses follow the same pattern. Each writes only CdParametre, whose text
    /// is the parameter code.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseParametre : ParametreElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesurePrlvtAnalyseParametre : ParametreElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionValeurCaracteristiqueRejetParametre : ParametreElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollecteValeurCaracteristiqueRejetParametre : ParametreElement { }

    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseUniteMesure : UniteMesureElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesurePrlvtAnalyseUniteMesure : UniteMesureElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionValeurCaracteristiqueRejetUniteMesure : UniteMesureElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollecteValeurCaracteristiqueRejetUniteMesure : UniteMesureElement { }

    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseFractionAnalysee : FractionAnalyseeElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesurePrlvtAnalyseFractionAnalysee : FractionAnalyseeElement { }

    /// <summary>
    /// Both destination subclasses write TypeOuvrageAval (code list 37) and then CdOuvrageAval.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionValeurCaracteristiqueRejetDestination : DestinationElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollecteValeurCaracteristiqueRejetDestination : DestinationElement { }

    /// <summary>
    /// Both subclasses write the four global-comment members in the base order: Finalite,
    /// DateDebPeriode, DateFinPeriode, Commentaires.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionCommentairesGlobaux : CommentairesGlobauxElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollecteCommentairesGlobaux : CommentairesGlobauxElement { }

    /// <summary>
    /// The issuer and the recipient each get their own subclass of the same service shape, and of
    /// the contact shape below, so each keeps its own anonymous type.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainScenarioEmetteurService : ServiceElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainScenarioDestinataireService : ServiceElement { }

    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainScenarioEmetteurContact : ContactElement { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainScenarioDestinataireContact : ContactElement { }

    /// <summary>
    /// These five wrap TextType1 in the fct_assain/4 namespace. NomOuvrageDepollution and
    /// LbSystemeCollecte in Composants/5 have the same base but a different type name and
    /// namespace, and in C# a property typed with one cannot hold the other.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainScenarioCodeScenario : TextType1 { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainScenarioNomScenario : TextType1 { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainScenarioVersionScenario : TextType1 { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionNomOuvrageDepollution : TextType1 { }
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollecteLbSystemeCollecte : TextType1 { }

    // Elements the exchange declares and the export does not fill.
    /// <summary>An event on a measuring point of a treatment structure.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesureEvenPointMesure { }

    /// <summary>An event on a collection system.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollecteEvenOuvrageAssainissement { }

    /// <summary>Who took a sample at a treatment structure.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtPreleveur { }

    /// <summary>Who took a sample at a collection system.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesurePrlvtPreleveur { }

    /// <summary>The method of an analysis at a treatment structure.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseMethodeAna { }

    /// <summary>The method of an analysis at a collection system.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public class FctAssainSystemeCollectePointMesurePrlvtAnalyseMethodeAna { }
}
