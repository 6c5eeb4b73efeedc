namespace ZalsaLor.outputObjects
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>Templates</code> XML element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Templates
    {
        /// <summary>
        /// List of templates that are mapped into the XML structure.
        /// </summary>
        [XmlElementAttribute("Template")]
        public List<Template> TemplateList { get; set; }
    }
}
