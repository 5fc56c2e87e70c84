using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.TimeSeries;
using Lordetro.Em2s.Application.TimeSeries;
using System.Diagnostics;

namespace FendaVia.Influx.Monitoring.Obstruction;

/// <summary>Runs one calculation on the influx model.</summary>
public class ObstructionComputationRun
{
    private static readonly TraceSource TraceSource = Consts.CreateTraceSource();

    private readonly ObstructionModel model;
    private readonly CancellationToken token;
    private readonly IHierarchyService hierarchyService;
    private readonly IComputeDispatcherFactory computeDispatcherFactory;

    /// <summary>Initializes a new instance of the <see cref="ObstructionComputationRun"/> class associated with the provided influxModel.</summary>
    public ObstructionComputationRun(ObstructionModel model, IHierarchyService hierarchyService, IComputeDispatcherFactory computeDispatcherFactory, CancellationToken token)
    {
        this.model = model;
        this.hierarchyService = hierarchyService;
        this.computeDispatcherFactory = computeDispatcherFactory;
        this.token = token;
    }

    /// <summary>Start te computation.</summary>
    /// <param name="start">Start date of the computation.</param>
    /// <param name="end">End date of the computation.</param>
    /// <param name="task">The compute progress from execution service.</param>
    public void Compute(DateTime start, DateTime end, TaskProgress task)
    {
        token.ThrowIfCancellationRequested();
        start.IsUtcDateTime();
        end.IsUtcDateTime();

        // On découpes nos intervals de calculs à partir des dates locals
        var localBegin = start.ToLocalTime().RoundToBeginningOfDay();
        // The computation starts one local day before the requested start, so the day ending at
        // local midnight of the start date is also processed; each interval value is the end of
        // the day it covers.
        DateTime utcComputeStart = localBegin.AddDays(-1).ToUniversalTime();

        var localEnd = end.ToLocalTime().RoundToBeginningOfDay();
        DateTime utcComputeEnd = localEnd.ToUniversalTime();

        // On determine le debut du calculs pour les données de reference
        DateTime historyStart = utcComputeStart.AddDays(-model.HistoricComputeDepthDays);

        // on Découpe le calculs par jour
        var intervals = utcComputeStart.GetIntervals(utcComputeEnd, TimeSpan.FromDays(1)).OrderBy(e => e);

        // On récupère les données nécéssaire au calculs. La station pluvieuse necessaire pour les décrues.
        var levelMeterSamples = model.LevelMeter.HeightTimeSeries.GetValidDataSamples(historyStart, utcComputeEnd).ToList();
        // The rain series comes from the first RainArea ancestor of the level meter in the default
        // hierarchy; its samples are read over the same span as the level history.
        var weatherSamples = hierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(model.LevelMeter).GetWeatherTimeSeries().GetValidDataSamples(historyStart, utcComputeEnd, true).ToList();

        // On calcul le profil journalier pour chaque jour à traiter
        var drySamples = GetAllDryDataFlowSamples(historyStart, utcComputeEnd, levelMeterSamples, weatherSamples);

        double percentProgress = 0;
        // intervals is an ordered lazy query, so FirstOrDefault, LastOrDefault and Count
        // re-enumerate it; an empty range gives default dates in the message and no loop
        // iterations.
        string msg = ObstructionResourcesUI.BlockageModelComputingStartAndEnd.FormatCurrentUICulture(intervals.FirstOrDefault(), intervals.LastOrDefault());
        task.ReportOperation(msg);
        TraceSource.TraceInformation(msg);
        using var dispatcher = computeDispatcherFactory.Create(model.Name);

        // Les réseaux d'output
        var drySamplesResult = model.GetHourlyDryWeatherLevelTimeSeries();
        var dataSamplesResult = model.GetHourlyMeanLevelTimeSeries();
        var obstructionStateResult = model.GetHourlyObstructionStateTimeSeries();
        var overloadStateResult = model.GetHourlyOverloadStateTimeSeries();

        List<DataSample<double>> hourlyDryWeatherLevelList = [];
        List<DataSample<double>> hourlyMeanWaterLevelList = [];
        List<DataSample<double>> hourlyObstructionStateList = [];
        List<DataSample<double>> hourlyOverloadStateList = [];

        // Each interval value marks the end of a one-day window; the window covers the previous 24
        // hours up to that value.
        foreach (var day in intervals)
        {
            token.ThrowIfCancellationRequested();

            // Les données de niveaux du jour mesurés
            var startTime = day.AddDays(-1);
            var endTime = day;
            // The upper bound is inclusive here, unlike the dry-profile filter below, so a sample
            // exactly at the day boundary counts toward validity of both adjacent days.
            var levelSamples = levelMeterSamples.Where(e => e.Time >= startTime && e.Time <= day);

            // On calcul le ratio d'obstruction si toutes les conditions de validités sont OK
            if (IsDataValid(levelSamples, startTime, day))
            {
                // Les données de debits calculées
                var dryLevelSamples = drySamples.Where(s => s.Time >= startTime && s.Time < endTime);

                // Pour chaque heure du jours précédent
                var hours = dryLevelSamples.Select(s => s.Time);
                // Rain anywhere in the day, including the last value before it, marks every hour
                // of that day as wet weather.
                bool wetWeather = IsWetWeather(startTime, endTime, weatherSamples);
                // Hours are taken from the dry profile samples, so an hour with no profile sample
                // yields no mean-level or obstruction output at all.
                foreach (DateTime hour in hours)
                {
                    // Nous effectuons un calcul pour chaque heure
                    DateTime hourEndTime = hour.AddHours(1);

                    // Nous renseignerons toutes les heures, même celles non calculables par extrapolation
                    var measuredHourLevel = InfluxDataSampleHelper.CreateMissing<double>(hour);
                    // Both outputs start as missing samples, so every profiled hour is written
                    // even when it cannot be computed.
                    var obstructionValue = InfluxDataSampleHelper.CreateMissing<double>(hour);

                    // Si nous avons au moins un flux mesuré dans l'heure
                    var measuredSamples = GetDataSamplesWithPrevious(hour, hourEndTime, levelMeterSamples);
                    // The list includes the last sample before the hour, so a count above zero can
                    // hold only that earlier value and still gives a weighted mean.
                    if (measuredSamples.Count > 0)
                    {
                        // Nous déterminons le flux moyen sur l'heure par méthode barycentrique
                        // Comme les données ne sont pas invalides, cette mehode ne retournera pas null
                        var measuredAverageLevel = ScalarMathMethods.WeightedMean(hour, hourEndTime, measuredSamples).Value;
                        measuredHourLevel = InfluxDataSampleHelper.CreateRaw<double>(hour, measuredAverageLevel, true);

                        // Nous cherchons la donnée correspondante calculée
                        var refLevel = GetDryWeatherHourLevel(hour, dryLevelSamples);

                        // Nous pouvons alors calculer notre ratio d'obstruction si les deux valeurs sont OK
                        if (refLevel.HasValue)
                        {
                            double newObstructionValue = GetObstructionValue(wetWeather, measuredAverageLevel, refLevel.Value);
                            obstructionValue = InfluxDataSampleHelper.CreateRaw<double>(hour, newObstructionValue, true);
                        }
                    }

                    hourlyMeanWaterLevelList.Add(measuredHourLevel);
                    hourlyObstructionStateList.Add(obstructionValue);
                }

                // Les données de debits calculées
                foreach (var sample in dryLevelSamples)
                {
                    hourlyDryWeatherLevelList.Add(sample);
                }

                // On éffecture nos calculs sur les niveaux du jour mesurés
                foreach (var sample in levelSamples.Where(d => d.IsValidAndNotMissing()))
                {
                    // Overload is computed per raw level sample, not per hour, so this series
                    // keeps the measurement timestamps.
                    double state = GetOverloadState(sample.Value);
                    var s = InfluxDataSampleHelper.CreateRaw<double>(sample.Time, state, true);

                    // On sauvegarde le resultat sur notre time serie
                    hourlyOverloadStateList.Add(s);
                }
            }

            // Each processed day adds an equal share, e.g. with 4 days progress goes 25, 50, 75,
            // 100.
            percentProgress += 100d / intervals.Count();
            task.ReportProgress(percentProgress, ObstructionResourcesUI.BlockageModelComputingDay.FormatCurrentUICulture(day));
        }

        // On sauvegarde nos bases de données inputs à la fin des calculs uniquement.
        drySamplesResult.Source.SaveDataSamples(hourlyDryWeatherLevelList, DateTimeHelper.UtcNowInSeconds);
        dataSamplesResult.Source.SaveDataSamples(hourlyMeanWaterLevelList, DateTimeHelper.UtcNowInSeconds);
        obstructionStateResult.Source.SaveDataSamples(hourlyObstructionStateList, DateTimeHelper.UtcNowInSeconds);
        overloadStateResult.Source.SaveDataSamples(hourlyOverloadStateList, DateTimeHelper.UtcNowInSeconds);

        // Append les resultats dans la base de données time serie
        dispatcher.AppendObservedCompute(hourlyDryWeatherLevelList, drySamplesResult);
        dispatcher.AppendObservedCompute(hourlyMeanWaterLevelList, dataSamplesResult);
        dispatcher.AppendObservedCompute(hourlyObstructionStateList, obstructionStateResult);
        dispatcher.AppendObservedCompute(hourlyOverloadStateList, overloadStateResult);
    }

