/*
 * Declares one empty class per Sandre dictionary element. Each derives from a shared content type
 * (TextType1, TextType, DateType1, DateType, NumericType or TimeType) and is tagged with its
 * dictionary's XML namespace, Composants/5 or Composants/1. The classes carry no members, so what
 * they serialize comes entirely from the base type; the class name and namespace only give the XML
 * type name the serializer writes and reads. The FCT_ASSAIN classes use several of them as
 * property types, and there the property, not the class, names the element written.
 */
namespace FendaVia.Influx.Monitoring.Sandre
{
    // The elements of the Sandre dictionaries that the base types of this folder include (XmlInclude): each element is
    // its own type, derived from the type of its content, and adds nothing to it.

    // Elements of text content (TextType1, Composants/5).
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComGenealogieGpr : TextType1 { }
    /// <summary>
    /// No class here declares a constructor, so each has the implicit public parameterless one,
    /// which XmlSerializer calls when it reads an element of the type. Adding a constructor with
    /// parameters removes it unless a parameterless one is also written, and the serializer would
    /// then fail to build a mapping that reaches the class.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComGroupeParametres : TextType1 { }
    /// <summary>
    /// XmlTypeAttribute here and the XmlType in the FCT_ASSAIN classes are the same attribute,
    /// since C# lets the Attribute suffix be dropped. Only Namespace is set, so the XML type name
    /// stays the class name exactly, for example AuteurGroupeParametres.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class AuteurGroupeParametres : TextType1 { }
    /// <summary>
    /// XmlSerializer rejects a mapping in which two types share one XML type name in one namespace.
    /// A new element class needs a name not already used in its namespace; the same name could be
    /// reused only in the other one.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DfGroupeParametres : TextType1 { }
    /// <summary>
    /// The class adds no member, so each element of this group is written as TextType1 itself is
    /// written. To change the output of one element, that element would need members of its own
    /// here, and the serializer would place them after the inherited ones.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbCourtGroupeParametres : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomGroupeParametres : TextType1 { }
    /// <summary>
    /// When a member declared as TextType1 holds an instance of a class such as NomTradParametre
    /// and the serializer knows that class, it writes an xsi:type naming NomTradParametre in
    /// Composants/5. When the declared and runtime types match, no xsi:type is written.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomTradParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComGenealogieUrf : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComGenealogieFan : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComGenealogieSup : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComGenealogieMet : TextType1 { }
    /// <summary>
    /// On read, an xsi:type attribute selects which of these classes is created. Without one, the
    /// serializer creates the member's declared type, so the distinct class survives a round trip
    /// only through xsi:type or a property typed with it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComGenealogiePar : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DefPrincipeAnalytique : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MnPrincipeAnalytique : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbPrincipeAnalytique : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ExpValeursParSyntheseQual : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DsCalculParSynthese : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomIntUniteMesure : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RefUniteMesure : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class AuteurUniteMesure : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DsUniteMesure : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class SymUniteMesure : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbUniteMesure : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DefValeursPossiblesParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbValeursPossiblesParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbSynonymeParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomIntSupport : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComSupport : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class AuteurSupport : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbSupport : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbPolysemeParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbNatureFractionAnalysee : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DesMethode : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbLongMethode : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class IndiceClassementAfnor : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComMethode : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ReferenceMethode : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class AuteurMethode : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomMethode : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomIntFractionAnalysee : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComFractionAnalysee : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class AuteurFractionAnalysee : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbFractionAnalysee : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class FormuleBruteSubstanceChimique : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomIUPACSubstanceChimique : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class CdCASSubstanceChimique : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ReferenceParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DfParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbCourtParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class AuteurParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomParametre : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomPays : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomCircAdminBassin : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomArrondMunic : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComGenealogieCot : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbCanton : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbArrondissement : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbRegion : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbDepartement : TextType1 { }
    /// <summary>
    /// The type of FctAssainOuvrageDepollutionCommune.LbCommune, written there after CdCommune.
    /// Because the property is typed LbCommune itself, no xsi:type appears in that element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbCommune : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbPseudoCanton : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComSysCol : TextType1 { }
    /// <summary>
    /// Same base as FctAssainSystemeCollecteLbSystemeCollecte in the FCT_ASSAIN classes, but a
    /// different type name and namespace. The two are separate XML types with the same content.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbSystemeCollecte : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComDesserteTerme : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComReglEurAgglo : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MetCalcCharge : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MetCalcIndicAgglo : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComConformSysCol : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MetCalcIndicSysCol : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComAgloAssain : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ProgrammeTravaux : TextType1 { }
    /// <summary>
    /// The type of the name member of FctAssainSystemeCollecteAgglomerationAssainissement, written
    /// after the agglomeration identifier.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomAgglomerationAssainissement : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DefTypeTraitementFileBoue : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbTypeTraitementFileBoue : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MnTypeTraitementFileBoue : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComOuvrageDepollution : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class CarteLocalOuvrageDepollution : TextType1 { }
    /// <summary>
    /// Differs from FctAssainOuvrageDepollutionNomOuvrageDepollution only in type identity: both
    /// derive from TextType1, but that one is anonymous in fct_assain/4 while this one is named in
    /// Composants/5.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NomOuvrageDepollution : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MetCalcIndicSTEU : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbParametreRigoureux : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MetCalcChargeMaxEntree : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbRapportageEur : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComObligLocPerf : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComObligEurPerf : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DefTypeTraitementFileEau : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbTypeTraitementFileEau : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MnTypeTraitementFileEau : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DefObjectifTraitementSysteme : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbObjectifTraitementSysteme : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MnObjectifTraitementSysteme : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComFile : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ConstructeurFile : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComConnexionEquip : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DsEquipement : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbEquipement : TextType1 { }
    /// <summary>
    /// The type of CommentairesGlobauxElement.Commentaires. The element is written under the
    /// property name, Commentaires, as the last member of each global comment.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComGlobaux : TextType1 { }
    /// <summary>
    /// The type of the last member of the structure event element, written after the date, the type
    /// and Finalite.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DsEvenOuvrageAssainissement : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComValeurCaracteristique : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ValeurCaracteristique : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComConnexion : TextType1 { }
    /// <summary>
    /// The type of the last member of the point-measure event element, in the same position as
    /// DsEvenOuvrageAssainissement in the structure event.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DsEvenPointMesure : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComEchantillonEffluent : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComOperationPrlvtEffluent : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RefOperationPrlvtEffluent : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComMesureCdEnvirPrlvtEffluent : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RefAnaLabo : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RsRefAnalyse : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComEtatRsAnalyse : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComAnalyse : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RefAnalyseProd : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RsAnalyse : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComPrlvtEffluent : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RefPrlvtEffluentProducteur : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LocPrecisePrlvtEffluent : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ComPointMesureOuvrage : TextType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LbPointMesureOuvrage : TextType1 { }

