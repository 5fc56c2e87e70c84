namespace FendaVia.Influx.Monitoring.Sandre {
    /// <summary>
    ///   Classe de ressource fortement typée destinée, entre autres choses, à la recherche de chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SandreResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SandreResource() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FendaVia.Influx.Monitoring.Sandre.SandreResource", typeof(SandreResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A1.
        /// </summary>
        internal static string A1 {
            get {
                return ResourceManager.GetString("A1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A2.
        /// </summary>
        internal static string A2 {
            get {
                return ResourceManager.GetString("A2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A3.
        /// </summary>
        internal static string A3 {
            get {
                return ResourceManager.GetString("A3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A4.
        /// </summary>
        internal static string A4 {
            get {
                return ResourceManager.GetString("A4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A5.
        /// </summary>
        internal static string A5 {
            get {
                return ResourceManager.GetString("A5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A6.
        /// </summary>
        internal static string A6 {
            get {
                return ResourceManager.GetString("A6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A7.
        /// </summary>
        internal static string A7 {
            get {
                return ResourceManager.GetString("A7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A8.
        /// </summary>
        internal static string A8 {
            get {
                return ResourceManager.GetString("A8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Accreditation.
        /// </summary>
        internal static string Accreditation {
            get {
                return ResourceManager.GetString("Accreditation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Accreditations.
        /// </summary>
        internal static string Accreditations {
            get {
                return ResourceManager.GetString("Accreditations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à AggregateOnExportPeriod.
        /// </summary>
        internal static string AggregateOnExportPeriod {
            get {
                return ResourceManager.GetString("AggregateOnExportPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à AggregationFunction.
        /// </summary>
        internal static string AggregationFunction {
            get {
                return ResourceManager.GetString("AggregationFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à AggregationRequired.
        /// </summary>
        internal static string AggregationRequired {
            get {
                return ResourceManager.GetString("AggregationRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à AnalyzedFraction.
        /// </summary>
        internal static string AnalyzedFraction {
            get {
                return ResourceManager.GetString("AnalyzedFraction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autosurvreglementaire.
        /// </summary>
        internal static string Autosurvreglementaire {
            get {
                return ResourceManager.GetString("Autosurvreglementaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bilan24h.
        /// </summary>
        internal static string Bilan24h {
            get {
                return ResourceManager.GetString("Bilan24h", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Building.
        /// </summary>
        internal static string Building {
            get {
                return ResourceManager.GetString("Building", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cadmium.
        /// </summary>
        internal static string Cadmium {
            get {
                return ResourceManager.GetString("Cadmium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CarboneOrganique.
        /// </summary>
        internal static string CarboneOrganique {
            get {
                return ResourceManager.GetString("CarboneOrganique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chaux.
        /// </summary>
        internal static string Chaux {
            get {
                return ResourceManager.GetString("Chaux", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ChemicalPollution.
        /// </summary>
        internal static string ChemicalPollution {
            get {
                return ResourceManager.GetString("ChemicalPollution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chlorures.
        /// </summary>
        internal static string Chlorures {
            get {
                return ResourceManager.GetString("Chlorures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chrome.
        /// </summary>
        internal static string Chrome {
            get {
                return ResourceManager.GetString("Chrome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à City.
        /// </summary>
        internal static string City {
            get {
                return ResourceManager.GetString("City", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CityCode.
        /// </summary>
        internal static string CityCode {
            get {
                return ResourceManager.GetString("CityCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CityName.
        /// </summary>
        internal static string CityName {
            get {
                return ResourceManager.GetString("CityName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Code.
        /// </summary>
        internal static string Code {
            get {
                return ResourceManager.GetString("Code", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CodeRequiredForMeasuringPoint.
        /// </summary>
        internal static string CodeRequiredForMeasuringPoint {
            get {
                return ResourceManager.GetString("CodeRequiredForMeasuringPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CollectionSystem.
        /// </summary>
        internal static string CollectionSystem {
            get {
                return ResourceManager.GetString("CollectionSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CollectStructure.
        /// </summary>
        internal static string CollectStructure {
            get {
                return ResourceManager.GetString("CollectStructure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comment.
        /// </summary>
        internal static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Composting.
        /// </summary>
        internal static string Composting {
            get {
                return ResourceManager.GetString("Composting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Conductivite.
        /// </summary>
        internal static string Conductivite {
            get {
                return ResourceManager.GetString("Conductivite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ConsoEnergie.
        /// </summary>
        internal static string ConsoEnergie {
            get {
                return ResourceManager.GetString("ConsoEnergie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ContactMail.
        /// </summary>
        internal static string ContactMail {
            get {
                return ResourceManager.GetString("ContactMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ContactName.
        /// </summary>
        internal static string ContactName {
            get {
                return ResourceManager.GetString("ContactName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ContractingAuthority.
        /// </summary>
        internal static string ContractingAuthority {
            get {
                return ResourceManager.GetString("ContractingAuthority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ContreAnalyseExploitant.
        /// </summary>
        internal static string ContreAnalyseExploitant {
            get {
                return ResourceManager.GetString("ContreAnalyseExploitant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ControleInopine.
        /// </summary>
        internal static string ControleInopine {
            get {
                return ResourceManager.GetString("ControleInopine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cuivre.
        /// </summary>
        internal static string Cuivre {
            get {
                return ResourceManager.GetString("Cuivre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CyanuresTotaux.
        /// </summary>
        internal static string CyanuresTotaux {
            get {
                return ResourceManager.GetString("CyanuresTotaux", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date.
        /// </summary>
        internal static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DBO5.
        /// </summary>
        internal static string DBO5 {
            get {
                return ResourceManager.GetString("DBO5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DBO5ad2.
        /// </summary>
        internal static string DBO5ad2 {
            get {
                return ResourceManager.GetString("DBO5ad2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DCO.
        /// </summary>
        internal static string DCO {
            get {
                return ResourceManager.GetString("DCO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DCOad2.
        /// </summary>
        internal static string DCOad2 {
            get {
                return ResourceManager.GetString("DCOad2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DecimalOffset.
        /// </summary>
        internal static string DecimalOffset {
            get {
                return ResourceManager.GetString("DecimalOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Destination.
        /// </summary>
        internal static string Destination {
            get {
                return ResourceManager.GetString("Destination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DetectionThreshold.
        /// </summary>
        internal static string DetectionThreshold {
            get {
                return ResourceManager.GetString("DetectionThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DiffuseRejection.
        /// </summary>
        internal static string DiffuseRejection {
            get {
                return ResourceManager.GetString("DiffuseRejection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DimensionMismatch.
        /// </summary>
        internal static string DimensionMismatch {
            get {
                return ResourceManager.GetString("DimensionMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DownstreamCode.
        /// </summary>
        internal static string DownstreamCode {
            get {
                return ResourceManager.GetString("DownstreamCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Drying.
        /// </summary>
        internal static string Drying {
            get {
                return ResourceManager.GetString("Drying", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dump.
        /// </summary>
        internal static string Dump {
            get {
                return ResourceManager.GetString("Dump", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Durete.
        /// </summary>
        internal static string Durete {
            get {
                return ResourceManager.GetString("Durete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ecoli.
        /// </summary>
        internal static string Ecoli {
            get {
                return ResourceManager.GetString("Ecoli", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à EffluentTemperature.
        /// </summary>
        internal static string EffluentTemperature {
            get {
                return ResourceManager.GetString("EffluentTemperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enterocoque.
        /// </summary>
        internal static string Enterocoque {
            get {
                return ResourceManager.GetString("Enterocoque", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à EntityMissingSandreProperty.
        /// </summary>
        internal static string EntityMissingSandreProperty {
            get {
                return ResourceManager.GetString("EntityMissingSandreProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ErrorMultipleEventsOnSameDay.
        /// </summary>
        internal static string ErrorMultipleEventsOnSameDay {
            get {
                return ResourceManager.GetString("ErrorMultipleEventsOnSameDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ErrorSandreParameterCodeExists.
        /// </summary>
        internal static string ErrorSandreParameterCodeExists {
            get {
                return ResourceManager.GetString("ErrorSandreParameterCodeExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Etain.
        /// </summary>
        internal static string Etain {
            get {
                return ResourceManager.GetString("Etain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à EtudeInitiale.
        /// </summary>
        internal static string EtudeInitiale {
            get {
                return ResourceManager.GetString("EtudeInitiale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Event.
        /// </summary>
        internal static string Event {
            get {
                return ResourceManager.GetString("Event", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Events.
        /// </summary>
        internal static string Events {
            get {
                return ResourceManager.GetString("Events", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à EventTimeSeries.
        /// </summary>
        internal static string EventTimeSeries {
            get {
                return ResourceManager.GetString("EventTimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à EventTimeSeriesName.
        /// </summary>
        internal static string EventTimeSeriesName {
            get {
                return ResourceManager.GetString("EventTimeSeriesName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exploitation.
        /// </summary>
        internal static string Exploitation {
            get {
                return ResourceManager.GetString("Exploitation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ExportOverflowDuration.
        /// </summary>
        internal static string ExportOverflowDuration {
            get {
                return ResourceManager.GetString("ExportOverflowDuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ExportRain.
        /// </summary>
        internal static string ExportRain {
            get {
                return ResourceManager.GetString("ExportRain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ExportVolume.
        /// </summary>
        internal static string ExportVolume {
            get {
                return ResourceManager.GetString("ExportVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Farm.
        /// </summary>
        internal static string Farm {
            get {
                return ResourceManager.GetString("Farm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Farming.
        /// </summary>
        internal static string Farming {
            get {
                return ResourceManager.GetString("Farming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fluor.
        /// </summary>
        internal static string Fluor {
            get {
                return ResourceManager.GetString("Fluor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ForestSpreading.
        /// </summary>
        internal static string ForestSpreading {
            get {
                return ResourceManager.GetString("ForestSpreading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Free.
        /// </summary>
        internal static string Free {
            get {
                return ResourceManager.GetString("Free", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HauteurPrecipitations.
        /// </summary>
        internal static string HauteurPrecipitations {
            get {
                return ResourceManager.GetString("HauteurPrecipitations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HourlyFlow.
        /// </summary>
        internal static string HourlyFlow {
            get {
                return ResourceManager.GetString("HourlyFlow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HydrocarburesDissous.
        /// </summary>
        internal static string HydrocarburesDissous {
            get {
                return ResourceManager.GetString("HydrocarburesDissous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HydrogeologicalRejection.
        /// </summary>
        internal static string HydrogeologicalRejection {
            get {
                return ResourceManager.GetString("HydrogeologicalRejection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HydrographicRejection.
        /// </summary>
        internal static string HydrographicRejection {
            get {
                return ResourceManager.GetString("HydrographicRejection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Incident.
        /// </summary>
        internal static string Incident {
            get {
                return ResourceManager.GetString("Incident", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Incineration.
        /// </summary>
        internal static string Incineration {
            get {
                return ResourceManager.GetString("Incineration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IndicePhenol.
        /// </summary>
        internal static string IndicePhenol {
            get {
                return ResourceManager.GetString("IndicePhenol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Industrial.
        /// </summary>
        internal static string Industrial {
            get {
                return ResourceManager.GetString("Industrial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IndustrialNature.
        /// </summary>
        internal static string IndustrialNature {
            get {
                return ResourceManager.GetString("IndustrialNature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information.
        /// </summary>
        internal static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à InseeNumber.
        /// </summary>
        internal static string InseeNumber {
            get {
                return ResourceManager.GetString("InseeNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Issuer.
        /// </summary>
        internal static string Issuer {
            get {
                return ResourceManager.GetString("Issuer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lab.
        /// </summary>
        internal static string Lab {
            get {
                return ResourceManager.GetString("Lab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à LimpiditeDisqueSecchi.
        /// </summary>
        internal static string LimpiditeDisqueSecchi {
            get {
                return ResourceManager.GetString("LimpiditeDisqueSecchi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Localisation.
        /// </summary>
        internal static string Localisation {
            get {
                return ResourceManager.GetString("Localisation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Locality.
        /// </summary>
        internal static string Locality {
            get {
                return ResourceManager.GetString("Locality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Magnesium.
        /// </summary>
        internal static string Magnesium {
            get {
                return ResourceManager.GetString("Magnesium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Maintenance.
        /// </summary>
        internal static string Maintenance {
            get {
                return ResourceManager.GetString("Maintenance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MarineRejection.
        /// </summary>
        internal static string MarineRejection {
            get {
                return ResourceManager.GetString("MarineRejection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Masse.
        /// </summary>
        internal static string Masse {
            get {
                return ResourceManager.GetString("Masse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MeasuringPoints.
        /// </summary>
        internal static string MeasuringPoints {
            get {
                return ResourceManager.GetString("MeasuringPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MEH.
        /// </summary>
        internal static string MEH {
            get {
                return ResourceManager.GetString("MEH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mercure.
        /// </summary>
        internal static string Mercure {
            get {
                return ResourceManager.GetString("Mercure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MES.
        /// </summary>
        internal static string MES {
            get {
                return ResourceManager.GetString("MES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Methane.
        /// </summary>
        internal static string Methane {
            get {
                return ResourceManager.GetString("Methane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à METOX.
        /// </summary>
        internal static string METOX {
            get {
                return ResourceManager.GetString("METOX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MissingSandreParameterExceptionMessage.
        /// </summary>
        internal static string MissingSandreParameterExceptionMessage {
            get {
                return ResourceManager.GetString("MissingSandreParameterExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mixed.
        /// </summary>
        internal static string Mixed {
            get {
                return ResourceManager.GetString("Mixed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montlhy.
        /// </summary>
        internal static string Montlhy {
            get {
                return ResourceManager.GetString("Montlhy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MS.
        /// </summary>
        internal static string MS {
            get {
                return ResourceManager.GetString("MS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Municipality.
        /// </summary>
        internal static string Municipality {
            get {
                return ResourceManager.GetString("Municipality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name.
        /// </summary>
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à NameRequiredForMeasuringPoint.
        /// </summary>
        internal static string NameRequiredForMeasuringPoint {
            get {
                return ResourceManager.GetString("NameRequiredForMeasuringPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à NaturalDisaster.
        /// </summary>
        internal static string NaturalDisaster {
            get {
                return ResourceManager.GetString("NaturalDisaster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nature.
        /// </summary>
        internal static string Nature {
            get {
                return ResourceManager.GetString("Nature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à NGL.
        /// </summary>
        internal static string NGL {
            get {
                return ResourceManager.GetString("NGL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à NH4.
        /// </summary>
        internal static string NH4 {
            get {
                return ResourceManager.GetString("NH4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nickel.
        /// </summary>
        internal static string Nickel {
            get {
                return ResourceManager.GetString("Nickel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à NO2.
        /// </summary>
        internal static string NO2 {
            get {
                return ResourceManager.GetString("NO2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à NO3.
        /// </summary>
        internal static string NO3 {
            get {
                return ResourceManager.GetString("NO3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à NTK.
        /// </summary>
        internal static string NTK {
            get {
                return ResourceManager.GetString("NTK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Operator.
        /// </summary>
        internal static string Operator {
            get {
                return ResourceManager.GetString("Operator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Orthophosphates.
        /// </summary>
        internal static string Orthophosphates {
            get {
                return ResourceManager.GetString("Orthophosphates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à OxygeneDissous.
        /// </summary>
        internal static string OxygeneDissous {
            get {
                return ResourceManager.GetString("OxygeneDissous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Parameter.
        /// </summary>
        internal static string Parameter {
            get {
                return ResourceManager.GetString("Parameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Parameters.
        /// </summary>
        internal static string Parameters {
            get {
                return ResourceManager.GetString("Parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Period.
        /// </summary>
        internal static string Period {
            get {
                return ResourceManager.GetString("Period", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à pH.
        /// </summary>
        internal static string pH {
            get {
                return ResourceManager.GetString("pH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Plomb.
        /// </summary>
        internal static string Plomb {
            get {
                return ResourceManager.GetString("Plomb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Polymeres.
        /// </summary>
        internal static string Polymeres {
            get {
                return ResourceManager.GetString("Polymeres", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PostDetail.
        /// </summary>
        internal static string PostDetail {
            get {
                return ResourceManager.GetString("PostDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PotentielOxydoreduction.
        /// </summary>
        internal static string PotentielOxydoreduction {
            get {
                return ResourceManager.GetString("PotentielOxydoreduction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Private.
        /// </summary>
        internal static string Private {
            get {
                return ResourceManager.GetString("Private", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ProductComposting.
        /// </summary>
        internal static string ProductComposting {
            get {
                return ResourceManager.GetString("ProductComposting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PT.
        /// </summary>
        internal static string PT {
            get {
                return ResourceManager.GetString("PT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à QuantificationThreshold.
        /// </summary>
        internal static string QuantificationThreshold {
            get {
                return ResourceManager.GetString("QuantificationThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à R1.
        /// </summary>
        internal static string R1 {
            get {
                return ResourceManager.GetString("R1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à R2.
        /// </summary>
        internal static string R2 {
            get {
                return ResourceManager.GetString("R2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à R3.
        /// </summary>
        internal static string R3 {
            get {
                return ResourceManager.GetString("R3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recipient.
        /// </summary>
        internal static string Recipient {
            get {
                return ResourceManager.GetString("Recipient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rejection.
        /// </summary>
        internal static string Rejection {
            get {
                return ResourceManager.GetString("Rejection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à RSDE.
        /// </summary>
        internal static string RSDE {
            get {
                return ResourceManager.GetString("RSDE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à RubbishComposting.
        /// </summary>
        internal static string RubbishComposting {
            get {
                return ResourceManager.GetString("RubbishComposting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S1.
        /// </summary>
        internal static string S1 {
            get {
                return ResourceManager.GetString("S1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S10.
        /// </summary>
        internal static string S10 {
            get {
                return ResourceManager.GetString("S10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S11.
        /// </summary>
        internal static string S11 {
            get {
                return ResourceManager.GetString("S11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S12.
        /// </summary>
        internal static string S12 {
            get {
                return ResourceManager.GetString("S12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S13.
        /// </summary>
        internal static string S13 {
            get {
                return ResourceManager.GetString("S13", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S14.
        /// </summary>
        internal static string S14 {
            get {
                return ResourceManager.GetString("S14", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S15.
        /// </summary>
        internal static string S15 {
            get {
                return ResourceManager.GetString("S15", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S16.
        /// </summary>
        internal static string S16 {
            get {
                return ResourceManager.GetString("S16", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S17.
        /// </summary>
        internal static string S17 {
            get {
                return ResourceManager.GetString("S17", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S18.
        /// </summary>
        internal static string S18 {
            get {
                return ResourceManager.GetString("S18", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S19.
        /// </summary>
        internal static string S19 {
            get {
                return ResourceManager.GetString("S19", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S2.
        /// </summary>
        internal static string S2 {
            get {
                return ResourceManager.GetString("S2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S3.
        /// </summary>
        internal static string S3 {
            get {
                return ResourceManager.GetString("S3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S4.
        /// </summary>
        internal static string S4 {
            get {
                return ResourceManager.GetString("S4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S5.
        /// </summary>
        internal static string S5 {
            get {
                return ResourceManager.GetString("S5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S6.
        /// </summary>
        internal static string S6 {
            get {
                return ResourceManager.GetString("S6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S7.
        /// </summary>
        internal static string S7 {
            get {
                return ResourceManager.GetString("S7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S8.
        /// </summary>
        internal static string S8 {
            get {
                return ResourceManager.GetString("S8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S9.
        /// </summary>
        internal static string S9 {
            get {
                return ResourceManager.GetString("S9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Salinite.
        /// </summary>
        internal static string Salinite {
            get {
                return ResourceManager.GetString("Salinite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SandreParameter.
        /// </summary>
        internal static string SandreParameter {
            get {
                return ResourceManager.GetString("SandreParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SandreProperties.
        /// </summary>
        internal static string SandreProperties {
            get {
                return ResourceManager.GetString("SandreProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SandreSettings.
        /// </summary>
        internal static string SandreSettings {
            get {
                return ResourceManager.GetString("SandreSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SandreUnit.
        /// </summary>
        internal static string SandreUnit {
            get {
                return ResourceManager.GetString("SandreUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SaturationThreshold.
        /// </summary>
        internal static string SaturationThreshold {
            get {
                return ResourceManager.GetString("SaturationThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SATURO2.
        /// </summary>
        internal static string SATURO2 {
            get {
                return ResourceManager.GetString("SATURO2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Scenario.
        /// </summary>
        internal static string Scenario {
            get {
                return ResourceManager.GetString("Scenario", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SelsAluminium.
        /// </summary>
        internal static string SelsAluminium {
            get {
                return ResourceManager.GetString("SelsAluminium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SelsFer.
        /// </summary>
        internal static string SelsFer {
            get {
                return ResourceManager.GetString("SelsFer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Service.
        /// </summary>
        internal static string Service {
            get {
                return ResourceManager.GetString("Service", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SewageStructure.
        /// </summary>
        internal static string SewageStructure {
            get {
                return ResourceManager.GetString("SewageStructure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SiretCode.
        /// </summary>
        internal static string SiretCode {
            get {
                return ResourceManager.GetString("SiretCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Spreading.
        /// </summary>
        internal static string Spreading {
            get {
                return ResourceManager.GetString("Spreading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Start.
        /// </summary>
        internal static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Status.
        /// </summary>
        internal static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à StatusError.
        /// </summary>
        internal static string StatusError {
            get {
                return ResourceManager.GetString("StatusError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Street.
        /// </summary>
        internal static string Street {
            get {
                return ResourceManager.GetString("Street", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à StringTooLong.
        /// </summary>
        internal static string StringTooLong {
            get {
                return ResourceManager.GetString("StringTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Structure.
        /// </summary>
        internal static string Structure {
            get {
                return ResourceManager.GetString("Structure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à StructureCode.
        /// </summary>
        internal static string StructureCode {
            get {
                return ResourceManager.GetString("StructureCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Structures.
        /// </summary>
        internal static string Structures {
            get {
                return ResourceManager.GetString("Structures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à StructureType.
        /// </summary>
        internal static string StructureType {
            get {
                return ResourceManager.GetString("StructureType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SubContractor.
        /// </summary>
        internal static string SubContractor {
            get {
                return ResourceManager.GetString("SubContractor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sulfates.
        /// </summary>
        internal static string Sulfates {
            get {
                return ResourceManager.GetString("Sulfates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Support.
        /// </summary>
        internal static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Temperature.
        /// </summary>
        internal static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TempsDeversement.
        /// </summary>
        internal static string TempsDeversement {
            get {
                return ResourceManager.GetString("TempsDeversement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TestDaphnie24h.
        /// </summary>
        internal static string TestDaphnie24h {
            get {
                return ResourceManager.GetString("TestDaphnie24h", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TimeSeries.
        /// </summary>
        internal static string TimeSeries {
            get {
                return ResourceManager.GetString("TimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Transit.
        /// </summary>
        internal static string Transit {
            get {
                return ResourceManager.GetString("Transit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Turbidite.
        /// </summary>
        internal static string Turbidite {
            get {
                return ResourceManager.GetString("Turbidite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unit.
        /// </summary>
        internal static string Unit {
            get {
                return ResourceManager.GetString("Unit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Units.
        /// </summary>
        internal static string Units {
            get {
                return ResourceManager.GetString("Units", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unknown.
        /// </summary>
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Urban.
        /// </summary>
        internal static string Urban {
            get {
                return ResourceManager.GetString("Urban", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à UTSP.
        /// </summary>
        internal static string UTSP {
            get {
                return ResourceManager.GetString("UTSP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Variables.
        /// </summary>
        internal static string Variables {
            get {
                return ResourceManager.GetString("Variables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VisiteAnalyses.
        /// </summary>
        internal static string VisiteAnalyses {
            get {
                return ResourceManager.GetString("VisiteAnalyses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VisiteAssistance.
        /// </summary>
        internal static string VisiteAssistance {
            get {
                return ResourceManager.GetString("VisiteAssistance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VisiteCouranteAutosurv.
        /// </summary>
        internal static string VisiteCouranteAutosurv {
            get {
                return ResourceManager.GetString("VisiteCouranteAutosurv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VisiteReceptionAutosurv.
        /// </summary>
        internal static string VisiteReceptionAutosurv {
            get {
                return ResourceManager.GetString("VisiteReceptionAutosurv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VolumeBoues.
        /// </summary>
        internal static string VolumeBoues {
            get {
                return ResourceManager.GetString("VolumeBoues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VolumeEau.
        /// </summary>
        internal static string VolumeEau {
            get {
                return ResourceManager.GetString("VolumeEau", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Waste.
        /// </summary>
        internal static string Waste {
            get {
                return ResourceManager.GetString("Waste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à WasteCollection.
        /// </summary>
        internal static string WasteCollection {
            get {
                return ResourceManager.GetString("WasteCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à WWTP.
        /// </summary>
        internal static string WWTP {
            get {
                return ResourceManager.GetString("WWTP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yearly.
        /// </summary>
        internal static string Yearly {
            get {
                return ResourceManager.GetString("Yearly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Zinc.
        /// </summary>
        internal static string Zinc {
            get {
                return ResourceManager.GetString("Zinc", resourceCulture);
            }
        }
    }
}
