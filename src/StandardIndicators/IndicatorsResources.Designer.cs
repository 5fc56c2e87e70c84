namespace FendaVia.Influx.Monitoring.StandardIndicators {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis reexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class IndicatorsResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal IndicatorsResources() {
        }
        
        /// <summary>
        ///  Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FendaVia.Influx.Monitoring.StandardIndicators.IndicatorsResources", typeof(IndicatorsResources).Assembly);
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
        ///   Recherche une chaîne localisée semblable à By-pass volume.
        /// </summary>
        internal static string BypassVolume {
            get {
                return ResourceManager.GetString("BypassVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rain accumulation by subareas.
        /// </summary>
        internal static string CalendarRainAccumulationBySubareas {
            get {
                return ResourceManager.GetString("CalendarRainAccumulationBySubareas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rain accumulation kpi.
        /// </summary>
        internal static string CalendarRainAccumulationKpi {
            get {
                return ResourceManager.GetString("CalendarRainAccumulationKpi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ComputeBypassVolume.
        /// </summary>
        internal static string ComputeBypassVolume {
            get {
                return ResourceManager.GetString("ComputeBypassVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ComputeExternalIncomeVolume.
        /// </summary>
        internal static string ComputeExternalIncomeVolume {
            get {
                return ResourceManager.GetString("ComputeExternalIncomeVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ComputeIncomingVolume.
        /// </summary>
        internal static string ComputeIncomingVolume {
            get {
                return ResourceManager.GetString("ComputeIncomingVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ComputeSpilledVolume.
        /// </summary>
        internal static string ComputeSpilledVolume {
            get {
                return ResourceManager.GetString("ComputeSpilledVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ComputeTreatedVolume.
        /// </summary>
        internal static string ComputeTreatedVolume {
            get {
                return ResourceManager.GetString("ComputeTreatedVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DischargedVolume.
        /// </summary>
        internal static string DischargedVolume {
            get {
                return ResourceManager.GetString("DischargedVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Drain Volume.
        /// </summary>
        internal static string DrainVolume {
            get {
                return ResourceManager.GetString("DrainVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Drain Volume.
        /// </summary>
        internal static string DrainVolumeArea {
            get {
                return ResourceManager.GetString("DrainVolumeArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DynamicStoredVolume.
        /// </summary>
        internal static string DynamicStoredVolume {
            get {
                return ResourceManager.GetString("DynamicStoredVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ECPVolume.
        /// </summary>
        internal static string ECPVolume {
            get {
                return ResourceManager.GetString("ECPVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ExternalVolume.
        /// </summary>
        internal static string ExternalVolume {
            get {
                return ResourceManager.GetString("ExternalVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IncomingVolume.
        /// </summary>
        internal static string IncomingVolume {
            get {
                return ResourceManager.GetString("IncomingVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MaxStoredVolume.
        /// </summary>
        internal static string MaxStoredVolume {
            get {
                return ResourceManager.GetString("MaxStoredVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Minus24Hours.
        /// </summary>
        internal static string Minus24Hours {
            get {
                return ResourceManager.GetString("Minus24Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Minus30Days.
        /// </summary>
        internal static string Minus30Days {
            get {
                return ResourceManager.GetString("Minus30Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Minus48Hours.
        /// </summary>
        internal static string Minus48Hours {
            get {
                return ResourceManager.GetString("Minus48Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Minus7Days.
        /// </summary>
        internal static string Minus7Days {
            get {
                return ResourceManager.GetString("Minus7Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Month.
        /// </summary>
        internal static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à OverflowVolume.
        /// </summary>
        internal static string OverflowVolume {
            get {
                return ResourceManager.GetString("OverflowVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PumpedVolume.
        /// </summary>
        internal static string PumpedVolume {
            get {
                return ResourceManager.GetString("PumpedVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PumpingFunctioningTime.
        /// </summary>
        internal static string PumpingFunctioningTime {
            get {
                return ResourceManager.GetString("PumpingFunctioningTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PumpingNumberDefault.
        /// </summary>
        internal static string PumpingNumberDefault {
            get {
                return ResourceManager.GetString("PumpingNumberDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PumpingNumberRuns.
        /// </summary>
        internal static string PumpingNumberRuns {
            get {
                return ResourceManager.GetString("PumpingNumberRuns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PumpingNumberStarts.
        /// </summary>
        internal static string PumpingNumberStarts {
            get {
                return ResourceManager.GetString("PumpingNumberStarts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à RainAccumulation.
        /// </summary>
        internal static string RainAccumulation {
            get {
                return ResourceManager.GetString("RainAccumulation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rain gauge accumulation.
        /// </summary>
        internal static string RainGaugeAccumulation {
            get {
                return ResourceManager.GetString("RainGaugeAccumulation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rain volume.
        /// </summary>
        internal static string RainIncrementalAccumulation {
            get {
                return ResourceManager.GetString("RainIncrementalAccumulation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rain intensity.
        /// </summary>
        internal static string RainIntensity {
            get {
                return ResourceManager.GetString("RainIntensity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Steady ratio.
        /// </summary>
        internal static string SteadyRatio {
            get {
                return ResourceManager.GetString("SteadyRatio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à StoredVolume.
        /// </summary>
        internal static string StoredVolume {
            get {
                return ResourceManager.GetString("StoredVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sub-area rain.
        /// </summary>
        internal static string SubAreaRain {
            get {
                return ResourceManager.GetString("SubAreaRain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sub-area rain yesterday.
        /// </summary>
        internal static string SubAreaRainYesterday {
            get {
                return ResourceManager.GetString("SubAreaRainYesterday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Synthesis.
        /// </summary>
        internal static string Synthesis {
            get {
                return ResourceManager.GetString("Synthesis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Today.
        /// </summary>
        internal static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TransitedVolume.
        /// </summary>
        internal static string TransitedVolumeIndicator {
            get {
                return ResourceManager.GetString("TransitedVolumeIndicator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TreatedVolume.
        /// </summary>
        internal static string TreatedVolume {
            get {
                return ResourceManager.GetString("TreatedVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à UpStreamVolume.
        /// </summary>
        internal static string UpStreamVolume {
            get {
                return ResourceManager.GetString("UpStreamVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Week.
        /// </summary>
        internal static string Week {
            get {
                return ResourceManager.GetString("Week", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à WwtpByPassVolume.
        /// </summary>
        internal static string WwtpByPassVolume {
            get {
                return ResourceManager.GetString("WwtpByPassVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à WwtpSpilledVolume.
        /// </summary>
        internal static string WwtpSpilledVolume {
            get {
                return ResourceManager.GetString("WwtpSpilledVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à WwtpTreatedVolume.
        /// </summary>
        internal static string WwtpTreatedVolume {
            get {
                return ResourceManager.GetString("WwtpTreatedVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yesterday.
        /// </summary>
        internal static string Yesterday {
            get {
                return ResourceManager.GetString("Yesterday", resourceCulture);
            }
        }
    }
}
