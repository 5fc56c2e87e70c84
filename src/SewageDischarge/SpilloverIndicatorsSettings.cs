/*
 * Holds one on/off setting, deciding whether area indicators use a virtual weir, as a
 * data-contract-serializable settings item with a localized display name.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using System;
using System.Runtime.Serialization;
namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// Spillover indicators settings.
    /// </summary>
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.SpilloverIndicatorsSettings))]
    public class SpilloverIndicatorsSettings : InfluxSettingItem
    {
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public SpilloverIndicatorsSettings()
            : base()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Defaults to false because neither the initializer nor the constructor sets it; since
        /// DataMember has no Name, renaming the property changes its serialized member name.
        /// </summary>
        [ConfigurationPersistable]
        [DataMember]
        [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.UseVirtualWeirForAreaIndicators))]
        public Boolean UseVirtualWeirForAreaIndicators
        { get; set; }
        #endregion
    }
}
