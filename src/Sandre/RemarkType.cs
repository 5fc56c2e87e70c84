namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <summary>
    /// https://www.sandre.eaufrance.fr/atlas/srv/fre/catalog.search#/metadata/7dd6d161-0515-483e-a7cc-ef3a0851567f
    /// </summary>
    public enum RemarkType
    {
        /// <summary>
        /// Values are implicit, so each member's integer follows declaration order; insert new
        /// members at the end to keep stored numbers stable.
        /// </summary>
        Missing,
        Valid,
        BelowDetection,
        AboveSaturation,
        /// <summary>
        /// Only meaningful when the parameter's unit is qualitative, as the French note says.
        /// </summary>
        PresenceAbsence, // Présence / Absence (si l'unité caractère est « qualitatif »)
        Uncountable, // dans le cas où ce n'est pas possible de compter, par ex pour les méduses
        UndifferentiableTaxon,
        Traces,
        CountAboveThreshold,
        CountBelowThreshold,
        BelowQuantification
    }
}
