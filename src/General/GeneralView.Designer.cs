namespace FendaVia.Influx.Monitoring.General
{
    internal class GeneralView
    {
        /// <summary>
        /// The default view.
        /// </summary>
        public const string DefaultView = "DefaultView";
    }
}
