using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;



namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [Serializable]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4")]
    public enum FctAssainOuvrageDepollutionPointMesurePrlvtAnalyseAgreAna
    {
        /// <remarks/>
        [XmlEnum("0")]
        Item0,

        /// <remarks/>
        [XmlEnum("1")]
        Item1,
    }
}