    /// <summary>Check if the data of the day are valid</summary>
    /// <param name="samples">Data day samples.</param>
    /// <param name="start">Start date of the day.</param>
    /// <param name="end">End date of the day.</param>
    /// <returns>True if validity is ok and false else</returns>
    internal bool IsDataValid(IEnumerable<DataSample<double>> samples, DateTime start, DateTime end)
    {
        // With fewer than two samples no gap can be measured, so the day is rejected.
        if (samples.Count() < 2)
        {
            // Pas assez de donnée
            return false;
        }

        // Condition 1: Check of gap between two samples.
        // Calculate all gaps between two samples.
        TimeSpan greatest = samples.Zip(samples.Skip(1), (current, next) => next.Time - current.Time).Max(e => e);

        // Condition 2: Check expectation with respect to days boundaries.
        TimeSpan expectedStart = samples.First().Time - start;
        // Gaps at the day edges count like gaps between samples, so a day whose data starts late
        // or stops early is rejected the same way.
        TimeSpan expectedEnd = end - samples.Last().Time;

        // Maximum of all day gaps.
        long max = Math.Max(greatest.Ticks, Math.Max(expectedStart.Ticks, expectedEnd.Ticks));
        var leaps = TimeSpan.FromTicks(max);

        // The day is valid only if the largest of all gaps, including edges, does not exceed
        // MaxAllowedGap.
        if (max <= model.MaxAllowedGap.Ticks)
        {
            TraceSource.TraceVerbose(ObstructionResourcesUI.ValidityConditionMet.FormatCurrentCulture(start));
            return true;
        }
        else
        {
            TraceSource.TraceVerbose(ObstructionResourcesUI.ValidityConditionNotMet.FormatCurrentCulture(model.MaxAllowedGap, leaps));
        }

        return false;
    }

