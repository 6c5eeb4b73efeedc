namespace ZalsaLor.outputObjects
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>Languages</code> XML element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false, ElementName = "Languages")]
    public class Languages
    {
        /// <summary>
        /// List of languages that are mapped into the XML structure..
        /// </summary>
        [XmlElementAttribute("Language")]
        public List<Language> LanguageList { get; set; }
    }
}
