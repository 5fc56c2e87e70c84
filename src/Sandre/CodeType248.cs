using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;



namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [Serializable]
    [XmlTypeAttribute(Namespace = "http://xml.sandre.eaufrance.fr/Composants/5")]
    public enum CodeType248
    {
        /// <remarks/>
        [XmlEnum("0")]
        Item0,

        /// <remarks/>
        [XmlEnum("1")]
        Item1,

        /// <remarks/>
        [XmlEnum("7")]
        Item7,

        /// <remarks/>
        [XmlEnum("15")]
        Item15,

        /// <remarks/>
        [XmlEnum("30")]
        Item30,

        /// <remarks/>
        [XmlEnum("60")]
        Item60,

        /// <remarks/>
        [XmlEnum("90")]
        Item90,

        /// <remarks/>
        [XmlEnum("180")]
        Item180,

        /// <remarks/>
        [XmlEnum("360")]
        Item360,

        /// <remarks/>
        [XmlEnum("365")]
        Item365,
    }
}