    /// <summary>Récupère le niveau de temps par temps sec calculé pour l'heure donnée.</summary>
    /// <param name="hour">L'heure souhaitée.</param>
    /// <param name="matchingDryIntervals">Les périodes de temps sec utilisées pour le calcul.</param>
    /// <param name="levelData">Les données de hauteurs.</param>
    /// <returns>Le niveau calculé ou null si indeterminé.</returns>
    internal double? GetDryWeatherHourLevel(InfluxPeriodInterval hour, IEnumerable<InfluxPeriodInterval> matchingDryIntervals, IEnumerable<DataSample<double>> levelData)
    {
        double? result = null;

        // Si le nombre de périodes est insuffisant, on cherche uniquement la valeur de référence correspondant au jour précédent.
        if (matchingDryIntervals.Count() < model.Occurences.Minimum)
        {
            TraceSource.TraceError(ObstructionResourcesUI.NotEnoughHistoricDryDays.FormatCurrentUICulture(matchingDryIntervals.Count(), model.HistoricComputeDepthDays, model.Occurences.Minimum));
            // With too few matching dry periods, the value is taken from the same hour one day
            // earlier.
            var dryDataSample = GetDataSamplesWithPrevious(hour.StartTime.AddDays(-1), hour.EndTime.AddDays(-1), levelData);

            // On récupère la dernière valeur valide
            if (dryDataSample.Count == 0)
            {
                return null;
            }

            // On calcul la valeur sur l'heure par méthodes barycentrique des valeurs existantes
            // Comme on est sûr que les données a la fin et à la fin sont valides, la méthode ne retournera jamais null
            double? average = ScalarMathMethods.WeightedMean(hour.StartTime.AddDays(-1), hour.EndTime.AddDays(-1), dryDataSample);
            result = average.Value;
        }
        else
        {
            List<double> values = [];
            foreach (var period in matchingDryIntervals)
            {
                // On cherche la valeur de référence correspondant à l'intervalle de temps de l'heure donnée sur l'intervalle correspondant de temps sec
                var hourInterval = ComputePeriod.CreateFullIntervals(period.StartTime, period.EndTime, InfluxPeriodSpan.FromHours(1)).Intervals.Single(h => h.StartTime.Hour == hour.StartTime.Hour && h.EndTime.Hour == hour.EndTime.Hour);
                var start = hourInterval.StartTime;
                var end = hourInterval.EndTime;

                // On récupère notre période et sa dernière valeur valide
                var dryDataSample = GetDataSamplesWithPrevious(start, end, levelData);

                // On calcul la valeur qu'on ajoutera à nos valeurs pour en faire la moyenne
                // Pas besoin de tester si la liste est à 0, comme WeightedMean retournera null la valeur moyenne sera alors null
                double? average = ScalarMathMethods.WeightedMean(start, end, dryDataSample);
                if (average.HasValue)
                {
                    values.Add(average.Value);
                }
            }

            // Ajout de la valeur à nos résultats, attention si la liste est vide, la valeur sera automatiquement null
            if (values.Count > 0)
            {
                // The reference is the plain average of per-period weighted means; periods without
                // data are left out rather than counted as zero.
                return values.Average();
            }
        }

        return result;
    }

