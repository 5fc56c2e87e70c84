/*
 * Builds a SANDRE FCT_ASSAIN export for one Scenario over a fixed time window and returns it as
 * UTF-8 XML bytes. Serialize is the single entry point. It converts the scenario header, then each
 * SewageStructure and each CollectStructure, and descends into their measuring points,
 * prelevements and analyses, event time series paired with their latest comments, and
 * characteristic discharge values (Rejet). Every conversion reads the same StartTime, EndTime and
 * AnalysisFinality set at construction, and renders instants through the injected time service in
 * local time. After XmlSerializer writes the object graph, the text is reparsed, empty elements
 * and elements whose children are all empty (other than RsAnalyse) are pruned, and self-closed
 * RsAnalyse tags are expanded before encoding.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.TimeSeries;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre;

public class SandreSerializer
{
    /// <summary>
    /// Scenario header constants, copied verbatim into CodeScenario, VersionScenario and
    /// NomScenario by ConvertScenario.
    /// </summary>
    private static readonly string scenarioCode = "FCT_ASSAIN";
    private static readonly string scenarioVersion = "4";
    private static readonly string scenarioName = "Autosurveillance des systèmes de collecte et de traitement des eaux usées d'origine urbaine";
    /// <summary>
    /// Tag name used by IsInvalid, which compares local names only, and by the text replacement in
    /// ParseSandreXmlDocument, which matches the exact unprefixed tag text.
    /// </summary>
    private readonly string rsAnalyseLocalName = nameof(RsAnalyse);
    /// <summary>
    /// Converts every exported instant to local time before it is formatted. All date and time
    /// helpers depend on it, so it is checked in the constructor.
    /// </summary>
    private readonly ITimeService timeService;
    /// <summary>
    /// Supplies the SandreSettings singleton read when a structure has wastes, and is passed on to
    /// prelevement queries.
    /// </summary>
    private readonly IExecutionEntityStore entityStore;
    /// <summary>
    /// hierarchyService, dataContainerManager and dataSamplesCommentManager are not validated. They
    /// are only forwarded to prelevement queries or used to fetch event comments.
    /// </summary>
    private readonly IHierarchyService hierarchyService;
    private readonly ITimeSeriesDataContainerManager dataContainerManager;
    private readonly IDataSamplesCommentManager dataSamplesCommentManager;

    /// <summary>
    /// Only timeService and entityStore are checked here. scenario is stored as given, but
    /// Serialize dereferences Scenario.Structures, so it must be non-null by then. The window and
    /// finality cannot change after construction because the setters are private.
    /// </summary>
    public SandreSerializer(Scenario scenario, int finality, DateTime start, DateTime end, ITimeService timeService, IExecutionEntityStore entityStore, IHierarchyService hierarchyService, ITimeSeriesDataContainerManager dataContainerManager, IDataSamplesCommentManager dataSamplesCommentManager)
    {
        ValidationHelper.IsNotNull(timeService);
        ValidationHelper.IsNotNull(entityStore);

        Scenario = scenario;
        AnalysisFinality = finality;
        StartTime = start;
        EndTime = end;
        this.timeService = timeService;
        this.entityStore = entityStore;
        this.hierarchyService = hierarchyService;
        this.dataContainerManager = dataContainerManager;
        this.dataSamplesCommentManager = dataSamplesCommentManager;
    }

    public Scenario Scenario { get; private set; }
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }

    /// <summary>
    /// The decimal text of this value is parsed as a list 344 code for every event, analysis and
    /// global comment, so one serializer instance exports a single finality throughout.
    /// </summary>
    public int AnalysisFinality { get; private set; }

    /// <summary>
    /// Rebuilds the whole document in memory on every call, including the creation date and all
    /// time-series, prelevement and comment queries, so two calls on the same instance can produce
    /// different bytes.
    /// </summary>
    public byte[] Serialize()
    {
        var sandreStructure = new FctAssain()
        {
            Scenario = ConvertScenario()
        };

        List<FctAssainOuvrageDepollution> sewageStructure = new List<FctAssainOuvrageDepollution>();
        List<FctAssainSystemeCollecte> collectStructure = new List<FctAssainSystemeCollecte>();

        // OfType filters by runtime type, so structures of other types in Scenario.Structures are
        // not exported.
        foreach (var structure in this.Scenario.Structures.OfType<SewageStructure>())
        {
            sewageStructure.Add(ConvertSewageStructure(structure));
        }
        // The array is always assigned, and is empty when the scenario has no structure of this
        // type; the same holds for SystemeCollecte below.
        sandreStructure.OuvrageDepollution = sewageStructure.ToArray();

        foreach (var structure in this.Scenario.Structures.OfType<CollectStructure>())
        {
            collectStructure.Add(ConvertCollectStructure(structure));
        }
        sandreStructure.SystemeCollecte = collectStructure.ToArray();

        // The namespace given here becomes the default namespace of the generated elements. The
        // XmlSerializer(Type, string) constructor reuses its generated serializer across calls.
        XmlSerializer serializer = new XmlSerializer(typeof(FctAssain), "http://xml.sandre.eaufrance.fr/scenario/fct_assain/3");

        using (StringWriter m = new StringWriter())
        {
            // Writing to a StringWriter makes the serializer declare utf-16. That declaration
            // disappears when the text is reparsed and printed by XDocument.ToString, so it never
            // contradicts the UTF-8 bytes returned.
            serializer.Serialize(m, sandreStructure);
            string sandreSerializedDocument = m.ToString();
            return ParseSandreXmlDocument(sandreSerializedDocument);
        }
    }

    /// <summary>
    /// Post-processes the serialized text: it drops the elements IsInvalid rejects, reprints the
    /// document, expands self-closed RsAnalyse tags and encodes the result as UTF-8.
    /// </summary>
    private byte[] ParseSandreXmlDocument(string sandreSerializedDocument)
    {
        var xmlDocument = XDocument.Parse(sandreSerializedDocument);
        // Descendants excludes the root, so FctAssain itself is never removed. Remove copies the
        // matches before detaching them, so every element is judged against the tree as
        // serialized. A parent whose children all match goes together with them, but an ancestor
        // is not rechecked after its children are removed.
        xmlDocument.Descendants().Where(e => IsInvalid(e)).Remove();
        // XDocument.ToString indents the output and omits the XML declaration.
        var finalSandreXmlDocument = xmlDocument.ToString();

        // Turns each self-closed RsAnalyse, which XDocument prints for an element without content,
        // into an explicit start and end tag followed by a space. The match is on exact text, so
        // only an unprefixed, attribute-free <RsAnalyse /> is affected.
        finalSandreXmlDocument = finalSandreXmlDocument.Replace($"<{rsAnalyseLocalName} />", $"<{rsAnalyseLocalName}></{rsAnalyseLocalName}> ");
        // Encoding.UTF8.GetBytes adds no byte-order mark, so the bytes start directly with the
        // root element.
        return Encoding.UTF8.GetBytes(finalSandreXmlDocument);
    }

    /// <summary>
    /// Decides removal in three cases. An element other than RsAnalyse that has content is removed
    /// only when it has child elements and every child has no content; text-only elements, and
    /// elements with at least one non-empty child, stay. An element other than RsAnalyse with no
    /// content at all is removed, even if it carries attributes. RsAnalyse is always kept. For
    /// example, a Contact holding only empty MelContact and NomContact goes entirely, while one
    /// whose MelContact has text keeps Contact and loses NomContact.
    /// </summary>
    bool IsInvalid(XElement e)
    {
        if (e.Name.LocalName != rsAnalyseLocalName && !e.IsEmpty)
            return e.HasElements && e.Elements().All(sub => sub.IsEmpty);
        if (e.Name.LocalName != rsAnalyseLocalName)
            return true;

        return false;
    }

    /// <summary>
    /// Pairs one event sample's time and value with the message chosen for it by
    /// GetDataSampleWithComment. Comment is an empty string, never null, when no message exists.
    /// </summary>
    private record DataSampleComment(DateTime Time, double? Value, string Comment);

    /// <summary>
    /// Builds one measuring point of a CollectStructure. It collects the prelevements for the
    /// window, each with its analyses converted in order. For overflow points it also collects
    /// events, one per non-missing sample of the event series, each paired with the latest comment
    /// at the same instant.
    /// </summary>
    private FctAssainSystemeCollectePointMesure ConvertCollectPointMesure(InfluxEntity entity)
    {
        var listPrlvt = new List<FctAssainSystemeCollectePointMesurePrlvt>();
        // The result is dereferenced without a null check, so every measuring point must carry
        // SandreProperties.
        var sandreProperties = entity.GetAttachedProperty<SandreProperties>();

        var prelevements = sandreProperties.GetPrelevements(StartTime, EndTime, entityStore, timeService, hierarchyService, dataContainerManager, dataSamplesCommentManager);

        var mesure = new FctAssainSystemeCollectePointMesure()
        {
            NumeroPointMesure = new NumeroPointMesureOuvrage
            {
                Value = sandreProperties.Code
            },
            LbPointMesure = new LbPointMesureOuvrage
            {
                Value = sandreProperties.Name
            },
            LocGlobalePointMesure = new LocGlobalePointMesureOuvrage { Value = ParseEnum<CodeType47>(sandreProperties.Localisation.ToString()) }
        };

        foreach (Prelevement prelevement in prelevements)
        {
            var listAnalyse = new List<FctAssainSystemeCollectePointMesurePrlvtAnalyse>();
            var prlvt = new FctAssainSystemeCollectePointMesurePrlvt
            {
                DatePrlvt = new DatePrlvtEffluent
                {
                    Value = DateToLocalTimeToString(prelevement.Date)
                },
                Support = new FctAssainSystemeCollectePointMesurePrlvtSupport
                {
                    CdSupport = new CdSupport
                    {
                        Value = prelevement.Support
                    }
                }
            };

            foreach (Analysis analyse in prelevement.Analysis)
            {
                var analyseToAdd = ConvertToCollecteAnalyse(analyse);
                listAnalyse.Add(analyseToAdd);
            }
            prlvt.Analyse = listAnalyse.ToArray();

            listPrlvt.Add(prlvt);
        }
        mesure.Prlvt = listPrlvt.ToArray();

        List<FctAssainSystemeCollectePointMesureEvenPointMesure> listEvenPointMesure = new List<FctAssainSystemeCollectePointMesureEvenPointMesure>();
        // Only SandreOverflowProperties carry an event series. Every other point gets an empty
        // EvenPointMesure array.
        if (sandreProperties is SandreOverflowProperties overflowProperties)
        {
            if (overflowProperties.EventTimeSeries != null)
            {
                // Samples in the window have null or missing values removed before comments are
                // paired, so a comment attached to a removed sample is not exported.
                var eventSamples = overflowProperties.EventTimeSeries.GetDataSamples<double>(StartTime, EndTime).RemoveNullOrMissing().ToList();
                // Find the dataSamplesComments 
                DataSamplesComments? dataSamplesComments = GetDataSamplesComments(overflowProperties.EventTimeSeries, dataContainerManager, dataSamplesCommentManager);
                // Yields one entry per remaining sample, in sample order, with an empty comment
                // where none matches its exact time.
                var dataSampleWithComment = GetDataSampleWithComment(dataSamplesComments, eventSamples);
                foreach (DataSampleComment? dataSample in dataSampleWithComment)
                {
                    var eventPointMesure = new FctAssainSystemeCollectePointMesureEvenPointMesure()
                    {
                        DateEvenPointMesure = new DateEvenPointMesure
                        {
                            Value = DateToLocalTimeToString(dataSample.Time)
                        },
                        TypeEvenPointMesure = new TypeEvenPointMesure { Value = ParseEnum<CodeType279>(dataSample.Value.ToString()) },
                        Finalite = new FinaliteEvenPointMesure { Value = ParseEnum<CodeType344>(AnalysisFinality.ToString()) }
                    };

                    // An empty comment means none was found, and the description element is then
                    // left unset rather than written empty.
                    if (!string.IsNullOrEmpty(dataSample.Comment))
                        eventPointMesure.DsEvenPointMesure = new DsEvenPointMesure { Value = dataSample.Comment };

                    listEvenPointMesure.Add(eventPointMesure);
                }
            }
        }

        mesure.EvenPointMesure = listEvenPointMesure.ToArray();
        return mesure;
    }

    /// <summary>
    /// Same conversion as ConvertCollectPointMesure, for points of a SewageStructure and with
    /// depollution analysis types. No events are read here: EvenPointMesure is always an empty
    /// array.
    /// </summary>
    private FctAssainOuvrageDepollutionPointMesure ConvertDepollutiontPointMesure(InfluxEntity entity)
    {
        var listPrlvt = new List<FctAssainOuvrageDepollutionPointMesurePrlvt>();
        var sandreProperties = entity.GetAttachedProperty<SandreProperties>();

        var prelevements = sandreProperties.GetPrelevements(StartTime, EndTime, entityStore, timeService, hierarchyService, dataContainerManager, dataSamplesCommentManager);

        var mesure = new FctAssainOuvrageDepollutionPointMesure()
        {
            NumeroPointMesure = new NumeroPointMesureOuvrage
            {
                Value = sandreProperties.Code
            },
            LbPointMesure = new LbPointMesureOuvrage
            {
                Value = sandreProperties.Name
            },
            LocGlobalePointMesure = new LocGlobalePointMesureOuvrage { Value = ParseEnum<CodeType47>(sandreProperties.Localisation.ToString()) },
            EvenPointMesure = Array.Empty<FctAssainOuvrageDepollutionPointMesureEvenPointMesure>(),
        };

        foreach (Prelevement prelevement in prelevements)
        {
            var listAnalyses = new List<FctAssainOuvrageDepollutionPointMesurePrlvtAnalyse>();
            var prlvt = new FctAssainOuvrageDepollutionPointMesurePrlvt
            {
                DatePrlvt = new DatePrlvtEffluent
                {
                    Value = DateToLocalTimeToString(prelevement.Date)
                },
                Support = new FctAssainOuvrageDepollutionPointMesurePrlvtSupport
                {
                    CdSupport = new CdSupport
                    {
                        Value = prelevement.Support
                    }
                },
            };

            foreach (Analysis analyse in prelevement.Analysis)
            {
                var analyseToAdd = ConvertToDepollutionAnalyse(analyse);
                listAnalyses.Add(analyseToAdd);

            }
            prlvt.Analyse = listAnalyses.ToArray();
            listPrlvt.Add(prlvt);
        }
        mesure.Prlvt = listPrlvt.ToArray();
        return mesure;
    }

    /// <summary>
    /// Maps one computed Rejet to a characteristic discharge value. The reference period starts on
    /// the local date of rejet.Time and ends ComputePeriod days later, so ComputePeriod 7 gives an
    /// end date 7 days after the start date. PeriodeCalcul is the list 248 code nearest to 7.
    /// </summary>
    private FctAssainOuvrageDepollutionValeurCaracteristiqueRejet ConvertDepollutionWaste(Rejet rejet)
    {
        var valeurCaraRejet = new FctAssainOuvrageDepollutionValeurCaracteristiqueRejet()
        {
            Parametre = new FctAssainOuvrageDepollutionValeurCaracteristiqueRejetParametre
            {
                CdParametre = new CdParametre
                {
                    Value = rejet.Parameter
                }
            },
            Support = new FctAssainOuvrageDepollutionValeurCaracteristiqueRejetSupport
            {
                CdSupport = new CdSupport
                {
                    Value = rejet.Support
                }
            },
            ValeurCaracteristique = new ValeurCaracteristique { Value = DoubleToString(rejet.Value) },
            Destination = new FctAssainOuvrageDepollutionValeurCaracteristiqueRejetDestination
            {
                TypeOuvrageAval = new TypeOuvrageAval
                {
                    Value = rejet.DestinationType.ToSandreFormat()
                }
            },
            DateDebutPeriodeReference = new DateDebutPeriodeReference { Value = DateToLocalTimeToString(rejet.Time) },
            DateFinPeriodeReference = new DateFinPeriodeReference { Value = DateToLocalTimeToString(rejet.Time.AddDays(rejet.ComputePeriod)) },
            PeriodeCalcul = new PeriodeCalculValeurCaracteristique { Value = ToPeriodeCalcul(rejet.ComputePeriod) }
        };

        // Unit and downstream code are attached only when they contain non-whitespace text;
        // otherwise the element is omitted.
        if (!string.IsNullOrWhiteSpace(rejet.Unit))
            valeurCaraRejet.UniteMesure = new FctAssainOuvrageDepollutionValeurCaracteristiqueRejetUniteMesure { CdUniteMesure = new CdUniteMesure { Value = rejet.Unit } };

        if (!string.IsNullOrWhiteSpace(rejet.DestinationCode))
            valeurCaraRejet.Destination.CdOuvrageAval = new CdOuvrageAval { Value = rejet.DestinationCode };

        return valeurCaraRejet;
    }

    /// <summary>
    /// Same mapping as ConvertDepollutionWaste, into the collection-system types. The initializer
    /// order here differs, but XmlSerializer orders elements by the class definition, not by
    /// assignment order.
    /// </summary>
    private FctAssainSystemeCollecteValeurCaracteristiqueRejet ConvertCollectWaste(Rejet rejet)
    {
        var valeurCaraRejet = new FctAssainSystemeCollecteValeurCaracteristiqueRejet()
        {
            Parametre = new FctAssainSystemeCollecteValeurCaracteristiqueRejetParametre()
            {
                CdParametre = new CdParametre
                {
                    Value = rejet.Parameter
                }
            },
            Support = new FctAssainSystemeCollecteValeurCaracteristiqueRejetSupport
            {
                CdSupport = new CdSupport
                {
                    Value = rejet.Support
                }
            },
            Destination = new FctAssainSystemeCollecteValeurCaracteristiqueRejetDestination
            {
                TypeOuvrageAval = new TypeOuvrageAval
                {
                    Value = rejet.DestinationType.ToSandreFormat()
                }
            },
            ValeurCaracteristique = new ValeurCaracteristique { Value = DoubleToString(rejet.Value) },
            DateDebutPeriodeReference = new DateDebutPeriodeReference { Value = DateToLocalTimeToString(rejet.Time) },
            DateFinPeriodeReference = new DateFinPeriodeReference { Value = DateToLocalTimeToString(rejet.Time.AddDays(rejet.ComputePeriod)) },
            PeriodeCalcul = new FctAssainSystemeCollecteValeurCaracteristiqueRejetPeriodeCalcul { Value = ToPeriodeCalcul(rejet.ComputePeriod) },
        };

        if (!string.IsNullOrWhiteSpace(rejet.Unit))
            valeurCaraRejet.UniteMesure = new FctAssainSystemeCollecteValeurCaracteristiqueRejetUniteMesure { CdUniteMesure = new CdUniteMesure { Value = rejet.Unit } };

        if (!string.IsNullOrWhiteSpace(rejet.DestinationCode))
            valeurCaraRejet.Destination.CdOuvrageAval = new CdOuvrageAval { Value = rejet.DestinationCode };

        return valeurCaraRejet;
    }

    /// <summary>
    /// Builds the document header: fixed scenario identity, creation date, reference window, and
    /// optionally issuer and recipient.
    /// </summary>
    private FctAssainScenario ConvertScenario()
    {
        FctAssainScenario scenario = new FctAssainScenario()
        {
            CodeScenario = new FctAssainScenarioCodeScenario { Value = scenarioCode },
            NomScenario = new FctAssainScenarioNomScenario { Value = scenarioName },
            VersionScenario = new FctAssainScenarioVersionScenario { Value = scenarioVersion },
            DateCreationFichier = new DateCreationFichier { Value = DateToLocalTimeToString(DateTimeHelper.UtcNowInSeconds) },
            DateDebutReference = new DateDebutReference { Value = DateToLocalTimeToString(StartTime) },
            DateFinReference = new DateFinReference { Value = DateToLocalTimeToString(EndTime) },
        };

        // When Issuer is null, no Emetteur is written, and neither analysis converter writes a
        // Producteur.
        if (Scenario.Issuer != null)
        {
            scenario.Emetteur = new FctAssainScenarioEmetteur
            {
                CdIntervenant = new CdIntervenant { Value = Scenario.Issuer.Code, schemeAgencyID = "SIRET" },
                NomIntervenant = new NomIntervenant { Value = Scenario.Issuer.Name },
                BpIntervenant = new BpIntervenant { Value = Scenario.Issuer.PostDetail },
                ImmoIntervenant = new ImmoIntervenant { Value = Scenario.Issuer.Building },
                RueIntervenant = new RueIntervenant { Value = Scenario.Issuer.Street },
                LieuIntervenant = new LieuIntervenant { Value = Scenario.Issuer.Locality },
                VilleIntervenant = new VilleIntervenant { Value = Scenario.Issuer.City },
            };

            if (!string.IsNullOrWhiteSpace(Scenario.Issuer.Service))
                scenario.Emetteur.Service = new FctAssainScenarioEmetteurService { NomService = new NomService { Value = Scenario.Issuer.Service } };

            // Contact is written when either part is present, so one of MelContact or NomContact
            // may be empty and then pruned.
            if (!string.IsNullOrWhiteSpace(Scenario.Issuer.ContactMail) || !string.IsNullOrWhiteSpace(Scenario.Issuer.ContactName))
                scenario.Emetteur.Contact = new FctAssainScenarioEmetteurContact
                {
                    MelContact = new MelContact { Value = Scenario.Issuer.ContactMail },
                    NomContact = new NomContact { Value = Scenario.Issuer.ContactName },
                };
        }

        // Recipient is mapped exactly like Issuer, but has no counterpart at analysis level.
        if (Scenario.Recipient != null)
        {
            scenario.Destinataire = new FctAssainScenarioDestinataire
            {
                CdIntervenant = new CdIntervenant { Value = Scenario.Recipient.Code, schemeAgencyID = "SIRET" },
                NomIntervenant = new NomIntervenant { Value = Scenario.Recipient.Name },
                BpIntervenant = new BpIntervenant { Value = Scenario.Recipient.PostDetail },
                ImmoIntervenant = new ImmoIntervenant { Value = Scenario.Recipient.Building },
                RueIntervenant = new RueIntervenant { Value = Scenario.Recipient.Street },
                LieuIntervenant = new LieuIntervenant { Value = Scenario.Recipient.Locality },
                VilleIntervenant = new VilleIntervenant { Value = Scenario.Recipient.City },
            };

            if (!string.IsNullOrWhiteSpace(Scenario.Recipient.Service))
                scenario.Destinataire.Service = new FctAssainScenarioDestinataireService { NomService = new NomService { Value = Scenario.Recipient.Service } };

            if (!string.IsNullOrWhiteSpace(Scenario.Recipient.ContactMail) || !string.IsNullOrWhiteSpace(Scenario.Recipient.ContactName))
                scenario.Destinataire.Contact = new FctAssainScenarioDestinataireContact
                {
                    MelContact = new MelContact { Value = Scenario.Recipient.ContactMail },
                    NomContact = new NomContact { Value = Scenario.Recipient.ContactName },
                };
        }

        return scenario;
    }

    /// <summary>
    /// Maps a SewageStructure's identity, municipality, type and nature, then lets each helper
    /// below fill one further part of the same object.
    /// </summary>
    private FctAssainOuvrageDepollution ConvertSewageStructure(SewageStructure structure)
    {
        var sewageStructure = new FctAssainOuvrageDepollution()
        {
            CdOuvrageDepollution = new CdOuvrageDepollution
            {
                Value = structure.Code
            },
            NomOuvrageDepollution = new FctAssainOuvrageDepollutionNomOuvrageDepollution
            {
                Value = structure.Name
            },
            Commune = new FctAssainOuvrageDepollutionCommune
            {
                CdCommune = new CdCommune
                {
                    Value = structure.INSEENumber
                },
                LbCommune = new LbCommune { Value = structure.Municipality }
            },
            TypeOuvrageDepollution = new TypeOuvrageDepollution
            {
                Value = structure.Type.ToSandreFormat(),
                listID = null
            },
            NatureSystTraitementEauxUsees = new NatureSystTraitementEauxUsees
            {
                Value = structure.Nature.ToSandreFormat(),
                listID = null
            }
        };

        // Each helper sets a different property of sewageStructure, so their order only decides
        // the order in which data are fetched.
        ProcessGlobalComment(structure, sewageStructure);

        ProcessEventTimeSeries(structure, sewageStructure);

        AppendContractingAuthority(structure, sewageStructure);

        AppendExploitant(structure, sewageStructure);

        AppendMeasuringPoints(structure, sewageStructure);

        AppendValeurCaracteristiqueRejet(structure, sewageStructure);

        return sewageStructure;
    }

    /// <summary>
    /// A non-empty structure comment becomes a single global comment covering the whole export
    /// window, tagged with the serializer's finality. With no comment, CommentairesGlobaux stays
    /// unset.
    /// </summary>
    private void ProcessGlobalComment(SewageStructure structure, FctAssainOuvrageDepollution sewageStructure)
    {
        if (!String.IsNullOrEmpty(structure.Comment))
            sewageStructure.CommentairesGlobaux = new[]
                {
                        new FctAssainOuvrageDepollutionCommentairesGlobaux
                        {
                            Finalite = new FinaliteComGlobaux
                            {
                                Value = ParseEnum<CodeType344>(AnalysisFinality.ToString())
                            },
                            DateDebPeriode = new DateDebComGlobaux { Value = DateToLocalTimeToString(StartTime) },
                            DateFinPeriode = new DateFinComGlobaux { Value = DateToLocalTimeToString(EndTime) },
                            Commentaires = new ComGlobaux { Value = structure.Comment },
                        }
                };
    }

    /// <summary>
    /// Without an event series, EvenOuvrageAssainissement is left unset. Otherwise it receives one
    /// entry per non-missing sample in the window and is assigned even when that list is empty.
    /// Dates keep only the local day, and each value is mapped to list 279 as in
    /// ConvertCollectPointMesure.
    /// </summary>
    private void ProcessEventTimeSeries(SewageStructure structure, FctAssainOuvrageDepollution sewageStructure)
    {
        if (structure.EventTimeSeries != null)
        {
            List<FctAssainOuvrageDepollutionEvenOuvrageAssainissement> eventOuvrageAssainissements = new List<FctAssainOuvrageDepollutionEvenOuvrageAssainissement>();
            var eventsValueSample = structure.EventTimeSeries.GetDataSamples<double>(StartTime, EndTime).RemoveNullOrMissing().ToList();

            // Find the dataSamplesComments 
            DataSamplesComments? dataSamplesComments = GetDataSamplesComments(structure.EventTimeSeries, dataContainerManager, dataSamplesCommentManager);
            var dataSampleWithComment = GetDataSampleWithComment(dataSamplesComments, eventsValueSample );

            foreach (DataSampleComment eventSample in dataSampleWithComment)
            {
                var eventAssainissement = new FctAssainOuvrageDepollutionEvenOuvrageAssainissement
                {
                    DateEvenOuvrageAssainissement = new DateEvenOuvrageAssainissement { Value = DateToLocalTimeToString(eventSample.Time) },
                    TypeEvenOuvrageAssainissement = new TypeEvenOuvrageAssainissement { Value = ParseEnum<CodeType279>(eventSample.Value.ToString()) },
                    Finalite = new FinaliteEvenOuvrageAssainissement { Value = ParseEnum<CodeType344>(AnalysisFinality.ToString()) },
                };

                if (!String.IsNullOrEmpty(eventSample.Comment))
                    eventAssainissement.DsEvenOuvrageAssainissement = new DsEvenOuvrageAssainissement { Value = eventSample.Comment };

                eventOuvrageAssainissements.Add(eventAssainissement);
            }

            sewageStructure.EvenOuvrageAssainissement = eventOuvrageAssainissements.ToArray();
        }
    }

    /// <summary>
    /// Only the code, tagged with the SIRET scheme, and the name are exported. A null
    /// ContractingAuthority leaves MaitreDOuvrage unset.
    /// </summary>
    private void AppendContractingAuthority(SewageStructure structure, FctAssainOuvrageDepollution sewageStructure)
    {
        if (structure.ContractingAuthority != null)
        {
            sewageStructure.MaitreDOuvrage = new FctAssainOuvrageDepollutionMaitreDOuvrage
            {
                CdIntervenant = new CdIntervenant { Value = structure.ContractingAuthority.Code, schemeAgencyID = "SIRET" },
                NomIntervenant = new NomIntervenant { Value = structure.ContractingAuthority.Name }
            };
        }
    }

    /// <summary>
    /// Same rule as AppendContractingAuthority, applied to Operator and Exploitant.
    /// </summary>
    private void AppendExploitant(SewageStructure structure, FctAssainOuvrageDepollution sewageStructure)
    {
        if (structure.Operator != null)
        {
            sewageStructure.Exploitant = new FctAssainOuvrageDepollutionExploitant
            {
                CdIntervenant = new CdIntervenant { Value = structure.Operator.Code, schemeAgencyID = "SIRET" },
                NomIntervenant = new NomIntervenant { Value = structure.Operator.Name }
            };
        }
    }

    /// <summary>
    /// Always assigns the array, which is empty when there are no measuring points. Each point
    /// triggers its own prelevement query.
    /// </summary>
    private void AppendMeasuringPoints(SewageStructure structure, FctAssainOuvrageDepollution sewageStructure)
    {
        List<FctAssainOuvrageDepollutionPointMesure> pointsMesure = new List<FctAssainOuvrageDepollutionPointMesure>();
        foreach (InfluxEntity mesure in structure.MeasuringPoints)
        {
            var mesureToAdd = ConvertDepollutiontPointMesure(mesure);
            pointsMesure.Add(mesureToAdd);
        }
        sewageStructure.PointMesure = pointsMesure.ToArray();
    }

    /// <summary>
    /// WasteCollection must be non-null. Settings are read once per structure and only when there
    /// are wastes; with none, ValeurCaracteristiqueRejet stays unset. Each SandreWaste can yield
    /// several Rejet values for the window, and they are flattened into one array in waste order.
    /// </summary>
    private void AppendValeurCaracteristiqueRejet(SewageStructure structure, FctAssainOuvrageDepollution sewageStructure)
    {
        if (structure.WasteCollection.Count > 0)
        {
            var settings = entityStore.GetSingleton<SandreSettings>();
            List<FctAssainOuvrageDepollutionValeurCaracteristiqueRejet> caraWasteList = new List<FctAssainOuvrageDepollutionValeurCaracteristiqueRejet>();
            foreach (SandreWaste wasteCollection in structure.WasteCollection)
            {
                foreach (Rejet rejet in wasteCollection.GetRejets(StartTime, EndTime, settings, timeService))
                {
                    var rejetToAdd = ConvertDepollutionWaste(rejet);
                    caraWasteList.Add(rejetToAdd);
                }
            }
            sewageStructure.ValeurCaracteristiqueRejet = caraWasteList.ToArray();
        }
    }


    /// <summary>
    /// Mirrors ConvertSewageStructure for a CollectStructure, with the comment, measuring-point and
    /// waste steps written inline. It exports no contracting authority, operator or structure-level
    /// events; events come only from overflow measuring points.
    /// </summary>
    private FctAssainSystemeCollecte ConvertCollectStructure(CollectStructure structure)
    {
        var collectStructure = new FctAssainSystemeCollecte()
        {
            CdSystemeCollecte = new CdSystemeCollecte
            {
                Value = structure.Code
            },
            LbSystemeCollecte = new FctAssainSystemeCollecteLbSystemeCollecte
            {
                Value = structure.Name
            },
            AgglomerationAssainissement = new FctAssainSystemeCollecteAgglomerationAssainissement
            {
                CdAgglomerationAssainissement = new CdAgglomerationAssainissement
                {
                    Value = structure.CityCode
                },
                NomAgglomerationAssainissement = new NomAgglomerationAssainissement
                {
                    Value = structure.CityName
                }
            }
        };

        if (!String.IsNullOrEmpty(structure.Comment))
            collectStructure.CommentairesGlobaux = new[]
            {
                        new FctAssainSystemeCollecteCommentairesGlobaux
                        {
                            Finalite = new FinaliteComGlobaux
                            {
                                Value = ParseEnum<CodeType344>(AnalysisFinality.ToString())
                            },
                            DateDebPeriode = new DateDebComGlobaux { Value = DateToLocalTimeToString(StartTime) },
                            DateFinPeriode = new DateFinComGlobaux { Value = DateToLocalTimeToString(EndTime) },
                            Commentaires = new ComGlobaux { Value = structure.Comment },
                        }
            };

        List<FctAssainSystemeCollectePointMesure> pointMesure = new List<FctAssainSystemeCollectePointMesure>();
        foreach (InfluxEntity entity in structure.MeasuringPoints)
        {
            var pointToAdd = ConvertCollectPointMesure(entity);
            pointMesure.Add(pointToAdd);
        }
        // Always assigned, and empty when there are no measuring points.
        collectStructure.PointMesure = pointMesure.ToArray();

        // Unlike measuring points, the waste array stays unset rather than empty when there are no
        // wastes.
        if (structure.WasteCollection.Count > 0)
        {
            var settings = entityStore.GetSingleton<SandreSettings>();
            List<FctAssainSystemeCollecteValeurCaracteristiqueRejet> caraWasteList = new List<FctAssainSystemeCollecteValeurCaracteristiqueRejet>();
            foreach (SandreWaste wasteCollection in structure.WasteCollection)
            {
                foreach (Rejet rejet in wasteCollection.GetRejets(StartTime, EndTime, settings, timeService))
                {
                    var rejetToAdd = ConvertCollectWaste(rejet);
                    caraWasteList.Add(rejetToAdd);
                }
            }
            collectStructure.ValeurCaracteristiqueRejet = caraWasteList.ToArray();
        }

        return collectStructure;
    }

    /// <summary>
    /// Builds one analysis of a collection-system prelevement. Each coded text field is resolved
    /// against its list by ParseEnum. Date and time come from the sample instant in local time, and
    /// the reported result may be replaced by a limit depending on Remark.
    /// </summary>
    private FctAssainSystemeCollectePointMesurePrlvtAnalyse ConvertToCollecteAnalyse(Analysis analyse)
    {
        var analyseToAdd = new FctAssainSystemeCollectePointMesurePrlvtAnalyse
        {
            AccreAna = new AccreAna { Value = ParseEnum<CodeType299>(analyse.Accreditation) },
            CdRemAnalyse = new FctAssainSystemeCollectePointMesurePrlvtAnalyseCdRemAnalyse { Value = ParseEnum<CodeType155>(analyse.Remark) },
            ComAna = new ComAnalyse { Value = analyse.Comment?.Message },
            DateAnalyse = new DateAnalyse { Value = DateToLocalTimeToString(analyse.Sample.Time) },
            HeureAnalyse = new HeureAnalyse { Value = TimeToLocalTimeToString(analyse.Sample.Time) },
            FractionAnalysee = new FctAssainSystemeCollectePointMesurePrlvtAnalyseFractionAnalysee { CdFractionAnalysee = new CdFractionAnalysee { Value = analyse.AnalysedFraction } },
            InSituAnalyse = new InSituAnalyse { Value = ParseEnum<CodeType156>(analyse.InSitu) },
            Laboratoire = new FctAssainSystemeCollectePointMesurePrlvtAnalyseLaboratoire
            {
                CdIntervenant = new CdIntervenant
                {
                    Value = analyse.LabCode,
                    schemeAgencyID = "SIRET"
                },
                NomIntervenant = new NomIntervenant { Value = analyse.LabName },
            },
            Parametre = new FctAssainSystemeCollectePointMesurePrlvtAnalyseParametre { CdParametre = new CdParametre { Value = analyse.ParameterCode } },
            QualRsAnalyse = new QualRsAnalyse { Value = ParseEnum<CodeType414>(analyse.Quality) },
            StatutRsAnalyse = new StatutRsAnalyse { Value = ParseEnum<CodeType461>(analyse.Status) },
            UniteMesure = new FctAssainSystemeCollectePointMesurePrlvtAnalyseUniteMesure { CdUniteMesure = new CdUniteMesure { Value = analyse.Unit } },
            FinaliteAnalyse = new FinaliteAnalyse { Value = ParseEnum<CodeType344>(AnalysisFinality.ToString()) }
        };

        if (Scenario.Issuer != null)
        {
            analyseToAdd.Producteur = new FctAssainSystemeCollectePointMesurePrlvtAnalyseProducteur { CdIntervenant = new CdIntervenant { Value = Scenario.Issuer.Code, schemeAgencyID = "SIRET" }, NomIntervenant = new NomIntervenant { Value = Scenario.Issuer.Name } };
        }

        // The result starts as the raw sample value and is replaced by a limit only when Remark
        // matches and that limit exists. The three remark codes differ, so at most one replacement
        // applies. For example, Remark "2", DetectionLimit 0.05 and a sample of 0.01 report 0.05.
        double measureValue = analyse.Sample.Value;
        if (analyse.DetectionLimit != null)
        {
            // Limits are always written when present, unrounded and in invariant culture, whatever
            // the remark.
            analyseToAdd.LDAna = new LDAna { Value = DoubleToString(analyse.DetectionLimit.Value) };

            if (analyse.Remark == "2") //Remark says that the value is inferior to Limit of detection
                measureValue = analyse.DetectionLimit.Value;
        }

        if (analyse.SaturationLimit != null)
        {
            analyseToAdd.LSAna = new LSAna { Value = DoubleToString(analyse.SaturationLimit.Value) };
            if (analyse.Remark == "3") //Remark says that the value is superior to Limit of saturation
                measureValue = analyse.SaturationLimit.Value;
        }

        if (analyse.QuantificationLimit != null)
        {
            analyseToAdd.LQAna = new LQAna { Value = DoubleToString(analyse.QuantificationLimit.Value) };
            if (analyse.Remark == "7") //Remark says that the value is inferior to limit of quantification
                measureValue = analyse.QuantificationLimit.Value;
        }

        // An invalid or missing sample yields an empty RsAnalyse, even when a limit would have
        // replaced it. RsAnalyse is never pruned, so the element stays in the document.
        if (analyse.Sample.IsValidAndNotMissing())
        {
            // Math.Round rounds half to even by default, so 0.125 with DecimalOffset 2 gives 0.12.
            // A DecimalOffset outside 0 to 15 makes Math.Round throw.
            double roundMeasureValue = Math.Round(measureValue, analyse.DecimalOffset);
            analyseToAdd.RsAnalyse = new RsAnalyse { Value = DoubleToString(roundMeasureValue) };
        }
        else
        {
            analyseToAdd.RsAnalyse = new RsAnalyse { Value = string.Empty };
        }

        return analyseToAdd;
    }

    /// <summary>
    /// Same mapping as ConvertToCollecteAnalyse, into the depollution types. Producteur is set
    /// inline under the same null rule on Scenario.Issuer.
    /// </summary>
    private FctAssainOuvrageDepollutionPointMesurePrlvtAnalyse ConvertToDepollutionAnalyse(Analysis analyse)
    {
        var analyseToAdd = new FctAssainOuvrageDepollutionPointMesurePrlvtAnalyse
        {
            AccreAna = new AccreAna { Value = ParseEnum<CodeType299>(analyse.Accreditation) },
            CdRemAnalyse = new FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseCdRemAnalyse { Value = ParseEnum<CodeType155>(analyse.Remark) },
            ComAna = new ComAnalyse { Value = analyse.Comment?.Message },
            DateAnalyse = new DateAnalyse { Value = DateToLocalTimeToString(analyse.Sample.Time) },
            HeureAnalyse = new HeureAnalyse { Value = TimeToLocalTimeToString(analyse.Sample.Time) },
            FractionAnalysee = new FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseFractionAnalysee { CdFractionAnalysee = new CdFractionAnalysee { Value = analyse.AnalysedFraction } },
            InSituAnalyse = new InSituAnalyse { Value = ParseEnum<CodeType156>(analyse.InSitu) },
            Laboratoire = new FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseLaboratoire
            {
                CdIntervenant = new CdIntervenant
                {
                    Value = analyse.LabCode,
                    schemeAgencyID = "SIRET"
                },
                NomIntervenant = new NomIntervenant { Value = analyse.LabName },
            },
            Parametre = new FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseParametre { CdParametre = new CdParametre { Value = analyse.ParameterCode } },
            Producteur = Scenario.Issuer == null ? null : new FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseProducteur { CdIntervenant = new CdIntervenant { Value = Scenario.Issuer.Code, schemeAgencyID = "SIRET" }, NomIntervenant = new NomIntervenant { Value = Scenario.Issuer.Name } },
            QualRsAnalyse = new QualRsAnalyse { Value = ParseEnum<CodeType414>(analyse.Quality) },
            StatutRsAnalyse = new StatutRsAnalyse { Value = ParseEnum<CodeType461>(analyse.Status) },
            UniteMesure = new FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseUniteMesure { CdUniteMesure = new CdUniteMesure { Value = analyse.Unit } },
            FinaliteAnalyse = new FinaliteAnalyse { Value = ParseEnum<CodeType344>(AnalysisFinality.ToString()) }
        };

        // Limit replacement and rounding follow the same rules as ConvertToCollecteAnalyse, so the
        // two blocks must be changed together.
        double measureValue = analyse.Sample.Value;
        if (analyse.DetectionLimit != null)
        {
            analyseToAdd.LDAna = new LDAna { Value = DoubleToString(analyse.DetectionLimit.Value) };
            if (analyse.Remark == "2") //Remark says that the value is inferior to Limit of detection
                measureValue = analyse.DetectionLimit.Value;
        }

        if (analyse.SaturationLimit != null)
        {
            analyseToAdd.LSAna = new LSAna { Value = DoubleToString(analyse.SaturationLimit.Value) };
            if (analyse.Remark == "3") //Remark says that the value is superior to Limit of saturation
                measureValue = analyse.SaturationLimit.Value;
        }

        if (analyse.QuantificationLimit != null)
        {
            analyseToAdd.LQAna = new LQAna { Value = DoubleToString(analyse.QuantificationLimit.Value) };
            if (analyse.Remark == "7") //Remark says that the value is inferior to limit of quantification
                measureValue = analyse.QuantificationLimit.Value;
        }

        if (analyse.Sample.IsValidAndNotMissing())
        {
            double roundMeasureValue = Math.Round(measureValue, analyse.DecimalOffset);
            analyseToAdd.RsAnalyse = new RsAnalyse { Value = DoubleToString(roundMeasureValue) };
        }
        else
        {
            analyseToAdd.RsAnalyse = new RsAnalyse { Value = string.Empty };
        }

        return analyseToAdd;
    }

    /// <summary>
    /// The instant is converted to local time first, so a late-evening UTC instant can land on the
    /// next local date; then only the date part is kept.
    /// </summary>
    private string DateToLocalTimeToString(DateTime date)
    {
        return timeService.ConvertTimeToLocal(date).ToString("yyyy-MM-dd");
    }

    private string TimeToLocalTimeToString(DateTime date)
    {
        // 24-hour clock with whole seconds; fractions of a second are dropped.
        return timeService.ConvertTimeToLocal(date).ToString("HH:mm:ss");
    }

    /// <summary>
    /// Invariant culture keeps '.' as the decimal separator whatever the server culture. Very small
    /// or very large values come out in exponent form; for example, 0.00001 gives "1E-05".
    /// </summary>
    private string DoubleToString(double value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    private T ParseEnum<T>(string value)
    {
        // A code of the list is the member's XmlEnum name ("0" is Item0 wherever Item0 stands);
        // other text is parsed case-insensitively as a member name. It throws when the value is
        // null, empty or not a member, which aborts the whole export. A numeric string that is no
        // code of the list is still mapped to the underlying value.
        var code = typeof(T).GetFields().FirstOrDefault(f => f.GetCustomAttributes(typeof(XmlEnumAttribute), false).OfType<XmlEnumAttribute>().Any(a => a.Name == value));
        return code != null ? (T)code.GetValue(null)! : (T)Enum.Parse(typeof(T), value, true);
    }

    private CodeType248 ToPeriodeCalcul(int days)
    {
        // List 248 codes 0, 1, 7, 15, 30, 60, 90, 180, 360 and 365 days only: a period is given
        // the nearest code, so a month of 28 to 31 days is coded 30 and a leap year 365.
        return Enum.GetValues<CodeType248>().OrderBy(code => Math.Abs(int.Parse(code.ToString().Substring("Item".Length)) - days)).First();
    }

    /// <summary>
    /// Attaches to each sample the message of the most recently updated comment recorded at the
    /// same instant. Samples without a comment get an empty string, and the result keeps the input
    /// order and length.
    /// </summary>
    private List<DataSampleComment> GetDataSampleWithComment(DataSamplesComments samplesComments, List<DataSample<double>> samples)
    {
        var dataSampleComments = new List<DataSampleComment>();
        // For each comment time, the comments are sorted ascending by UpdatedDateTime and the last
        // one is taken. Times with no comments are dropped. ToDictionary requires the comment
        // times to be distinct. A null container or a null Times list gives an empty map.
        var comments = samplesComments?.Times?.Select(commentTime => (commentTime.Time, commentTime.Comments.OrderBy(c => c.UpdatedDateTime).LastOrDefault())).Where(dsComment => dsComment.Item2 is not null).ToDictionary(c => c.Time, c => c.Item2) ?? new Dictionary<DateTime, DataSamplesComment>();

        samples.ForEach(ds =>
        {
            string comment = string.Empty;
            DataSamplesComment messageComment = null;
            // DateTime equality compares ticks and ignores Kind, so a comment time that differs
            // from the sample by any fraction is not matched.
            if (comments.TryGetValue(ds.Time, out messageComment))
            {
                comment = messageComment != null ? messageComment.Message : String.Empty;
            }

            dataSampleComments.Add(new DataSampleComment(ds.Time, ds.Value, comment));

        });
        return dataSampleComments;
    }

    /// <summary>
    /// Returns the comments stored for timeSeries within [StartTime, EndTime]. A null series gets
    /// an empty container without any query. The default data container is fetched again on every
    /// call, and each asynchronous call is passed through AsyncHelper.RunSynchronously so the
    /// caller receives the result directly.
    /// </summary>
    private DataSamplesComments? GetDataSamplesComments(ScalarTimeSeries timeSeries, ITimeSeriesDataContainerManager dataContainerManager, IDataSamplesCommentManager dataSamplesCommentManager)
    {
        if (timeSeries is null) return new DataSamplesComments();

        var dataSamplesCommentCriteria = new DataSamplesCommentCriteria(new IntervalTime(StartTime, EndTime));
        var dataContainer = AsyncHelper.RunSynchronously(() => dataContainerManager.GetDefaultAsync());
        return AsyncHelper.RunSynchronously(() => dataSamplesCommentManager.FindAsync(dataContainer, timeSeries, dataSamplesCommentCriteria));
    }
}
