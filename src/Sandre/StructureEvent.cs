using System;

namespace FendaVia.Influx.Monitoring.Sandre;

/// <summary>
/// Représente un évènement sur une structure du module défini par le SANDRE.
/// </summary>
/// <remarks>
/// Le SANDRE définit les courbes des évènements suivants sur les modules :
/// <list type="bullet">
/// <item>Passage d'un bateau au niveau d'un barrage à aiguilles ou à crémaillères</item>
/// <item>Entrée d'eau touristique ou gestion saisonnière</item>
/// <item>Ouverture ou fermeture d'un pertuis in-fest</item>
/// </list>
/// </remarks>
public record StructureEvent
{
    /// <summary>
    /// Nom de la structure.
    /// </summary>
    public required string StructureName { get; init; }

    /// <summary>
    /// Nom complet de la structure selon une convention interne pour le Sandre et ses courbes.
    /// </summary>
    public required string StructureFullName { get; init; }

    /// <summary>
    /// Date d'évènement.
    /// </summary>
    public required DateTime Start { get; init; }

    /// <summary>
    /// Nom de l'évènement
    /// </summary>
    /// <seealso href="https://www.sandre.eaufrance.fr/jdd/Ressource/manuscrit?referentiel=EvenementPrelevement_v1"/>
    public required string Event { get; init; }

    /// <summary>
    /// Commentaire sur l'évènement
    /// </summary>
    public required string Comment { get; init; }

    /// <summary>
    /// Nombre d'échantillons présents dans la courbe.
    /// </summary>
    public required int NumberOfSamples { get; init; }

    /// <summary>
    /// Identifiant de la courbe.
    /// </summary>
    public required Guid TimeSeriesId { get; init; }
}