    /// <summary>Retrieve all the datasamples from a list in a specific period with the nearest previous value.</summary>
    /// <param name="startTime">Utc start of period.</param>
    /// <param name="endTime">Utc end of period.</param>
    /// <param name="dataSamples">Datasamples list.</param>
    /// <returns>All datasamples.</returns>
    internal List<DataSample<double>> GetDataSamplesWithPrevious(DateTime startTime, DateTime endTime, IEnumerable<DataSample<double>> dataSamples)
    {
        // Get last value before start time
        var lastValue = dataSamples.LastOrDefault(s => s.Time <= startTime);
        var resp = dataSamples.Where(s => s.Time >= startTime && s.Time < endTime).ToList();
        // Contains prevents adding twice a sample that lies exactly at startTime and is already in
        // the window.
        if (lastValue is not null && !resp.Contains(lastValue)) // Si lastValue is not null
        {
            resp.Add(lastValue);
        }

        return resp;
    }

    /// <summary>Vérifie si il y a de la pluie sur l'intervale donnée.</summary>
    /// <param name="startTime">Date de début UTC de l'intervale.</param>
    /// <param name="endTime">Date de fin UTC de l'intervale.</param>
    /// <param name="dataSamples">La serie des données pluvieuses.</param>
    /// <returns>True si de la pluie sinon False.</returns>
    internal bool IsWetWeather(DateTime startTime, DateTime endTime, IEnumerable<DataSample<double>> dataSamples)
    {
        // A rain sample value of exactly 1 means rain; any other value counts as dry.
        return GetDataSamplesWithPrevious(startTime, endTime, dataSamples).Any(s => s.Value == 1);
    }

