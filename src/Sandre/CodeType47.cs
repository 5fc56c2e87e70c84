using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;



namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [Serializable]
    [XmlTypeAttribute(Namespace = "http://xml.sandre.eaufrance.fr/Composants/5")]
    public enum CodeType47
    {
        /// <remarks/>
        [XmlEnum("0")]
        Item0,

        /// <remarks/>
        A1,

        /// <remarks/>
        A2,

        /// <remarks/>
        A3,

        /// <remarks/>
        A4,

        /// <remarks/>
        A5,

        /// <remarks/>
        A6,

        /// <remarks/>
        A7,

        /// <remarks/>
        A8,

        /// <remarks/>
        R1,

        /// <remarks/>
        R2,

        /// <remarks/>
        R3,

        /// <remarks/>
        S1,

        /// <remarks/>
        S2,

        /// <remarks/>
        S3,

        /// <remarks/>
        S4,

        /// <remarks/>
        S5,

        /// <remarks/>
        S6,

        /// <remarks/>
        S7,

        /// <remarks/>
        S8,

        /// <remarks/>
        S9,

        /// <remarks/>
        S10,

        /// <remarks/>
        S11,

        /// <remarks/>
        S12,

        /// <remarks/>
        S13,

        /// <remarks/>
        S14,

        /// <remarks/>
        S15,

        /// <remarks/>
        S16,

        /// <remarks/>
        S17,

        /// <remarks/>
        S18,

        /// <remarks/>
        S19,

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
        M1,

        /// <remarks/>
        M2,

        /// <remarks/>
        M3,

        /// <remarks/>
        I1,

        /// <remarks/>
        I2,

        /// <remarks/>
        I3,

        /// <remarks/>
        I4,

        /// <remarks/>
        I5,

        /// <remarks/>
        I6,

        /// <remarks/>
        I7,

        /// <remarks/>
        I8,

        /// <remarks/>
        I9,

        /// <remarks/>
        I10,

        /// <remarks/>
        I11,

        /// <remarks/>
        I12,

        /// <remarks/>
        I13,

        /// <remarks/>
        I17,

        /// <remarks/>
        I18,

        /// <remarks/>
        I19,

        /// <remarks/>
        I20,

        /// <remarks/>
        I21,

        /// <remarks/>
        I22,

        /// <remarks/>
        I23,

        /// <remarks/>
        I24,

        /// <remarks/>
        I25,

        /// <remarks/>
        I26,

        /// <remarks/>
        I27,

        /// <remarks/>
        I28,

        /// <remarks/>
        I30,

        /// <remarks/>
        I31,

        /// <remarks/>
        I32,

        /// <remarks/>
        I33,

        /// <remarks/>
        I34,

        /// <remarks/>
        I35,

        /// <remarks/>
        I36,

        /// <remarks/>
        I37,
    }
}
