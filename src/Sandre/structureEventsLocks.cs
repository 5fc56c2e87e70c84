namespace FendaVia.Influx.Monitoring.Sandre;

/// <summary>
/// Structure des informations des verrous sur les séries d'événements
/// reçue en réponse d'une demande HTTP
/// </summary>
public record LockInformation
{
    /// <summary>
    /// Collection des informations de séries avec leurs états de verrous
    /// </summary>
    public List<SeriesWithLockInformation> SeriesLockInformation { get; init; } = null!;
}

/// <summary>
/// Structure des versions des informations des verrous sur les séries d'événements
/// </summary>
public record SeriesWithLockInformation
{
    /// <summary>
    /// Nom court de la série
    /// </summary>
    public string SeriesShortName { get; init; } = null!;
    /// <summary>
    /// Nom complet de la série
    /// </summary>
    public string SeriesFullName { get; init; } = null!;
    /// <summary>
    /// Nom de l'ouvrage
    /// </summary>
    public string StructureName { get; init; } = null!;
    /// <summary>
    /// Identifiant de la série
    /// </summary>
    public Guid SeriesId { get; init; }
    /// <summary>
    /// Date de dernier verrouillage de la série, null si pas verrouillée
    /// </summary>
    public DateTime? LockTime { get; init; }
}
