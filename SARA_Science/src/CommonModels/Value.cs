/*
 * XML-serializable number: valueID becomes an attribute and value becomes the element text.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SARA_Science.CommonModels
{
    [Serializable]
    public class Value
    {
        [XmlAttribute()]
        public String valueID { get; set; }
        [XmlText()]
        public double value { get; set; }
    }
}
