namespace FendaVia.Influx.Monitoring.Sandre;

/// <summary>
/// Représente une liste d'évènements sur une structure du module définis par le SANDRE.
/// </summary>
/// <remarks>
/// Le SANDRE définit les courbes des évènements suivants sur les modules :
/// <list type="bullet">
/// <item>Passage d'un bateau au niveau d'un barrage à aiguilles ou à crémaillères</item>
/// <item>Entrée d'eau touristique ou gestion saisonnière</item>
/// <item>Ouverture ou fermeture d'un pertuis in-fest</item>
/// </list>
/// </remarks>
public record StructureEvents
{
    /// <summary>
    /// Liste des évènements de la structure.
    /// </summary>
    public required StructureEvent[] Events { get; init; }
}