    /// <summary>Retourne le niveau d'obstruction en fonction du type de temps, de la hauteur mesuree et de la hauteur de reference.</summary>
    /// <param name="wetWeather">True si tempts de pluie sinon False.</param>
    /// <param name="measuredHourLevel">Hauteur mesuree.</param>
    /// <param name="referencedHourLevel">Hauteur de reference.</param>
    /// <returns>Retourne le ratio d'obstruction.</returns>
    internal double GetObstructionValue(bool wetWeather, double measuredHourLevel, double referencedHourLevel)
    {
        if (wetWeather)
        {
            // Wet and dry weather use separate ratios; a measured level at or above reference
            // times ratio gives 1, e.g. ratio 1.5 and reference 10 flag any level of 15 or more.
            return measuredHourLevel < referencedHourLevel * model.WetWeatherMaxLevelRatio ? 0 : 1;
        }
        else
        {
            return measuredHourLevel < referencedHourLevel * model.DryWeatherMaxLevelRatio ? 0 : 1;
        }
    }

    /// <summary>Calcul le profils de temps sec heure par heure sur la période donnée et les données en historique spécifiées en entrée.
    /// Les profils pluvieux sont extrapolés du temps sec.
    /// Une heure est calculable si il y'a un profil d'heure valide pour tous les jours historiques requis, uniquement sur les jours où il n'y a pas de pluie et ou les données sont valides
    /// Une journée est calculable si une profil d'heure est calculable pour chaque heure.
    /// Si la journée est impossible à calculer heure par heure, le temps sec est extrapolé via la mediane du profils via méthodes barycentriques sur les autres jours valides dans le meme types de temps.</summary>
    /// <param name="start">Utc start of period.</param>
    /// <param name="end">Utc end of period.</param>
    /// <param name="levelMeterSamples">Hourly level meter dataSampless.</param>
    /// <param name="weatherSamples">Hourly rain meter dataSampless.</param>
    /// <returns>All hourly dry weather flow datan.</returns>
    private DataSample<double>[] GetAllDryDataFlowSamples(DateTime start, DateTime end, List<DataSample<double>> levelMeterSamples, List<DataSample<double>> weatherSamples)
    {
        var helper = new ComputeDailyProfileHelper()
        {
            HistoricComputeDepthDays = model.HistoricComputeDepthDays,
            MinCorrespondingDays = (int)model.Occurences.Minimum,
            MaxCorrespondingDays = (int)model.Occurences.Maximum,
            MinThreshold = model.LevelLimits.Minimum,
            MaxThreshold = model.LevelLimits.Maximum,
            MaxAllowedGap = model.MaxAllowedGap,
            InputDatSamples = levelMeterSamples,
            ContextDataSamples = weatherSamples,
        };

        return helper.Compute(start, end);
    }

    /// <summary>Trouve si les conditions sont remplis pour calculer un ratio d'obstruction pour l'heure donnée.</summary>
    /// <param name="dateTime">Heure à calculer.</param>
    /// <param name="drySamples">Données de temps sec calculés.</param>
    /// <returns>Retourne la valeur de temps sec à l'heure donnée ou null si indisponible.</returns>
    private double? GetDryWeatherHourLevel(DateTime dateTime, IEnumerable<DataSample<double>> drySamples)
    {
        var dry = drySamples.FirstOrDefault(ds => ds.Time == dateTime);
        // A missing or absent profile sample gives null, so no obstruction value is computed for
        // that hour.
        return dry?.IsMissing == false ? dry.Value : null;
    }

    /// <summary>Retourne le niveau de charge de 1 si supérieur ou egal au niveau de chargement max sinon 0.</summary>
    /// <param name="height">Hauteur d'eau.</param>
    /// <returns>Retourne niveau de charge de 1 si supérieur ou egal au niveau de chargement max sinon 0.</returns>
    private double GetOverloadState(double height)
    {
        double state = 0;

        // We calculate overload state given entry parameter
        if (height >= model.PipeDiameter * model.LoadingMaxRatio)
        {
            state = 1;
        }

        return state;
    }
}