    // Elements of text content (TextType, Composants/1).
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class NomContact : TextType { }
    /// <summary>
    /// This group derives from TextType and lies in Composants/1, not TextType1 in Composants/5;
    /// NomContact, just above, is the type of ContactElement.NomContact. The element namespace
    /// follows the class declaring the property, so in a contact it is written in fct_assain/4.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class PrenomContact : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class ProfilContact : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DepIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class AdresseContact : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class AdresseEtrangereContact : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class VilleContact : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class FonctionContact : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class TelephoneContact : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class PortableContact : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class FaxContact : TextType { }
    /// <summary>
    /// The type of ContactElement.MelContact, which is written before NomContact because it is
    /// declared first there.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class MelContact : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class MnIntervenant : TextType { }
    /// <summary>
    /// The type of IntervenantElement.NomIntervenant, so each of the six anonymous party subclasses
    /// writes it after CdIntervenant.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class NomIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class NomInternationalIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class StIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class AuteurIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class CommentairesIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class ActivitesIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class URLWebIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class ImmoIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class RueIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class LieuIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class BpIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class CdCedexIntervenant : TextType { }
    /// <summary>
    /// XML names are case-sensitive and the class name is used as written, so CPIntervenant and a
    /// class spelled CpIntervenant would be two different XML types.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class CPIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class VilleIntervenant : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class NomEntr : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class NomEtab : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class LbNAF : TextType { }
    /// <summary>
    /// The type of ServiceElement.NomService, the only member the issuer and recipient service
    /// subclasses write.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class NomService : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class CdService : TextType { }
    /// <summary>
    /// A TextType class in Composants/1. FctAssainScenario.NomScenario is typed with the anonymous
    /// TextType1 class FctAssainScenarioNomScenario instead, so this class does not appear in that
    /// header element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class NomScenario : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class ReferenceFichier : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class ReferenceFichierEnvoi : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DescriptifErreur : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class LocationErreur : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class Jeton : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class NomSI : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class VersionSI : TextType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class AdresseIP : TextType { }

