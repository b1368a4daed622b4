/*
 * XML-serializable named parameter: ID and Name become attributes, and its numeric Value is
 * written as a child element.
 */
using System;
using System.Xml.Serialization;

namespace SARA_Science.CommonModels
{
    [Serializable]
    public class Parameter
    {
        [XmlAttribute()]
        public String ID { get; set; }
        [XmlElement()]
        public Value value { get; set; }
        [XmlAttribute()]
        public String Name { get; set; }
    }
}
