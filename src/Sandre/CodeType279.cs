using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;



namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [Serializable]
    [XmlTypeAttribute(Namespace = "http://xml.sandre.eaufrance.fr/Composants/5")]
    public enum CodeType279
    {
        /// <remarks/>
        [XmlEnum("0")]
        Item0,

        /// <remarks/>
        [XmlEnum("1")]
        Item1,

        /// <remarks/>
        [XmlEnum("2")]
        Item2,

        /// <remarks/>
        [XmlEnum("3")]
        Item3,

        /// <remarks/>
        [XmlEnum("4")]
        Item4,

        /// <remarks/>
        [XmlEnum("5")]
        Item5,

        /// <remarks/>
        [XmlEnum("6")]
        Item6,

        /// <remarks/>
        [XmlEnum("7")]
        Item7,
    }
}