    // Elements of date content (DateType1, Composants/5).
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateCreGroupeParametres : DateType1 { }
    /// <summary>
    /// This group derives from DateType1 in Composants/5, and each class adds nothing, so every
    /// date written through one of them has the content and format DateType1 defines.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateCreUniteMesure : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateCreationSupport : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateCreationMethode : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateCreationFractionAnalysee : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateCreationParametre : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateModificationCot : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DatePassage : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateConformAgglo : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateEcheanceAgglo : DateType1 { }
    /// <summary>
    /// DateFinIndicAgglo and DateDebIndicAgglo are separate types on the same base. The
    /// Fin-before-Deb order of declaration in this file has no effect on output: element order is
    /// set by the properties of the containing class.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinIndicAgglo : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebIndicAgglo : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateConformSysCol : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateEcheanceSysCol : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinIndicSysCol : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebIndicSysCol : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateArreteAgloAssain : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateValidAutosurv : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateMAJSTEU : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateMiseHorServiceOuvrageDepollution : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateMiseServiceOuvrageDepollution : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinIndicSTEU : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebIndicSTEU : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinObligLocPerf : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebObligLocPerf : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateConformSTEU : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateEcheanceSTEU : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinObligEurPerf : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebObligEurPerf : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDinValidArreteAutor : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateArreteAutorDecl : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinValidChargeRef : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebValidChargeRef : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinValiditeCapaciteNom : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebValiditeCapaciteNom : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinFonctionMO : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebFonctionMO : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinValiditeValNom : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebValiditeValNom : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinValiditeCapacites : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebValiditeCapacites : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinFonctionExploitant : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebFonctionExploitant : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinUtilisation : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebutUtilisation : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateMiseHorServiceFile : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateMiseServiceFile : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateMiseHorServiceConnexionEquip : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateMiseServiceConnexionEquip : DateType1 { }
    /// <summary>
    /// The type of CommentairesGlobauxElement.DateFinPeriode, which is written after DateDebPeriode
    /// even though this class is declared first here.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinComGlobaux : DateType1 { }
    /// <summary>
    /// The type of CommentairesGlobauxElement.DateDebPeriode, the second member of each global
    /// comment, after Finalite.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebComGlobaux : DateType1 { }
    /// <summary>
    /// The type of the first member of the structure event element, so each structure event begins
    /// with this date.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateEvenOuvrageAssainissement : DateType1 { }
    /// <summary>
    /// A DateType1 class in Composants/5. The scenario header uses DateFinReference, a DateType
    /// class in Composants/1, so these two reference-period pairs are not interchangeable.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinPeriodeReference : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebutPeriodeReference : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateRetraitConnexion : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateCreationConnexion : DateType1 { }
    /// <summary>
    /// The type of the first member of the point-measure event element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateEvenPointMesure : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateConstitutionEchantillon : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateFinOperationPrlvtEffluent : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateDebOperationPrlvtEffluent : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateMesureCdEnvirPrlvtEffluent : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DateAnalyse : DateType1 { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DatePrlvtEffluent : DateType1 { }

    // Elements of date content (DateType, Composants/1).
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DateCreationIntervenant : DateType { }
    /// <summary>
    /// This group derives from DateType in Composants/1, the same base and namespace as the
    /// scenario header dates below, and unlike the DateType1 group above.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DateDebActEntr : DateType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DateFinActEntr : DateType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DateDebActEtab : DateType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DateFinActEtab : DateType { }
    /// <summary>
    /// The type of FctAssainScenario.DateCreationFichier, written after the scenario code, name and
    /// version.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DateCreationFichier : DateType { }
    /// <summary>
    /// The type of FctAssainScenario.DateDebutReference, written right after DateCreationFichier.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DateDebutReference : DateType { }
    /// <summary>
    /// The type of FctAssainScenario.DateFinReference, which comes after the start date and before
    /// Emetteur.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/1")]
    public class DateFinReference : DateType { }

    // Elements of numeric content (NumericType, Composants/5).
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class PasParPhyQuant : NumericType { }
    /// <summary>
    /// This group derives from NumericType in Composants/5. Formatting and parsing of the number
    /// come from that base, and none of these classes can change them without adding members of its
    /// own.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class BorneBasseParPhyQuant : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class BorneHauteParPhyQuant : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class PasParHydQuant : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class BorneBasseParHydQuant : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class BorneHauteParHydQuant : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ChargeBruteAgglo : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ValIndicAgglo : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NbDeversoirOrage : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ValIndicSysCol : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class SomCapaNom : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class SomChrgMaxEntree : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class CoordYOuvrageDepollution : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class CoordXOuvrageDepollution : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ValIndicSTEU : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ChargeMaxEntreeSTEU : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NbMesuresLocPerf : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class FluxMaxSortieLocPerf : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ValeurMaxSortieLocPerf : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ConMaxSortieLocPerf : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RdtSystemeLocPerf : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class NbMesuresEurPerf : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ValeurMaxSortieEurPerf : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ConMaxSortieEurPerf : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RdtSystemeEurPerf : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ChargeRefPar : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class CapaciteNom : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class CcMaxSortie : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class RdtEliminitionMax : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class FluxNomMaxEntree : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DebitReference : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DebitHorairePointeTempsPluie : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DebitMoyJourTempsPluie : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DebitHorairePointeTempsSec : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DebitMoyenJourTempsSec : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class EffluentAmontConnexionEquip : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ProportionEffluent : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class ProportionEffluentAmont : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class MesureCdEnvirPrlvtEffluent : NumericType { }
    /// <summary>
    /// LDAna, LQAna and LSAna share a base but are three distinct XML types, so an xsi:type tells
    /// them apart when they are held in a member declared as NumericType.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LDAna : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LQAna : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class LSAna : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class IncertAna : NumericType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class DureePrlvtEffluent : NumericType { }

    // Elements of time content (TimeType, Composants/5).
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class HeureConstitutionEchantillon : TimeType { }
    /// <summary>
    /// This group derives from TimeType in Composants/5 and follows the same rules as the other
    /// groups: no members, the class name as XML type name, and the namespace from the attribute.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class HeureMesureCdEnvirPrlvtEffluent : TimeType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class HeureAnalyse : TimeType { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.sandre.eaufrance.fr/Composants/5")]
    public class HeurePrlvtEffluent : TimeType { }
}
